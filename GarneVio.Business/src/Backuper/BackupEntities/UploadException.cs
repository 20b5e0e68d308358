using System;

namespace GarneVio.Business.Backuper.BackupEntities
{
    /// <summary>
    /// A file upload failed; SkipFile tells the strategy to go on without it.
    /// </summary>
    public class UploadException : Exception
    {
        public UploadException(string message, Exception innerException) : base(message, innerException) { }

        public bool SkipFile { get; set; }
    }
}
