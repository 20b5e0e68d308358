/*
 * Command kinds; default(TaskType) is Backup, so Unknown must be set explicitly.
 */
namespace GarneVio.ConsoleHelper
{
    public enum TaskType
    {
        Backup,
        Restore,
        Dir,
        Delete,
        Help,
        Ping,
        Unknown,
        Register,
        Signin
    }
}
