/*
 * Reports an unsupported Windows version by writing a fixed message to standard error, without
 * reading the exception's details.
 */
namespace GarneVio.ConsoleHelper.Exceptions.Handlers
{
    using System;

    public class NotSupportedOsExceptionHandler : IExceptionHandler
    {
        #region Methods of processing the exception

        public void Process(System.Exception exception)
        {
            Console.Error.WriteLine("Error: This windows version is not supported for Workstation users");
        }

        #endregion
    }
}
