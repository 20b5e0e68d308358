/*
 * Holds one file queued in a backup batch, with its server-side FileInformation, a count of
 * versions to delete and a retry count. Dispose only drops these references and resets both
 * counters to zero.
 */
using System;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.GarneVioWebService.GarneVioServiceReference;

namespace GarneVio.Business.Backuper
{
    public class BackupBatchFile : IDisposable
    {
        public FileInformation FileInfo { get; private set; }
        public CustomFileInfo File { get; private set; }
        public int NbVersionsToDelete { get; set; }
        public int NbRetries { get; set; }

        public BackupBatchFile(CustomFileInfo file, FileInformation fileInfo, int nbVersionsToDelete, int nbRetries)
        {
            File = file;
            FileInfo = fileInfo;
            NbVersionsToDelete = nbVersionsToDelete;
            NbRetries = nbRetries;
        }


        /// <summary>
        /// After this, File and FileInfo are null, so a disposed instance must not be read.
        /// </summary>
        public void Dispose()
        {
            File = null;
            FileInfo = null;
            NbVersionsToDelete = 0;
            NbRetries = 0;
        }
    }
}
