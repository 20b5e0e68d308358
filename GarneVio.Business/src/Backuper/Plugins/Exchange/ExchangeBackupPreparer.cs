/*
 * Collects the database and log files of every Exchange store on a server through the shared
 * ExchangeServerBackend and records them on the ClientExchangeServer. PrepareForBackup drives the
 * backend lifecycle: initialize the server backup, then for each store initialize it, back up its
 * databases and logs, finalize it and end its instance, and finally finalize the server backup.
 * While this runs, a one-second timer reports progress as a saved byte baseline plus the backend's
 * bytes read. For that reason totalBytesBefore is reset around each step and guarded by
 * progressLock. Incremental stores load the last full backup's XML from the service to find the
 * range of log files it recorded. PrepareForBackupLocally forces FULL or COPY and then delegates
 * to PrepareForBackup.
 */
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Backuper.Versioning;
using GarneVio.Business.Common;
using GarneVio.Business.ResourceModel;
using GarneVio.Business.ResourceModel.Exchange;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Entities.Logging;
using GarneVio.Entities.Logging.Groups;
using GarneVio.Entities.Settings;
using GarneVio.Interfaces;
using GarneVio.KnownObjects;
using GarneVio.KnownObjects.Framework;
using GarneVio.Logging;
using GarneVio.Plugins.Enums;
using GarneVio.Plugins.ExchangeServer;
using GarneVio.Plugins.ExchangeServer.Exceptions;
using System;
using System.Collections;
using System.Diagnostics;
using System.Timers;
using System.Xml;

namespace GarneVio.Business.Backuper.Plugins.Exchange
{
    internal class ExchangeBackupPreparer
    {
        /// <summary>
        /// Taken from the backup service singleton at construction, so the preparer reports to
        /// whichever subject and state that service held at that moment.
        /// </summary>
        private INotifier subject;

        private BackupProcessState processState;

        /// <summary>
        /// Memento that the progress timer writes into. It starts as an empty placeholder and is
        /// replaced by the caller's memento at the start of each PrepareForBackup.
        /// </summary>
        private BackupMemento localinformation;
        /// <summary>
        /// Baseline for progress: the timer shows TotalBytes as this value plus the backend's
        /// TotalBytesRead. For example, with 5000 bytes already counted and 2000 read, the progress
        /// shows 7000.
        /// </summary>
        private long totalBytesBefore;
        /// <summary>
        /// Serializes the timer's writes to TotalBytes against the retry path that rolls TotalBytes
        /// back. System.Timers.Timer raises Elapsed on thread-pool threads, so both can run at
        /// once.
        /// </summary>
        private readonly object progressLock = new object();

        public ExchangeBackupPreparer()
        {
            subject = BackupService.Instance.Subject;
            processState = BackupService.Instance.ProcessState;
            localinformation = new BackupMemento(true, string.Empty);
        }

        private bool CheckTempFolderLenght()
        {
            string tempDirectory = Singleton<ServiceSettingsEngine>.Instance.Settings.TempDirectory;
            if (tempDirectory.Length > 100)
            {
                return false;
            }
            return true;
        }

