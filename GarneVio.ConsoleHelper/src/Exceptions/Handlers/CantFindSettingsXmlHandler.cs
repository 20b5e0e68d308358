/*
 * Prints the missing settings file name to standard error; because of the cast, any other
 * exception type raises InvalidCastException.
 */
using System;


namespace GarneVio.ConsoleHelper.Exceptions.Handlers
{
    public class CantFindSettingsXmlHandler : IExceptionHandler
    {
        #region Implementation of IExceptionHandler

        public void Process(Exception exception)
        {
            var ex = (CantFindSettingsXmlException)exception;
            Console.Error.WriteLine("Error: Cannot find '{0}'", ex.FileName);
        }

        #endregion
    }
}
