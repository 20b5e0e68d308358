/*
 * Groups small server files into batches and restores each batch with one server request, then
 * decrypts, optionally unzips and writes each returned file to its restore destination. Callers
 * check a file with IsSuitableForBatchRestore and queue it through AddFileToBatch; once the queue
 * nearly reaches MaximumFiles, the DownloadBatchAction handler is raised and the queue is cleared.
 * DownloadBatch drains the queue in chunks taken from GetFiles, whose cursor advances on every
 * call, so each queued file is handed out at most once per fill. The RestoreMemento passed in
 * collects byte, file and tick counters, and the shared process state lets cancellation stop the
 * work between chunks.
 */
#region
using GarneVio.ZipLib;
using System;
using System.Collections.Generic;
using System.Linq;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.Common;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Interfaces;
using GarneVio.Entities.Logging;
using GarneVio.Entities.Logging.Groups;
using GarneVio.Entities.Settings;
using GarneVio.Logging;
using GarneVio.Service.Communication;
using System.IO;
using GarneVio.Client.Shared.IO;
using GarneVio.ZipLib.Common;
using GarneVio.Business.Backuper.Cryptor;
using GarneVio.Business.Common;
using GarneVio.Business.ResourceModel;
using GarneVio.KnownObjects;

#endregion

namespace GarneVio.Business.Backuper
{
    public class RestoreBatch : IDisposable
    {
        private readonly BackupProcessState processState;
        private readonly INotifier subject;
        /// <summary>
        /// Position in batch of the first file that GetFiles has not yet handed out; the
        /// constructor and Reset both set it to 0.
        /// </summary>
        private int currentBatchIndex = -1;
        private string restoreLocation = string.Empty;

        /// <summary>
        /// Queued files in the order they were added; ProcessResults relies on this order to pair
        /// each file with the server result at the same position.
        /// </summary>
        private readonly List<BatchRestoreFileInfo> batch = new List<BatchRestoreFileInfo>();

        /// <summary>
        /// The limits are fixed for the lifetime of the object: MaximumFiles caps both the queue
        /// size that triggers DownloadBatchAction and the chunk size in GetFiles, and
        /// MaximumBatchSize caps the summed ServerFile.Size of one chunk.
        /// </summary>
        public RestoreBatch(int maxFiles, int maxBacthSize, int maxFileSize, BackupProcessState procState, INotifier subj)
        {
            MaximumFiles = maxFiles;
            MaximumBatchSize = maxBacthSize;
            MaximumFileSize = maxFileSize;
            currentBatchIndex = 0;
            subject = subj;
            processState = procState;
        }

        public int MaximumFileSize { get; private set; }
        public int MaximumBatchSize { get; private set; }
        public int MaximumFiles { get; private set; }
        /// <summary>
        /// Write-only from outside; it is passed to the server with every chunk request.
        /// </summary>
        public DateTime RestoreDate { private get; set; }
        /// <summary>
        /// Raised by TryDownloadBatch when the queue fills; anything the handler has not downloaded
        /// is discarded by the Reset that follows it.
        /// </summary>
        public event Action DownloadBatchAction;
        /// <summary>
        /// Used only by the parameterless DownloadBatch, which does nothing while this is null.
        /// </summary>
        public RestoreMemento RestoreMemento { get; set; }

        public string RestoreLocation
        {
            get { return restoreLocation; }
            set { restoreLocation = value; }
        }

        /// <summary>
        /// Discards every queued file, including ones GetFiles has not yet handed out, and rewinds
        /// the cursor.
        /// </summary>
        public void Reset()
        {
            batch.Clear();
            currentBatchIndex = 0;
        }

        public void AddFileToBatch(ServerFile file, CustomDirectoryInfo rootFolder, RestoreMemento restoreMemento, DateTime restoreDate)
        {
            // Throws a plain Exception rather than skipping, so callers must check
            // IsSuitableForBatchRestore with the same memento and date first.
            if (!IsSuitableForBatchRestore(file, restoreMemento, restoreDate))
            {
                throw new Exception("The file cannot be added to the batch");
            }
            batch.Add(new BatchRestoreFileInfo(file, rootFolder));
            TryDownloadBatch();
        }

