/*
 * Reports an authentication failure on standard error with a fixed message and ignores the
 * exception passed in.
 */
using System;


namespace GarneVio.ConsoleHelper.Exceptions.Handlers
{
    public class AuthenticationExceptionHandler : IExceptionHandler
    {
        #region Implementation of IExceptionHandler

        public void Process(Exception exception)
        {
            Console.Error.WriteLine("Error: Login or password is wrong.");
        }

        #endregion
    }
}
