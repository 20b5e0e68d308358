/*
 * Defines a public exception for a failed restore of a mail-server store, optionally naming the
 * file being restored. It wraps ApplicationException and passes the message, inner exception and
 * serialization data to the base. Two extra constructors add FileName, and one of them also keeps
 * the underlying error so a caller can report both cause and file. The other constructors leave
 * FileName null unless it is set later.
 */
using System;
using System.Runtime.Serialization;

namespace GarneVio.Business.Exceptions
{
    /// <summary>
    /// Represents exeption that has been thrown while restore Microsoft Exchange mail storage 
    /// </summary>
    public class ExchangeRestoreFailedException : ApplicationException
    {
        /// <summary>
        /// FileName
        /// </summary>
        public string FileName {get;set;}

        /// <summary>
        /// Constructor ExchangeRestoreFailedException 
        /// </summary>
        public ExchangeRestoreFailedException()
        {
        }

        /// <summary>
        /// Constructor ExchangeRestoreFailedException 
        /// </summary>
        public ExchangeRestoreFailedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor ExchangeRestoreFailedException 
        /// </summary>
        public ExchangeRestoreFailedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Constructor ExchangeRestoreFailedException 
        /// </summary>
        public ExchangeRestoreFailedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Constructor ExchangeRestoreFailedException 
        /// </summary>
        public ExchangeRestoreFailedException(string message, string fileName)
            : base(message)
        {
            // Set after the base constructor has stored the message; no inner exception is kept on
            // this path.
            FileName = fileName;
        }

        /// <summary>
        /// Constructor ExchangeRestoreFailedException 
        /// </summary>
        public ExchangeRestoreFailedException(string message, Exception innerException, string fileName)
            : base(message, innerException)
        {
            // Keeps the file name next to the wrapped cause, stored unchecked as given.
            FileName = fileName;
        }
    }
}