        private void TryDownloadBatch()
        {
            // Fires one file early: with MaximumFiles 10 the handler runs when the ninth file is
            // added. Without a handler nothing fires and the queue keeps growing until
            // DownloadBatch is called.
            if (batch != null && batch.Count >= MaximumFiles - 1 && DownloadBatchAction != null)
            {
                DownloadBatchAction();
                Reset();
            }
        }

        public void DownloadBatch()
        {
            // A canceled process returns here without touching the queue.
            if (processState.IsCanceled)
            {
                return;
            }

            if (RestoreMemento != null)
            {
                DownloadBatch(RestoreMemento);
            }
        }

        /// <summary>
        /// Hands out the next chunk and moves the cursor past it, so repeated calls walk the queue
        /// and an empty array means it is drained.
        /// </summary>
        public BatchRestoreFileInfo[] GetFiles()
        {
            int cnt = batch.Count - currentBatchIndex;
            if (cnt > MaximumFiles)
            {
                cnt = MaximumFiles;
            }
            long size = 0;
            for (int i = 0; i < cnt; i++)
            {
                size += batch[currentBatchIndex + i].ServerFile.Size;
                // The file that pushes the total over the limit is still included. Example: limit
                // 1000 with sizes 400, 500, 300 gives sums 400, 900, 1200 and a chunk of three
                // files; a single oversized file forms a chunk of one, so the drain loop always
                // makes progress.
                if (size > MaximumBatchSize)
                {
                    cnt = i + 1;
                    break;
                }
            }

            var files = new BatchRestoreFileInfo[cnt];
            for (int i = 0; i < cnt; i++)
            {
                files[i] = batch[currentBatchIndex + i];
            }

            currentBatchIndex += cnt;

            return files;
        }

        /// <summary>
        /// Only empties the queue; this class holds no other resource.
        /// </summary>
        public void Dispose()
        {
            batch.Clear();
        }

        /// <summary>
        /// Sends the queue chunk by chunk until GetFiles returns an empty array. A failure in one
        /// chunk is logged, reported as a restore-warning for each of its files, and the loop moves
        /// on; cancellation is checked before each chunk and returns at once, without recording
        /// time for the chunk already taken.
        /// </summary>
        public void DownloadBatch(RestoreMemento information)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DEBUG, new object[] { information },
                                                     "Thread name: " + System.Threading.Thread.CurrentThread.Name);

            BatchRestoreFileInfo[] batchfiles = GetFiles();
            int batchfilesCount = batchfiles.Length;

