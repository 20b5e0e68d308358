/*
 * Collects retention updates for backed-up files in batches and sends them to the server through
 * IRetentionCommunication. Items go into one of two queues keyed by folder: server file ids, taken
 * from metadata or parsed from server paths, and file name records carrying the UTC last write
 * time. Each add checks that queue's counter against MaxItemsCount and, once it is exceeded, swaps
 * the queue out under syncRoot and sends one RetentionRecord per folder. Flush sends both queues
 * whatever their counts, so items still below the limit are sent only when it is called. A server
 * fault carrying a specific code becomes DataIsOutOfDateException.
 */
using GarneVio.Business.Exceptions;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Service.Communication;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Path = Alphaleonis.Win32.Filesystem.Path;

namespace GarneVio.Business.Backuper.Retention
{
    public class RetentionManager
    {
        #region Fields
        /// <summary>
        /// Both slash kinds are trimmed from keys and used to split server paths, so backslash and
        /// forward-slash forms of a path give the same key.
        /// </summary>
        protected readonly char[] CharsToTrim = new[] { '\\', '/' };

        private Dictionary<string, List<long>> idsToUpdate;
        /// <summary>
        /// Counts ids across all folders, not folders; it is reset together with the dictionary
        /// swap in Flush&lt;T&gt;.
        /// </summary>
        private int idsCount;

        private Dictionary<string, List<RetentionFileRecord>> filesToUpdate;
        private int filesCount;

        /// <summary>
        /// Guards both queues and their counters; building and sending a batch happens outside the
        /// lock.
        /// </summary>
        private readonly object syncRoot = new object();
        #endregion

        public RetentionManager(DiagnosticsService diagnosticsService, string computerName, int retentionValue, DateTime serverBackupStartTime, int maxItemsCount, IRetentionCommunication communication)
        {
            this.DiagnosticsService = diagnosticsService;
            this.ComputerName = computerName;
            this.RetentionValue = retentionValue;
            this.ServerBackupStartTime = serverBackupStartTime;
            this.MaxItemsCount = maxItemsCount;
            this.Communication = communication;
            this.idsToUpdate = new Dictionary<string, List<long>>();
            this.filesToUpdate = new Dictionary<string, List<RetentionFileRecord>>();
        }

        public int RetentionValue { get; private set; }

        public DateTime ServerBackupStartTime { get; private set; }

        public int MaxItemsCount { get; private set; }

        public bool IsDataOutOfData { get; protected set; }

        protected DiagnosticsService DiagnosticsService { get; set; }

        protected string ComputerName { get; set; }

        protected IRetentionCommunication Communication { get; set; }

        /// <summary>
        /// One metadata item can queue two ids, source and checksum, under the same folder key;
        /// null parts are skipped.
        /// </summary>
        public void AddItem(string serverPath, FileMetadata data)
        {
            if (data != null)
            {
                if (data.Source != null)
                {
                    this.AddItem(serverPath, data.Source.FileId);
                }

                if (data.Checksum != null)
                {
                    this.AddItem(serverPath, data.Checksum.FileId);
                }
            }
        }

        public void AddItem(FileInformation fileInfo, FileMetadata data)
        {
            // For example, computer "PC1" and path "Docs\A" give "PC1\Docs\A", which the id
            // overload then trims of outer slashes.
            this.AddItem(this.ComputerName + "\\" + fileInfo.Path, data);
        }

        public void AddItem(string serverPath)
        {
            // For example, "PC1/Docs/42" splits into PC1, Docs and 42, giving folder "PC1\Docs"
            // and id 42. A last segment that is not a number makes long.Parse throw.
            string[] parts = serverPath.Split(this.CharsToTrim, StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length < 2)
            {
                throw new ApplicationException("Cannot parse path on server - " + serverPath);
            }

            long fileId = long.Parse(parts[parts.Length - 1]);
            string folder = string.Join(Path.DirectorySeparator, parts, 0, parts.Length - 1);

            this.AddItem(folder, fileId);
        }

        public void AddItem(Alphaleonis.Win32.Filesystem.FileInfo fileInfo, FileMetadata fileMetadata)
        {
            string packagePath = this.GetServerPath(fileInfo.DirectoryName);

            var fi = new FileInformation { Name = fileInfo.Name, Path = packagePath };

            // The server is queried for this single file only when the caller supplies no
            // metadata.
            if (fileMetadata == null)
            {
                long size;
                fileMetadata = RetryProcessHelper.GetFileMetadata(fi, this.ComputerName, packagePath, out size);
            }

            this.AddItem(fi, fileMetadata);
        }