        public void PrepareForBackup(ClientExchangeServer exchangeServer, BackupMemento information)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Management, new object[2]
            {
                exchangeServer,
                information
            }, "");
            localinformation = information;
            ExchangeServerBackend exchServBackend = PluginConstants.ExchServBackend;
            totalBytesBefore = information.TotalBytes;
            // Resets the server's size before counting, so the size reflects only this run.
            exchangeServer.ExchangeBackupSize = 0L;
            // Snapshot of TotalBytes taken before each store; it is used to roll back counted
            // bytes if the store has to be redone as a full or copy backup.
            long totalBytes = information.TotalBytes;
            bool isEmpty = true;
            bool succeeded = true;
            totalBytesBefore = information.TotalBytes;
            exchServBackend.InitializeServerBackup();
            // Fires every second with AutoReset. The finally block stops it even when an exception
            // escapes the store loop, so no progress callback runs after preparation ends.
            System.Timers.Timer timer = new System.Timers.Timer(1000.0);
            try
            {
                timer.Elapsed += new ElapsedEventHandler(MonitorExchangeBackupProgress);
                timer.AutoReset = true;
                timer.Start();
                // Any exception within a store marks that store failed and reports each of its
                // databases as skipped, but the loop still moves on to the next store.
                IEnumerator enumerator = exchangeServer.ExchangeStoreElement.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    ClientExchangeStoreElement clientExchangeStoreElement = (ClientExchangeStoreElement)enumerator.Current;
                    isEmpty = false;
                    totalBytes = information.TotalBytes;
                    try
                    {
                        PrepareForBackupExchangeDatabaseAndLogs(exchangeServer, clientExchangeStoreElement, information);
                    }
                    catch (ExchangeNeedFullBackup exchangeNeeedfullBackup)
                    {
                        DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Management, new object[2]
                        {
                            exchangeServer,
                            information
                        }, "Exchange needs full backup");
                        if (exchangeNeeedfullBackup.EndInstanceRequired)
                        {
                            exchServBackend.BackupInstanceEnd(successfull: false);
                        }
                        try
                        {
                            lock (progressLock)
                            {
                                information.TotalBytes = totalBytes;
                                totalBytesBefore = information.TotalBytes;
                            }
                            if (exchangeServer.TruncateLogs)
                            {
                                clientExchangeStoreElement.StoreageGroupInfo.BackupMethod = PluginBackupMethod.FULL;
                            }
                            else
                            {
                                clientExchangeStoreElement.StoreageGroupInfo.BackupMethod = PluginBackupMethod.COPY;
                            }
                            PrepareForBackupExchangeDatabaseAndLogs(exchangeServer, clientExchangeStoreElement, information);
                        }
                        catch (Exception ex)
                        {
                            HandleStorageGroupException(ex, clientExchangeStoreElement.ExchangeDatabaseElement);
                            succeeded = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        HandleStorageGroupException(ex, clientExchangeStoreElement.ExchangeDatabaseElement);
                        succeeded = false;
                    }
                    // Errors from store finalization are only written to the event log. They do
                    // not change the success flag that BackupInstanceEnd receives next.
                    try
                    {
                        exchServBackend.FinalizeStoreBackup(succeeded, clientExchangeStoreElement.StoreageGroupInfo);
                    }
                    catch (Exception ex)
                    {
                        EventLogWriter.WriteError(ex);
                    }
                    exchServBackend.BackupInstanceEnd(succeeded);
                    // Reset so that the next store starts out as successful.
                    succeeded = true;
                }
                // A server with no stores produces a warning and a skip notice for the server
                // rather than an error.
                if (isEmpty)
                {
                    string message = string.Format("There was nothing to backup.\r\nThis can be due to the fact that the exchange server '{0}' is not installed on this machine '{1}'", exchangeServer.Name, Environment.MachineName);
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Management, new object[2]
                    {
                        exchangeServer,
                        information
                    }, message);
                    EventLogWriter.WriteWarning(message, LogAction.Backup, LogType.Warning);
                    subject.Notify("backup-warning", new SkipInfo(exchangeServer.Name, exchangeServer.GetType(), SkipGroup.NoDataToBackupInExchange));
                }
            }
            finally
            {
                timer.Stop();
            }
            try
            {
                // Server-level finalization runs only if nothing escaped the store loop; its own
                // errors are logged, not thrown.
                exchServBackend.FinalizeBackup();
            }
            catch (Exception ex)
            {
                EventLogWriter.WriteError(ex);
            }
        }

        /// <summary>
        /// Resources that are not a ClientExchangeServer are ignored without notice. For a server,
        /// every store and database gets FULL when TruncateLogs is on and COPY otherwise. Each
        /// database's temp directory base is taken from the backend before the normal preparation
        /// runs.
        /// </summary>
        public void PrepareForBackupLocally(Resource resource, BackupMemento information)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Management, new object[2]
            {
                resource,
                information
            }, "");
            ClientExchangeServer clientExchangeServer = resource as ClientExchangeServer;
            if (clientExchangeServer != null)
            {
                PluginBackupMethod backupInstanceMethod = PluginBackupMethod.FULL;
                if (!clientExchangeServer.TruncateLogs)
                {
                    backupInstanceMethod = PluginBackupMethod.COPY;
                }
                foreach (ClientExchangeStoreElement storeElement in clientExchangeServer.ExchangeStoreElement)
                {
                    storeElement.StoreageGroupInfo.BackupMethod = backupInstanceMethod;
                    foreach (ClientExchangeDatabaseElement databaseElement in storeElement.ExchangeDatabaseElement)
                    {
                        databaseElement.BackupDatabaseInfo.BackupMethod = backupInstanceMethod;
                        databaseElement.BackupDatabaseInfo.TempDirectoryBase = PluginConstants.ExchServBackend.TempDirectory;
                    }
                }
                PrepareForBackup(clientExchangeServer, information);
            }
        }

        /// <summary>
        /// Runs on a timer thread. Only the TotalBytes write is under the lock; the progress
        /// notification is sent outside it, with the Counting process type.
        /// </summary>
        private void MonitorExchangeBackupProgress(object source, ElapsedEventArgs e)
        {
            ExchangeServerBackend exchServBackend = PluginConstants.ExchServBackend;
            lock (progressLock)
            {
                if (localinformation != null)
                {
                    localinformation.TotalBytes = totalBytesBefore + exchServBackend.TotalBytesRead;
                }
            }
            BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(localinformation, forceProgress: true, BackupService.ProcessType.Counting));
        }

        /// <summary>
        /// Turns one store failure into a "backup-warning" skip notice for each of its databases,
        /// each carrying the exception message. The error is then written to the event log once.
        /// </summary>
        private void HandleStorageGroupException(Exception ex, ArrayList exchangeDatabases)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Management, new object[1]
            {
                ex
            }, "", ex.Message, ex.StackTrace);
            foreach (ClientExchangeDatabaseElement exchangeDatabase in exchangeDatabases)
            {
                subject.Notify("backup-warning", new SkipInfo(exchangeDatabase.Name, typeof(ClientExchangeStore), ex.Message, SkipGroup.Exception));
            }
            EventLogWriter.WriteError(ex);
        }

        /// <summary>
        /// Backs up each database of one store, then the store's logs in a single call. A failing
        /// database is reported and skipped without stopping the others. The log backup and the
        /// adding of files to the server still run afterwards. eseDatabaseBackupInfo ends up
        /// holding the info of the last database reached, and that is what the log backup receives.
        /// If the store has no databases, it stays null.
        /// </summary>
        private void PrepareForBackupExchangeDatabaseAndLogs(ClientExchangeServer exchangeServer, ClientExchangeStoreElement exchangeStoreElement, BackupMemento information)
        {
            processState.ResourceFileType = ResourceFileType.PluginExchange;
            ExchangeServerBackend exchServBackend = PluginConstants.ExchServBackend;
            ESEDatabaseBackupInfo eseDatabaseBackupInfo = null;
            ArrayList databaseFiles = new ArrayList();
            // This call sits outside the per-database try. Only errors from here, from the log
            // backup or from adding files reach the caller's store handlers, including the
            // full-backup retry. Per-database errors are absorbed in the loop below.
            exchServBackend.InitializeStoreBackup(exchangeStoreElement.StoreageGroupInfo);
            // An empty string means no incremental database has set it yet. At the end it holds
            // the smallest LastLogFile among the incremental databases.
            string earliestLastLogFile = "";
            foreach (ClientExchangeDatabaseElement exchangeDatabaseElement in exchangeStoreElement.ExchangeDatabaseElement)
            {
                // The baseline moves up to the current count before each database, so the timer's
                // sum starts from what has already been counted.
                totalBytesBefore = information.TotalBytes;
                try
                {
                    // Each database inherits the store's method, which the retry may have changed
                    // to FULL or COPY.
                    exchangeDatabaseElement.BackupMethod = exchangeStoreElement.StoreageGroupInfo.BackupMethod;
                    eseDatabaseBackupInfo = exchangeDatabaseElement.BackupDatabaseInfo;
                    databaseFiles.AddRange(exchServBackend.BackupExchangeDatabase(eseDatabaseBackupInfo));
                    exchangeServer.ExchangeBackupSize += eseDatabaseBackupInfo.Length;
                    information.TotalFiles += 1L;
                    BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, forceProgress: true, BackupService.ProcessType.Counting));
                    if (exchangeStoreElement.StoreageGroupInfo.BackupMethod == PluginBackupMethod.INCREMENTAL)
                    {
                        GetLastExchangeStoreFullBackupXmlInfo(exchangeDatabaseElement, information);
                        // Scans the log names recorded in the last full backup XML. The first name
                        // sets both bounds, and each later name widens LastLogFile or FirstLogFile
                        // using the backend's log-name comparison. For example, names recorded as
                        // B, A, C (where A < B < C) give First A and Last C. If there are no log
                        // nodes, both bounds keep their earlier values.
                        XmlNodeList logNodes = exchangeDatabaseElement.FullBackupInfo.GetElementsByTagName("log");
                        if (logNodes.Count > 0)
                        {
                            exchangeDatabaseElement.FirstLogFile = logNodes[0].InnerText;
                            exchangeDatabaseElement.LastLogFile = logNodes[0].InnerText;
                            for (int i = 1; i < logNodes.Count; i++)
                            {
                                if (ExchangeServerBackend.CompareExchangeLogFileNames(logNodes[i].InnerText, exchangeDatabaseElement.LastLogFile) > 0)
                                {
                                    exchangeDatabaseElement.LastLogFile = logNodes[i].InnerText;
                                }
                                else if (ExchangeServerBackend.CompareExchangeLogFileNames(logNodes[i].InnerText, exchangeDatabaseElement.FirstLogFile) < 0)
                                {
                                    exchangeDatabaseElement.FirstLogFile = logNodes[i].InnerText;
                                }
                            }
                        }
                        // Keeps the smallest LastLogFile across incremental databases; this is the
                        // name handed to the log backup below.
                        if (earliestLastLogFile == "")
                        {
                            earliestLastLogFile = exchangeDatabaseElement.LastLogFile;
                        }
                        else if (ExchangeServerBackend.CompareExchangeLogFileNames(earliestLastLogFile, exchangeDatabaseElement.LastLogFile) > 0)
                        {
                            earliestLastLogFile = exchangeDatabaseElement.LastLogFile;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed database is reported as skipped and logged. Its files are not added
                    // to databaseFiles, but the remaining databases continue.
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Management, new object[2]
                    {
                        exchangeServer,
                        information
                    }, "", ex.Message, ex.StackTrace);
                    subject.Notify("backup-warning", new SkipInfo(exchangeDatabaseElement.Name, exchangeServer.GetType(), ex.Message, SkipGroup.Exception));
                    LoggerService.LogError(ex);
                }
            }
            totalBytesBefore = information.TotalBytes;
            exchangeStoreElement.StoreageGroupLogFiles = exchServBackend.BackupExchangeLogsAndPatchs(eseDatabaseBackupInfo, earliestLastLogFile);
            // Database files are added to the server's list first, then the store's log files.
            exchangeServer.BackupFiles.AddRange(databaseFiles);
            exchangeServer.BackupFiles.AddRange(exchangeStoreElement.StoreageGroupLogFiles);
            exchangeServer.ExchangeBackupSize += exchangeStoreElement.StoreageGroupInfo.Length;
            totalBytesBefore = information.TotalBytes;
            BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, forceProgress: true, BackupService.ProcessType.Counting));
        }

        private void GetLastExchangeStoreFullBackupXmlInfo(ClientExchangeDatabaseElement exchangeDb, BackupMemento information)
        {
            // Asks the service for all versions of the database's zip file for this computer. It
            // scans backwards from the end of the array, so the last entry whose name ends with
            // the source-file extension wins. That version is downloaded as a temporary file and
            // loaded as XML with external resolution disabled. If no such version exists,
            // FullBackupInfo is left unchanged.
            BackupEntities.CustomFileInfo receivedInformation = new BackupEntities.CustomFileInfo(exchangeDb.BackupDatabaseInfo.ZipFileName);
            GarneVio.GarneVioWebService.GarneVioServiceReference.FileInformation file = ExchangeBackupHelper.FormServerFileInformation(receivedInformation);
            GarneVio.GarneVioWebService.GarneVioServiceReference.FileVersion[] fileVersions = GarneVio.Service.Communication.CommunicationService.Service.GetFileObjectForBackup(file, processState.ComputerName);
            GarneVio.GarneVioWebService.GarneVioServiceReference.FileVersion fileVersion = null;
            Business.Backuper.Stategies.RestoreFileState restoreFileState = new Business.Backuper.Stategies.RestoreFileState();
            restoreFileState.IsPlugin = true;
            for (int index = fileVersions.Length; index > 0; index--)
            {
                if (fileVersions[index - 1].fullName.EndsWith(BackupFileTypeConstants.SOURCE_FILE_EXT))
                {
                    fileVersion = fileVersions[index - 1];
                    break;
                }
            }
            if (fileVersion != null)
            {
                restoreFileState.FileVersion = fileVersion;
                // A separate strategy is built here just to perform the download.
                Business.Backuper.Stategies.PluginBackupStrategy pluginBackupStrategy = new Business.Backuper.Stategies.PluginBackupStrategy(BackupService.Instance.Subject, BackupService.Instance.ProcessState, BackupService.Instance.SkipResouresCollector);
                string path = pluginBackupStrategy.DownloadTemporaryFile(restoreFileState, information);
                exchangeDb.FullBackupInfo = new XmlDocument();
                exchangeDb.FullBackupInfo.XmlResolver = null;
                exchangeDb.FullBackupInfo.Load(path);
            }
        }
    }
}
