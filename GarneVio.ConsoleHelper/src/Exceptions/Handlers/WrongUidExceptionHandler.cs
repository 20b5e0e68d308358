/*
 * Prints a fixed message to standard output about the allowed uid characters; it does not show the
 * rejected uid value held in the exception.
 */
namespace GarneVio.ConsoleHelper.Exceptions.Handlers
{
    using System;

    public class WrongUidExceptionHandler : IExceptionHandler
    {
        public void Process(Exception exception)
        {
            Console.WriteLine(@"Error: Wrong value of uid parameter. Uid should contain only followed symbols [A-Z][a-z][0-1][-][_]");
        }
    }
}
