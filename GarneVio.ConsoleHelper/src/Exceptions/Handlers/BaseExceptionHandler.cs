/*
 * Fallback handler that writes "Error: " plus the exception's own Message to standard error, for
 * any exception type.
 */
namespace GarneVio.ConsoleHelper.Exceptions.Handlers
{
    using System;

    public class BaseExceptionHandler : IExceptionHandler
    {
       public void Process(Exception exception)
        {
            Console.Error.WriteLine(@"Error: {0}", exception.Message);
        }
    }
}
