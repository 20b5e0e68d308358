/*
 * Handles an inactive-account error by writing a fixed line to standard error; the exception
 * passed in is not read.
 */
namespace GarneVio.ConsoleHelper.Exceptions.Handlers
{
    using System;

    public class InactiveAccountExceptionHandler : IExceptionHandler
    {
        #region Methods of processing the exception

        public void Process(System.Exception exception)
        {
            Console.Error.WriteLine("Error: Account is inactive.");
        }

        #endregion
    }
}
