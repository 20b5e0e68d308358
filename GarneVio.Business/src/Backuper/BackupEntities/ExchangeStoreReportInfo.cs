using System.Collections.Generic;

namespace GarneVio.Business.Backuper.BackupEntities
{
    /// <summary>
    /// What happened to the files of one Exchange store during its backup.
    /// </summary>
    public class ExchangeStoreReportInfo
    {
        private readonly List<string> skippedFiles = new List<string>();

        public ExchangeStoreReportInfo(string storeName)
        {
            StoreName = storeName;
            StoreUploadedFiles = new List<string>();
        }

        public string StoreName { get; private set; }

        public List<string> StoreUploadedFiles { get; private set; }

        public string FailedFile { get; private set; }

        public bool FailedFileIsLog { get; private set; }

        public int SkippedFilesCount { get { return skippedFiles.Count; } }

        public void AddStoreUploadedFile(string fileName)
        {
            StoreUploadedFiles.Add(fileName);
        }

        public void AddSkippedFile(string fileName)
        {
            skippedFiles.Add(fileName);
        }

        /// <summary>
        /// Marks the store as failed by this file; the store's other files are skipped from now on.
        /// </summary>
        public void SetFileFailedToUpload(string fileName, bool isLogFile)
        {
            FailedFile = fileName;
            FailedFileIsLog = isLogFile;
            AddSkippedFile(fileName);
        }

        public string GetLogMessage()
        {
            if (SkippedFilesCount == 0)
            {
                return null;
            }

            return string.Format("The Exchange store {0} was not backed up completely: {1} {2} failed to upload; skipped files: {3}",
                StoreName, FailedFileIsLog ? "the log file" : "the file", FailedFile, string.Join(", ", skippedFiles));
        }
    }
}
