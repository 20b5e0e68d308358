/*
 * Reports on standard error which parameter the config file must specify.
 */
using System;

namespace GarneVio.ConsoleHelper.Exceptions.Handlers
{
    public class SettingsIncorrectExceptionHandler : IExceptionHandler
    {
        public void Process(Exception exception)
        {
            // Only a SettingsIncorrectException may be passed; the cast throws otherwise.
            var settingsIncorrectException = (SettingsIncorrectException)exception;
            Console.Error.WriteLine(@"Error: Parameter ""{0}"" should be specified in config file.", settingsIncorrectException.ParameterName);
        }
    }
}
