using System;
using System.Runtime.Serialization;

namespace GarneVio.Business.Exceptions
{
    /// <summary>
    /// Data is outdated
    /// </summary>
    public class DataIsOutOfDateException : ApplicationException
    {
        /// <summary>
        /// Constructor DataIsOutOfDateException 
        /// </summary>
        public DataIsOutOfDateException()
        {
        }

        /// <summary>
        /// Constructor DataIsOutOfDateException 
        /// </summary>
        public DataIsOutOfDateException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor DataIsOutOfDateException 
        /// </summary>
        public DataIsOutOfDateException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Constructor DataIsOutOfDateException 
        /// </summary>
        public DataIsOutOfDateException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
