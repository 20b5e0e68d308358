/*
 * Gathers files for a batch upload and tracks which ones were already handed out. Add appends a
 * file. Once the files not yet handed out reach the file count or byte limit, it raises
 * UploadBatchAction and then clears the batch. A handler must therefore take the files through
 * GetBatchFiles during the event, since Reset empties the list right after the event returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarneVio.GarneVioWebService.GarneVioServiceReference;

namespace GarneVio.Business.Backuper.BackupEntities
{
    /// <summary>
    /// Collects small files for one batch upload; when the batch is full it asks its owner to upload it.
    /// </summary>
    public class BackupBatch : IDisposable
    {
        private readonly List<BackupBatchFile> files = new List<BackupBatchFile>();
        /// <summary>
        /// Index of the first file not yet returned by GetBatchFiles; Reset sets it back to 0.
        /// </summary>
        private int currentBatchIndex;

        public BackupBatch(int maxFiles, int maxBatchSize, int maxFileSize)
        {
            MaximumFiles = maxFiles;
            MaximumBatchSize = maxBatchSize;
            MaximumFileSize = maxFileSize;
        }

        public event Action UploadBatchAction;

        public int MaximumFiles { get; private set; }

        public int MaximumBatchSize { get; set; }

        public int MaximumFileSize { get; private set; }

        public void AddFileToBatch(CustomFileInfo file)
        {
            AddFileToBatch(file, 0, null);
        }

        public void AddFileToBatch(string filePath, int nbRetries)
        {
            var file = new CustomFileInfo(filePath);
            Add(new BackupBatchFile(file, BatchHelper.GetFileInformation(file, null), 0, nbRetries));
        }

        public void AddFileToBatch(CustomFileInfo file, int nbVersionsToDelete, FileInformation fileInfo)
        {
            // A null fileInfo is computed from the file itself, and the retry count is 0 on this
            // path.
            Add(new BackupBatchFile(file, fileInfo ?? BatchHelper.GetFileInformation(file, null), nbVersionsToDelete, 0));
        }

        private void Add(BackupBatchFile batchFile)
        {
            lock (files)
            {
                files.Add(batchFile);
            }

            // These checks run outside the lock. Example: with MaximumFiles 10, MaximumBatchSize
            // 1000 and files of 300 bytes, the fourth file brings the sum to 1200, so the event
            // fires after four files.
            if (files.Count - currentBatchIndex >= MaximumFiles
                || files.Skip(currentBatchIndex).Sum(f => f.File.Length) >= MaximumBatchSize)
            {
                UploadBatchAction?.Invoke();
                Reset();
            }
        }

        /// <summary>
        /// Gives the next files to upload, at most MaximumFiles and MaximumBatchSize bytes; an empty array when all were given.
        /// </summary>
        public BackupBatchFile[] GetBatchFiles()
        {
            lock (files)
            {
                var result = new List<BackupBatchFile>();
                long size = 0;
                while (currentBatchIndex < files.Count && result.Count < MaximumFiles)
                {
                    var batchFile = files[currentBatchIndex];
                    size += batchFile.File.Length;
                    // The first file is always taken, even when it alone exceeds MaximumBatchSize,
                    // so every call makes progress. A later file that would push the total past
                    // the limit ends this batch and waits for the next call.
                    if (result.Count > 0 && size > MaximumBatchSize)
                    {
                        break;
                    }

                    result.Add(batchFile);
                    currentBatchIndex++;
                }

                return result.ToArray();
            }
        }

        public void Reset()
        {
            lock (files)
            {
                files.Clear();
                currentBatchIndex = 0;
            }
        }

        public void Dispose()
        {
            Reset();
        }
    }
}
