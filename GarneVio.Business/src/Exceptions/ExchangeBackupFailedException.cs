/*
 * Defines an internal exception for a failed mail-server backup that can name the file involved.
 * It derives from ApplicationException and passes the message, inner exception and serialization
 * data to the base constructors. Only the message-and-file-name constructor sets FileName. The
 * other constructors leave it null unless a caller assigns it later through the public setter.
 */
using System;
using System.Runtime.Serialization;

namespace GarneVio.Business.Exceptions
{
    /// <summary>
    /// Microsoft Exchange backup failed
    /// </summary>
    internal class ExchangeBackupFailedException : ApplicationException
    {
        /// <summary>
        /// FileName
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Constructor ExchangeBackupFailedException 
        /// </summary>
        public ExchangeBackupFailedException()
        {
        }

        /// <summary>
        /// Constructor ExchangeBackupFailedException 
        /// </summary>
        public ExchangeBackupFailedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor ExchangeBackupFailedException 
        /// </summary>
        public ExchangeBackupFailedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Constructor ExchangeBackupFailedException 
        /// </summary>
        public ExchangeBackupFailedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Constructor ExchangeBackupFailedException 
        /// </summary>
        public ExchangeBackupFailedException(string message, string fileName)
            : base(message)
        {
            // Stores the file name exactly as given; a null or empty value is kept without any
            // check.
            FileName = fileName;
        }
    }
}
