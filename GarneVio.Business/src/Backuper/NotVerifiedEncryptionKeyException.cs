using System;

namespace GarneVio.Business.Backuper
{
    /// <summary>
    /// The NotVerifiedEncryptionKeyException.
    /// </summary>
    public class NotVerifiedEncryptionKeyException : ApplicationException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NotVerifiedEncryptionKeyException"/> class.
        /// </summary>
        public NotVerifiedEncryptionKeyException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotVerifiedEncryptionKeyException"/> class.
        /// </summary>
        /// <param name="message">
        /// Exception message.
        /// </param>
        public NotVerifiedEncryptionKeyException(string message)
            : base(message)
        {
        }
    }
}
