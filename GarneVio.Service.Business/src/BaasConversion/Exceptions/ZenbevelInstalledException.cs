/*
 * Exception type for a conversion that finds a competing backup product installed; it carries
 * nothing beyond Exception's message and optional inner cause.
 */
using System;
using System.Runtime.Serialization;

namespace GarneVio.Service.Business.BaasConversion.Exceptions
{
    [Serializable]
    public class ZenbevelInstalledException : Exception
    {
        public ZenbevelInstalledException() { }
        public ZenbevelInstalledException( string message ) : base( message ) { }
        public ZenbevelInstalledException( string message, Exception innerException )
            : base( message, innerException ) { }
        /// <summary>
        /// Lets the exception be rebuilt after serialization; because the class adds no fields, the
        /// base constructor alone restores message and cause.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected ZenbevelInstalledException(
            SerializationInfo info,
            StreamingContext context )
            : base( info, context ) { }
    }
}
