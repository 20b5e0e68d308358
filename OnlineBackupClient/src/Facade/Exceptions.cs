using System;

namespace GarneVio.Client.Exceptions
{
    /// <summary>The backup service is not installed.</summary>
    public class SeviceNotFoundException : Exception
    {
        public SeviceNotFoundException(string message) : base(message) { }
    }

    /// <summary>The backup service did not start.</summary>
    public class ServiceStartException : Exception
    {
        public ServiceStartException(string message, Exception inner) : base(message, inner) { }
    }
}
