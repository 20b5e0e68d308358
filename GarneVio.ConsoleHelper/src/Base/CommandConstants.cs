/*
 * Holds the default message a successful CommandResult reports.
 */
namespace GarneVio.ConsoleHelper.Base
{
    public class CommandConstants
    {
        public const string SuccessfulCommandResult = "SUCCESSFUL";
    }
}
