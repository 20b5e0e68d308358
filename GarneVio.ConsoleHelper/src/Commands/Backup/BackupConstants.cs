/*
 * Holds the backup success message and the keys under which BackupParameters stores its values;
 * the private constructor prevents instances.
 */
namespace GarneVio.ConsoleHelper.Commands.Backup
{
    public class BackupConstants
    {
        public const string SuccessfulBackupCommandResult = "Backup completed successfully";

        public const string TaskName = "TaskName";
        public const string Key = "Key";
        public const string Uid = "Uid";
        private BackupConstants() { }
    }
}
