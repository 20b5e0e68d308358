/*
 * Prints a fixed message naming BackupAgentConsoleApp.exe.config to standard error; it does not
 * read the exception passed in.
 */
using System;

namespace GarneVio.ConsoleHelper.Exceptions.Handlers
{
    public class SettingsNotFoundExceptionHandler : IExceptionHandler
    {
        public void Process(Exception exception)
        {
            Console.Error.WriteLine(@"Error: ""BackupAgentConsoleApp.exe.config"" file cannot be found.");
        }
    }
}
