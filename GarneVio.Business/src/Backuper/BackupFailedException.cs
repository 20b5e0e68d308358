/*
 * Exception type for failed backups, built from a message, a cause, or both.
 */
using System;

namespace GarneVio.Business.Backuper
{
    public class BackupFailedException : ApplicationException
    {
        public BackupFailedException(string message) : base(message) { } 
        public BackupFailedException(string message, Exception e) : base(message, e) { } 
        /// <summary>
        /// Reuses the cause's own message as this exception's message.
        /// </summary>
        public BackupFailedException(Exception e) : base(e.Message, e) { } 
    }
}
