/*
 * Base exception for command failures; AbstractCommand.Execute maps it to the CommandException
 * exit code.
 */
namespace GarneVio.ConsoleHelper.Base
{
    public class CommandException : System.ApplicationException
    {
    }
}
