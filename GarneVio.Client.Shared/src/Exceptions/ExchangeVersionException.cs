/*
 * Thrown when Exchange data can't be read, most likely because it comes from another Exchange version.
 */
using System;

namespace GarneVio.Client.Shared.Exceptions
{
    [Serializable]
    public class ExchangeVersionException : Exception
    {
        public ExchangeVersionException(string message) : base(message)
        {
        }

        public ExchangeVersionException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