        public virtual void AddItem(Alphaleonis.Win32.Filesystem.FileInfo fileInfo)
        {
            string serverPath = BackupPathController.GetFolderServerPath(fileInfo.DirectoryName);
            string key = this.ComputerName + Path.DirectorySeparatorChar + serverPath.Trim(this.CharsToTrim);

            lock (this.syncRoot)
            {
                if (!this.filesToUpdate.ContainsKey(key))
                {
                    this.filesToUpdate.Add(key, new List<RetentionFileRecord>());
                }

                // The last write time is converted to UTC before it is queued.
                this.filesToUpdate[key].Add(new RetentionFileRecord(fileInfo.Name, fileInfo.LastWriteTime.ToUniversalTime()));

                ++this.filesCount;
            }

            // Runs outside the lock and sends only when the count exceeds the limit. With
            // MaxItemsCount 100 the 101st queued file triggers a send; with 0 every add sends.
            this.UpdateRetentionByFileNames(this.MaxItemsCount);
        }

        protected void AddItem(string folderOnClient, long fileId)
        {
            string key = folderOnClient.Trim(this.CharsToTrim);

            lock (this.syncRoot)
            {
                if (!this.idsToUpdate.ContainsKey(key))
                {
                    this.idsToUpdate.Add(key, new List<long>());
                }

                this.idsToUpdate[key].Add(fileId);

                ++this.idsCount;
            }

            // Same threshold rule as for file records, applied to the id count.
            this.UpdateRetentionByIds(this.MaxItemsCount);
        }

        public void Flush()
        {
            this.DiagnosticsService.Log("RetentionManager Flush");
            // A limit of 0 sends any non-empty queue; an empty queue sends nothing. File records
            // go out before ids.
            this.UpdateRetentionByFileNames(0, false);
            this.UpdateRetentionByIds(0, false);
        }

        private bool Flush<T>(ref Dictionary<string, List<T>> source, ref int count, Func<string, List<T>, RetentionRecord> action, bool useAsync = true, bool sortData = false)
        {
            this.DiagnosticsService.Log("RetentionManager Flush<T>");
            Dictionary<string, List<T>> tempRecords;

            lock (this.syncRoot)
            {
                // The queue is swapped under the lock so that concurrent adds go into a fresh
                // dictionary while the old batch is built and sent. The ref parameters let this
                // replace the caller's field itself.
                tempRecords = source;
                source = new Dictionary<string, List<T>>();
                count = 0;
            }

            // One record is built per folder key, holding all items queued for that folder.
            RetentionRecord[] records = new RetentionRecord[tempRecords.Keys.Count];
            int index = 0;

            foreach (string key in tempRecords.Keys)
            {
                // Only the id path asks for sorting, so ids are sent in ascending order.
                if (sortData)
                {
                    tempRecords[key].Sort();
                }

                records[index] = action(key, tempRecords[key]);
                ++index;
            }
            
            return this.SendData(records);
        }

        protected bool SendData(RetentionRecord[] records)
        {
            // The result stays true whenever no exception escapes the send.
            bool result = true;

            if (records != null)
            {
                try
                {
                    this.Communication.UpdateRetentionInfo(records, this.RetentionValue, this.ServerBackupStartTime);
                }
                catch (FaultException e)
                {
                    // Only faults containing this code are reported to diagnostics and converted.
                    // Any other fault is rethrown with its stack trace preserved.
                    if (e.Message.Contains("BAWS008910"))
                    {
                        this.DiagnosticsService.ReportDiagnosticsInfo(DiagnosticLevel.Error, new object[0], "Cannot update retention value for files on server", e.ToString(), e.StackTrace);
                        throw new DataIsOutOfDateException("Cannot update retention value for files on server", e);
                    }

                    throw;
                }
            }

            return result;
        }

        private void SendDataAsyncCallBack(IAsyncResult result)
        {
            var function = (Func<RetentionRecord[], bool>)((System.Runtime.Remoting.Messaging.AsyncResult)result).AsyncDelegate;
            var retentionManager = result.AsyncState as RetentionManager;

            if (retentionManager != null)
            {
                retentionManager.IsDataOutOfData = function.EndInvoke(result);
            }
        }

        protected bool UpdateRetentionByFileNames(int limitValue, bool useAsync = true)
        {
            bool result = true;

            // The comparison is strictly greater than, so a count equal to the limit waits for the
            // next item.
            if (this.filesCount > limitValue)
            {
                result = this.Flush(ref this.filesToUpdate, ref this.filesCount, (relativePath, files) =>
                {
                    return new RetentionRecord(relativePath, files);
                }, useAsync);
            }

            return result;
        }

        protected bool UpdateRetentionByIds(int limitValue, bool useAsync = true)
        {
            bool result = true;

            if (this.idsCount > limitValue)
            {
                // Each id batch becomes one RetentionRecord per folder and is sent with sorting
                // enabled.
                result = this.Flush(ref this.idsToUpdate, ref this.idsCount, (relativePath, ids) =>
                {
                    return new RetentionRecord(relativePath, ids);
                }, useAsync, true);
            }

            return result;
        }

        protected string GetServerPath(string path)
        {
            // The same conversion backs the folder keys built by the file name overload of
            // AddItem, which calls BackupPathController directly.
            return BackupPathController.GetFolderServerPath(path);
        }
    }
}
