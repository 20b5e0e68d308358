/*
 * Exception type that derives from ApplicationException and is marked serializable. It offers the
 * usual constructors: none, a message, a message with an inner exception, and serialization.
 */
using System;
using System.Runtime.Serialization;

namespace GarneVio.Plugins.HyperV.Exceptions
{
    [Serializable()]
    public class VMNotAvailableException : System.ApplicationException
    {
        public VMNotAvailableException() : base() { }

        public VMNotAvailableException(string message) : base(message) { }

        public VMNotAvailableException(string message, System.Exception innerException)
            : base(message, innerException) { }

        /// <summary>
        /// Rebuilds the exception from serialized data, as the Serializable attribute expects.
        /// </summary>
        public VMNotAvailableException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
