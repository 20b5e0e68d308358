/*
 * Exception that carries only a message, adding nothing to Exception.
 */
using System;

namespace GarneVio.Service.Business.BaasConversion.Exceptions
{
    [Serializable]
    public class SkipTaskException : Exception
    {
        public SkipTaskException(string message) : base(message) { }
    }
}
