/*
 * Command failure that AbstractCommand.Execute maps to the NotSupportedOsException exit code.
 */
namespace GarneVio.ConsoleHelper.Exceptions
{
    using GarneVio.ConsoleHelper.Base;

    public class NotSupportedOsException : CommandException
    {
    }
}
