using System;
using System.Runtime.Serialization;

namespace GarneVio.Business.Exceptions
{
    /// <summary>
    /// Represents error on mounting Microsoft Exchange mail storage 
    /// </summary>
    internal class ExchangeStoreMountException : ApplicationException
    {
        /// <summary>
        /// Constructor ExchangeStoreMountException 
        /// </summary>
        public ExchangeStoreMountException()
        {
        }

        /// <summary>
        /// Constructor ExchangeStoreMountException 
        /// </summary>
        public ExchangeStoreMountException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor ExchangeStoreMountException 
        /// </summary>
        public ExchangeStoreMountException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        ///  Constructor ExchangeStoreMountException 
        ///  </summary>
        public ExchangeStoreMountException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
