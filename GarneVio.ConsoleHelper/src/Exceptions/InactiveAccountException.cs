/*
 * Command failure that AbstractCommand.Execute maps to the InactiveAccountException exit code.
 */
namespace GarneVio.ConsoleHelper.Exceptions
{
    using GarneVio.ConsoleHelper.Base;

    public class InactiveAccountException : CommandException
    {
    }
}
