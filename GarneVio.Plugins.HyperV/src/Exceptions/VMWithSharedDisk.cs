/*
 * Serializable exception type derived from ApplicationException. It has constructors taking
 * nothing, a message, or a message and an inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace GarneVio.Plugins.HyperV.Exceptions
{
    [Serializable()]
    public class VMWithSharedDisk : System.ApplicationException
    {
        public VMWithSharedDisk() : base() { }

        public VMWithSharedDisk(string message) : base(message) { }

        public VMWithSharedDisk(string message, System.Exception innerException)
            : base(message, innerException) { }

        /// <summary>
        /// Serialization constructor that rebuilds the exception from SerializationInfo data.
        /// </summary>
        public VMWithSharedDisk(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
