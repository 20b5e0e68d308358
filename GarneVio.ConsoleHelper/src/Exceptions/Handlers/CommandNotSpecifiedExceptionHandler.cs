/*
 * Prints a fixed message to standard output saying that no command was given, and points the user
 * to /help.
 */
namespace GarneVio.ConsoleHelper.Exceptions.Handlers
{
    using System;

    public class CommandNotSpecifiedExceptionHandler : IExceptionHandler
    {
        public void Process(Exception exception)
        {
            Console.WriteLine(@"Error: Command to execute not specified.
Use /help for help.");
        }
    }
}
