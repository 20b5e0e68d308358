/*
 * Exception type for a conversion that needs an e-mail address as the login; the constructors only
 * pass a message and optional cause to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace GarneVio.Service.Business.BaasConversion.Exceptions
{
    [Serializable]
    public class EmailAsLoginRequiredException : Exception
    {
        /// <summary>
        /// With no message given, Exception supplies its own default text.
        /// </summary>
        public EmailAsLoginRequiredException() { }
        public EmailAsLoginRequiredException( string message ) : base( message ) { }
        public EmailAsLoginRequiredException( string message, Exception innerException )
            : base( message, innerException ) { }
        /// <summary>
        /// Needed with [Serializable] so a serialized instance can be rebuilt; all state comes from
        /// the base constructor.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected EmailAsLoginRequiredException(
            SerializationInfo info,
            StreamingContext context )
            : base( info, context ) { }
    }
}
