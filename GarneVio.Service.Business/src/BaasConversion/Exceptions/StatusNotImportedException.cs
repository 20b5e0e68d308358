/*
 * Exception type for an account status that was not imported during conversion; it only forwards a
 * message and optional cause to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace GarneVio.Service.Business.BaasConversion.Exceptions
{
    [Serializable]
    public class StatusNotImportedException : Exception
    {
        public StatusNotImportedException() { }
        public StatusNotImportedException( string message ) : base( message ) { }
        /// <summary>
        /// Passing the lower-level exception keeps the original cause attached.
        /// </summary>
        public StatusNotImportedException( string message, Exception innerException )
            : base( message, innerException ) { }
        /// <summary>
        /// Deserialization constructor paired with [Serializable]; the base restores message and
        /// inner exception.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected StatusNotImportedException(
            SerializationInfo info,
            StreamingContext context )
            : base( info, context ) { }
    }
}
