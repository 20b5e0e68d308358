/*
 * Exception type for a failed account routing lookup during conversion, adding no members of its
 * own to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace GarneVio.Service.Business.BaasConversion.Exceptions
{
    [Serializable]
    public class GetAccountRoutingFailed : Exception
    {
        public GetAccountRoutingFailed() { }
        public GetAccountRoutingFailed( string message ) : base( message ) { }
        /// <summary>
        /// Wrap the original failure as innerException so its stack trace and details stay
        /// reachable to callers.
        /// </summary>
        public GetAccountRoutingFailed( string message, Exception innerException )
            : base( message, innerException ) { }
        /// <summary>
        /// Restores the exception from serialized data; there are no extra fields to read back.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected GetAccountRoutingFailed(
            SerializationInfo info,
            StreamingContext context )
            : base( info, context ) { }
    }
}
