/*
 * Prints a fixed message to standard error asking for the server address in http form; it ignores
 * the exception's details.
 */
namespace GarneVio.ConsoleHelper.Exceptions.Handlers
{
    using System;

    public class UriFormatExceptionHandler : IExceptionHandler
    {
        public void Process(Exception exception)
        {
            Console.Error.WriteLine(@"Error: invalid or missing Server address. Please specify the server address as: ""http://<hostname or IP address>""");
        }
    }
}
