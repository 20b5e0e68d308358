/*
 * Reports on standard output that the named command needs files.
 */
using System;

namespace GarneVio.ConsoleHelper.Exceptions.Handlers
{
    public class SourcesNotSpecifiedExceptionHandler : IExceptionHandler
    {
        public void Process(Exception exception)
        {
            var sourceNotSpecifiedException = (SourcesNotSpecifiedException)exception;
            // Example: a CommandName of "Backup" gives "Error: Backup command requires one or more
            // files to be specified."
            Console.WriteLine(@"Error: {0} command requires one or more files to be specified.", sourceNotSpecifiedException.CommandName);
        }
    }
}
