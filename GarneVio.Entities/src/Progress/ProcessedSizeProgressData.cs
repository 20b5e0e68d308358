/*
 * Serializable bag of progress counters for a run: byte and file totals split into full-file,
 * patch-file, no-need and skipped work, plus retries, compression, timing and restore totals.
 */
using System;

namespace GarneVio.Entities.Progress
{
    [Serializable]
    public class ProcessedSizeProgressData
    {
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        public string CurrentSpeed = string.Empty;
        public bool ForceProgress;
        public int CurrentProgress;
        public long TotalProcessedBytes;
        public long TotalProcessedFiles;
        public long TotalSendBytes;

        public long FullFileProcessedBytes;
        public long FullFileProcessedFiles;
        public long FullFileSendBytes;
        public long PatchFileProcessedBytes;
        public long PatchFileProcessedFiles;
        public long PatchFileSendBytes;
        public long NeededFileProcessedBytes;
        public long NoNeedFileProcessedBytes;
        public long NoNeedFileProcessedFiles;
        public long SkippedFileProcessedBytes;
        public long SkippedFileProcessedFiles;
        public long TotalBytes;
        public long TotalFiles;
        public long CurrentFileRetries;
        public long TotalFileRetries;
        public long Ticks;
        public int Compression;
        public DateTime StartTime;
        public const string Delimiter = ":::";
        public long CurrentFileProcessedBytes;
        /// <summary>
        /// Defaults to true; the other flag starts false and every counter starts at zero.
        /// </summary>
        public bool UpdateAccountInfo = true;
        public long TotalRestoreBytes;
        public long TotalRestoreFiles;
    }
}