            while (batchfilesCount > 0)
            {
                int tickCount = Environment.TickCount;
                if (processState.IsCanceled)
                {
                    return;
                }

                var batchInfo = new FileInformation[batchfilesCount];
                for (int i = 0; i < batchfilesCount; i++)
                {
                    BatchRestoreFileInfo file = batchfiles[i];
                    // The server path is the computer name joined to the stored directory by
                    // PathCombine.
                    var fileInfo = new FileInformation { Name = file.ServerFile.FileName, Path = PathCombine(file.ServerFile.Computer, file.ServerFile.Directory), Size = file.ServerFile.Size };
                    batchInfo[i] = fileInfo;
                }
                try
                {
                    if (!information.SkipProgressNotifications)
                    {
                        BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, true, BackupService.ProcessType.RestoreBatch));
                    }

                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.INFO, new object[] { batchInfo }, string.Empty);

                    information.AdjustBandwidth();
                    long bytes;
                    List<RestoreBatchFileDataResult> serverResults = DownloadBatchWithByteInformationWithVerification(batchInfo, BackupService.Instance.MachineName, RestoreDate, out bytes);
                    information.Bandwidth_ByteSend += bytes;
                    // The out value of the download is counted as sent bytes; received bytes are
                    // read back from the communication layer by the name of the call just made.
                    information.Bandwidth_ByteReceived += CommunicationService.Service.GetResponseLength("DownloadBatchWithByteInformationEx");

                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.INFO, new object[] { serverResults }, string.Empty);

                    ProcessResults(serverResults, batchfiles, information);
                    if (!information.SkipProgressNotifications)
                    {
                        BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, true, BackupService.ProcessType.Restore));
                    }
                }
                catch (Exception exception)
                {
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DEBUG,new object[]{information}, "Thread name: " +System.Threading.Thread.CurrentThread.Name, exception.ToString(), exception.StackTrace);
                    LoggerService.LogWarning("Error during batch restore", exception);
                    foreach (FileInformation fileInformation in batchInfo)
                    {
                        string fileName = Path.Combine(fileInformation.Path, fileInformation.Name);
                        subject.Notify("restore-warning", fileName);
                    }
                }

                // Elapsed milliseconds for this chunk, failed chunks included, added to the
                // memento's total.
                tickCount = Environment.TickCount - tickCount;
                information.Ticks += tickCount;

                batchfiles = GetFiles();
                batchfilesCount = batchfiles.Length;
            }
        }

        /// <summary>
        /// Returns the server results only when there is exactly one per requested file; otherwise
        /// it logs a warning and returns an empty list, so ProcessResults writes nothing for that
        /// chunk and, unlike a thrown error, no per-file warning is raised.
        /// </summary>
        private List<RestoreBatchFileDataResult> DownloadBatchWithByteInformationWithVerification(FileInformation[] files, string machineName, DateTime restoreDate, out long bytes)
        {
            RestoreBatchFileDataResult[] serverResults = null;
            List<RestoreBatchFileDataResult> results = new List<RestoreBatchFileDataResult>();
            serverResults = CommunicationService.Service.DownloadBatchWithByteInformationEx(out bytes, files, machineName, restoreDate);

            if (serverResults == null || serverResults.Length != files.Length)
            {
                int serverResultsCount = serverResults != null ? serverResults.Length : 0;
                string message =
                    string.Format(
                        "Attachments count ({0}) mismatch with the requested files count ({1}).",
                        serverResultsCount, files.Length);
                LoggerService.LogWarning(message);
            }
            else
            {
                results.AddRange(serverResults);
            }

            return results;
        }

        private string PathCombine(string computerName, string path)
        {
            // Example: computer PC1 and directory \Users\docs give PC1\Users\docs; leading slashes
            // of either kind are removed so the separator is not doubled.
            return computerName + @"\" + path.TrimStart('\\', '/');
        }

        /// <summary>
        /// Pairs results[i] with batchfiles[i], which holds because the request was built from
        /// batchfiles in the same order and the count was verified. Only successful results are
        /// written and counted; a progress update follows every file, written or not.
        /// </summary>
        private void ProcessResults(List<RestoreBatchFileDataResult> results, BatchRestoreFileInfo[] batchfiles, RestoreMemento information)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DEBUG, new object[] { results, batchfiles, information },
                                                     "Thread name: " + System.Threading.Thread.CurrentThread.Name);

            for (int i = 0; i < results.Count; i++)
            {
                RestoreBatchFileResultType resultType = results[i].Result;
                if (resultType == RestoreBatchFileResultType.Success)
                {
                    WriteAttachment(results[i], batchfiles[i], information);
                    information.FullFileProcessedBytes += batchfiles[i].ServerFile.Size;
                    information.FullFileProcessedFiles++;
                }
                else
                {
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DEBUG, new object[] { results[i].Result, results[i] }, "Thread name: " + System.Threading.Thread.CurrentThread.Name);
                }

                if (!information.SkipProgressNotifications)
                {
                    BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, true, BackupService.ProcessType.Restore));
                }
            }
        }

        private void WriteAttachment(RestoreBatchFileDataResult result, BatchRestoreFileInfo fileInfo, RestoreMemento information)
        {
            byte[] fileBytes = result.Data;
            // Counts the bytes as received from the server, before decryption and decompression
            // change the length.
            information.FullFileSendBytes += fileBytes.Length;

            // A key is built per file from the account settings and the encryption type stored on
            // its version, and BackupCryptography.GetInstance is called with it before
            // DecryptBlock.
            BackupCryptography backupCryptography = BackupCryptography.GetInstance(null, SecretKeyService.GenerateSecretKeyBytes(ServiceSettingsEngine.Instance.Settings.Account, (EncryptionTypeDefinition)result.FileVersion.EncryptionType));
            fileBytes = BackupCryptography.DecryptBlock(fileBytes, true, false);

            // When no destination is returned, the entry is left unwritten and this method raises
            // no warning for it.
            CustomFileInfo destinationFullFile = Common.RestoreHelper.GetFinalFileFullName(subject, new CustomFileInfo(fileInfo.FullPath), false, information);
            if (destinationFullFile != null)
            {
                FileSystemHelper.CreateDirectory(destinationFullFile.Directory.FullName);

                try
                {
                    using (var outputFile = new FileStream(destinationFullFile.FullName, FileMode.Create, FileAccess.Write))
                    {
                        // Compressed is a numeric flag; only the value 1 routes the data through
                        // ZipHelper, and any other value writes the decrypted bytes unchanged.
                        if (result.FileVersion.Compressed == 1)
                        {
                            using (var ms = new MemoryStream())
                            {
                                ms.Write(fileBytes, 0, fileBytes.Length);
                                ZipHelper.UnzipStream64(ms, outputFile, result.FileVersion.ClientVersion, result.FileVersion.Size);
                            }
                        }
                        else
                        {
                            outputFile.Write(fileBytes, 0, fileBytes.Length);
                        }
                        // Reported while the output stream is still open, after its content is
                        // written.
                        subject.Notify("restored-file-console", destinationFullFile.FullName);
                    }

                    try
                    {
                        // Original dates are applied after the output stream is disposed, so no
                        // further write through it can change them; a failure here only reaches
                        // debug diagnostics and the restored file is kept.
                        Common.RestoreHelper.SetOriginalDates(destinationFullFile, result.FileVersion);
                    }
                    catch (Exception ex)
                    {
                        DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DEBUG, new object[] { result, fileInfo, information }, ex);
                    }

                }
                catch (Exception ex)
                {
                    // Write failures are reported through the service-wide subject as a
                    // backup-warning with a SkipInfo rather than through this batch's notifier,
                    // and the next file is still processed.
                    string fileName = destinationFullFile.FullName;

                    BackupService.Instance.Subject.Notify("backup-warning", new SkipInfo(fileName, typeof(CustomFileInfo), ex.ToString(), SkipGroup.Exception));
                }
            }
        }

        /// <summary>
        /// A file qualifies only if its chosen version is not a .patch, its size is at most 307200,
        /// the server is new enough and no specific version was requested. With a specific version
        /// the lookup still runs but the result is false. A null version, as when none predates
        /// restoreDate, counts as not a patch.
        /// </summary>
        public static bool IsSuitableForBatchRestore(ServerFile serverFile, RestoreMemento restoreInfo, DateTime restoreDate)
        {
            FileVersion version = GetVersionToRestore(serverFile, restoreInfo, restoreDate);
            bool isPatch = false;
            if (version != null)
            {
                isPatch = version.fullName.EndsWith(".patch");
            }
            return !isPatch && serverFile.Size <= 307200L && IsServerSupportBatchRestore && restoreInfo.SpecificVersion == null;
        }

        private static FileVersion GetVersionToRestore(ServerFile serverFile, RestoreMemento restoreInfo, DateTime restoreDate)
        {
            FileVersion fileVersion;

            if (restoreInfo.SpecificVersion == null)
            {
                if (restoreDate != DateTime.MinValue)
                {
                    // Picks by position the last version whose dateChanged is strictly earlier
                    // than restoreDate, so it is the newest such version only if Versions is
                    // ordered oldest first; null when none qualifies.
                    fileVersion = serverFile.Versions.LastOrDefault(v => v.dateChanged < restoreDate);
                }
                else
                {
                    // DateTime.MinValue means no date was given, so the final element is used; an
                    // empty Versions array throws here.
                    fileVersion = serverFile.Versions[serverFile.Versions.Length - 1];
                }
            }
            else
            {
                fileVersion = restoreInfo.SpecificVersion;
            }

            return fileVersion;
        }

        /// <summary>
        /// Minimum server version for batch restore, 3.10.2.3.
        /// </summary>
        private static readonly int[] BatchServerMinVersion = new[] { 3, 10, 2, 3 };
        private static bool? serverSupportBatchRestore;

        public static bool IsServerSupportBatchRestore
        {
            get
            {
                // The server version is compared on first access and the answer is reused for
                // every later call.
                if (!serverSupportBatchRestore.HasValue)
                {
                    serverSupportBatchRestore = Common.BackupHelper.CompareVersions(ServerService.Instance.Version.ToString(), BatchServerMinVersion) >= 0;
                }

                return serverSupportBatchRestore.Value;
            }
        }
    }
}
