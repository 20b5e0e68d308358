/*
 * Caches the server's file metadata per folder, so that adding a local file resolves its server
 * file ids from one folder listing rather than a lookup per file. The first file seen in a folder
 * fetches that folder's listing through RetryProcessHelper and stores it under a key of computer
 * name plus trimmed server path. The listing is kept until Dispose clears it. A file absent from
 * its cached listing raises DataIsOutOfDateException. A found entry goes to the base
 * AddItem(FileInformation, FileMetadata), which queues its source and checksum ids for batched
 * retention updates.
 */
using GarneVio.Business.Exceptions;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Service.Communication;
using System;
using System.Collections.Generic;
using System.Linq;
using Path = Alphaleonis.Win32.Filesystem.Path;

namespace GarneVio.Business.Backuper.Retention
{
    public class CachedRetentionManager : RetentionManager, IDisposable
    {
        public CachedRetentionManager(DiagnosticsService diagnosticsService, string computerName, int retentionValue, DateTime serverBackupStartTime, int maxItemsCount, IRetentionCommunication communication)
            : base(diagnosticsService, computerName, retentionValue, serverBackupStartTime, maxItemsCount, communication)
        {
            this.FolderMetadata = new Dictionary<string, List<FileMetadata>>();
        }

        private Dictionary<string, List<FileMetadata>> FolderMetadata { get; set; }

        public override void AddItem(Alphaleonis.Win32.Filesystem.FileInfo fileInfo)
        {
            string packagePath = this.GetServerPath(fileInfo.DirectoryName);
            string key = this.GetKey(fileInfo.DirectoryName);

            if (!this.FolderMetadata.ContainsKey(key))
            {
                this.FolderMetadata.Add(key, this.GetFolderMetadata(packagePath));
            }

            // Matching is by exact, case-sensitive file name against the source entry of each
            // cached item.
            FileMetadata metadata = this.FolderMetadata[key].FirstOrDefault(fileMetadata => fileMetadata.Source.FileName.Equals(fileInfo.Name));

            if (metadata == null)
            {
                // The cached listing has no entry for this file, so its server ids cannot be
                // queued.
                throw new DataIsOutOfDateException();
            }

            this.AddItem(new FileInformation { Name = fileInfo.Name, Path = packagePath }, metadata);
        }

        protected string GetKey(string path)
        {
            // For example, computer "PC1" and server path "\Docs\A\" give the key "PC1\Docs\A".
            return this.ComputerName + Path.DirectorySeparatorChar + this.GetServerPath(path).Trim(this.CharsToTrim);
        }

        protected List<FileMetadata> GetFolderMetadata(string path)
        {
            long size;
            // The folder size output is not needed here and is discarded.
            return new List<FileMetadata>(RetryProcessHelper.GetFolderFilesMetadata(this.ComputerName, path, out size));
        }

        public void Dispose()
        {
            this.FolderMetadata.Clear();
        }
    }
}
