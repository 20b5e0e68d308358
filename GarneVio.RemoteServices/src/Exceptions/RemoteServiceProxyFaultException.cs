/*
 * Serializable fault detail that RemoteService places inside FaultException, so a failure message,
 * and in some cases the exception, reach the caller as data.
 */
using System;

namespace GarneVio.RemoteServices.Exceptions
{
    [Serializable]
    public class RemoteServiceProxyFaultException
    {
        /// <summary>
        /// This overload and the two-argument one reject a null message, so objects built through
        /// them always have Message set.
        /// </summary>
        public RemoteServiceProxyFaultException(String message)
        {
            if (message == null) throw new ArgumentNullException("message");
            Message = message;
        }

        public RemoteServiceProxyFaultException(String message, Exception exception)
        {
            if (message == null) throw new ArgumentNullException("message");
            if (exception == null) throw new ArgumentNullException("exception");
            Exception = exception;
            Message = message;
        }

        /// <summary>
        /// Message stays null with this overload; only the exception is stored.
        /// </summary>
        public RemoteServiceProxyFaultException(Exception exception)
        {
            if (exception == null) throw new ArgumentNullException("exception");
            Exception = exception;
        }

        public Exception Exception { get; set; }
        public String Message { get; set; }
    }
}
