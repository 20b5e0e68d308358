/*
 * Backs up an Exchange store through a VSS shadow copy. PrepareForBackup only adds counted totals
 * to the memento. Backup chooses a VSS backup type from the previous backup's type and the task
 * settings, and creates the shadow copy, retrying once as full if that fails. It reads files from
 * the mapped shadow paths and sends those that match the type's extensions through the patching
 * strategy, then sends the two VSS XML documents and a serialized BackupedVssExchangeFiles record.
 * Strategy must be prepared before any file is sent, and the shadow copy is finalized in a finally
 * block.
 */
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.Common;
using GarneVio.Business.Backuper.LocalTransfer;
using GarneVio.Business.Backuper.Stategies;
using GarneVio.Business.Exceptions;
using GarneVio.Business.ResourceModel;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Client.Shared.IO;
using GarneVio.DomainObjects;
using GarneVio.Entities.Logging;
using GarneVio.Entities.Logging.Groups;
using GarneVio.Entities.Settings;
using GarneVio.ExchangeVssHelper;
using GarneVio.ExchangeVssHelper.Wrappers;
using GarneVio.KnownObjects.Framework;
using GarneVio.Logging;
using GarneVio.Plugins.ExchangeVss;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Backuper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace GarneVio.Business.Backuper.Plugins.ExchangeVss
{
    class ExchangeVssBackupPlugin : IBackupPlugin
    {
        /// <summary>
        /// Set by PrepareBackupStrategy. BackupExchangeFile sends each file through it and reads
        /// BackupedFileId after every send.
        /// </summary>
        private GarneVio.Business.Backuper.Stategies.PatchingBackupStrategy Strategy { get; set; }
        public const string BackupComponents = "exchange-backupcomponents.xml";
        public const string WriterMetadata = "exchange-writermetadata.xml";
        /// <summary>
        /// Static, and set only in local mode, to the server path of the file about to be sent.
        /// </summary>
        public static string CurrentFileServerPath { get; set; }
        public static string CurrentExchangeStoreName { get; set; }
        /// <summary>
        /// Copied from backupType.IsOnline in Backup. It chooses between Strategy.BackupFile and
        /// Strategy.BackupFileLocally.
        /// </summary>
        private bool IsOnline { get; set; }
        /// <summary>
        /// Sum of the fileSize of every file passed to BackupExchangeFile. The record file is sent
        /// with this sum as its size.
        /// </summary>
        private long TotalSize { get; set; }

        #region IBackupPlugin Members

        /// <summary>
        /// Copies nothing. The counted file count and byte size are added to the memento's running
        /// totals.
        /// </summary>
        public void PrepareForBackup(object resource, BackupMemento information, GarneVio.Business.Scheduler.Abstract.AbstractSchedulePluginTask task, bool incremental, BackuperStateStatus originalStatus, GarneVio.Business.Backuper.Service.BackupType backupType)
        {
            ClientExchangeStore exchangeData = (ClientExchangeStore)resource;

            ExchangeVssSizeCounting sizeCounting = new ExchangeVssSizeCounting();

            long size = 0;
            long count = 0;

            sizeCounting.CountExchangeSize(exchangeData, ref size, ref count);

            information.TotalFiles += count;
            information.TotalBytes += size;

           
        }

        /// <summary>
        /// Returns the log, system-files and selected mailbox directories with trailing slashes
        /// trimmed and without duplicates, so "D:\Logs\" and "D:\Logs" give one entry. These are
        /// live paths, used only by the Auto size check.
        /// </summary>
        private List<string> GetExchangeDirectories(ClientExchangeStore exchangeData)
        {
            List<string> pathList = new List<string>();

            pathList.Add(exchangeData.Data.Logs.Path.TrimEnd(new char[] { '\\', '/' }));

            if (exchangeData.Data.SystemsFiles != null)
            {
                if (!pathList.Contains(exchangeData.Data.SystemsFiles.Path.TrimEnd(new char[] { '\\', '/' })))
                {
                    pathList.Add(exchangeData.Data.SystemsFiles.Path.TrimEnd(new char[] { '\\', '/' }));
                }
            }

            foreach (ExchangeStoreMetadataItem mailbox in exchangeData.Data.Mailboxes)
            {
                if (mailbox.Selected)
                {
                    if (!pathList.Contains(mailbox.Path.TrimEnd(new char[] { '\\', '/' })))
                    {
                        pathList.Add(mailbox.Path.TrimEnd(new char[] { '\\', '/' }));
                    }
                }
            }

            return pathList;
        }

        public bool Backup(object resource, BackupMemento information, GarneVio.Business.Scheduler.Abstract.AbstractSchedulePluginTask task, bool incremental,
            BackuperStateStatus originalStatus, GarneVio.Business.Backuper.Service.BackupType backupType)
        {
            information.IsExchangeBackup = true;
            IsOnline = backupType.IsOnline;
            ClientExchangeStore exchangeData = (ClientExchangeStore)resource;
            // Takes the second backslash-separated segment, so "A\B\C" gives "B". LogicalPath must
            // contain a backslash, or this throws before the try block and before any shadow copy
            // exists.
            ExchangeVssBackupPlugin.CurrentExchangeStoreName = exchangeData.Data.LogicalPath.Split(new char[] { '\\' })[1];
            ExchangeVssWrapper wrapper = new ExchangeVssWrapper();

            // -1 means no shadow set. The finally block commits only when wasAvailable is true and
            // the id is 0 or more.
            int shadowCopySetId = -1;
            bool wasAvailable = false;
            string tmpPath = Singleton<ServiceSettingsEngine>.Instance.Settings.TempDirectoryPath + "\\tmp";
            Directory.CreateDirectory(tmpPath);

            string backupComponents = Path.Combine(tmpPath, ExchangeVssBackupPlugin.BackupComponents);
            string writerMetadata = Path.Combine(tmpPath, ExchangeVssBackupPlugin.WriterMetadata);
            // The record gets its paths now, and BackupExchangeFile adds entries to its Files list
            // as files are sent.
            BackupedVssExchangeFiles backupedFiles = new BackupedVssExchangeFiles();
            backupedFiles.LogsPath = exchangeData.Data.Logs.Path.TrimEnd(new char[] { '\\', '/' });
            if (exchangeData.Data.SystemsFiles != null)
            {
                backupedFiles.SystemPath = exchangeData.Data.SystemsFiles.Path.TrimEnd(new char[] { '\\', '/' });
            }

            foreach (ExchangeStoreMetadataItem mailbox in exchangeData.Data.Mailboxes)
            {
                if (mailbox.Selected)
                {
                    backupedFiles.MailboxesPaths.Add(new NamePathPair(mailbox.Name, mailbox.Path.TrimEnd(new char[] { '\\', '/' })));
                }
            }

            Hashtable mappedDrives;

            try
            {
                // Must run before BackupExchangeFile, which dereferences Strategy.
                PrepareBackupStrategy();

                VSS_BACKUP_TYPE lastBackupType = GetLastBackupType(exchangeData);
                VSS_BACKUP_TYPE currentBackupType = GetBackupType(task, exchangeData, lastBackupType);

                wasAvailable = wrapper.CreateExchangeBackup(out shadowCopySetId, out mappedDrives, backupComponents,
                                                            writerMetadata, currentBackupType);

                // The failed attempt is finalized with false, and the backup is retried as full. A
                // full attempt that fails is also retried as full.
                if (!wasAvailable)
                {
                    LoggerService.LogInformation("Exchange backup mode failed: " + currentBackupType);
                    wrapper.FinalizeExchangeBackup(shadowCopySetId, false);
                    currentBackupType = VSS_BACKUP_TYPE.VSS_BT_FULL;

                    wasAvailable = wrapper.CreateExchangeBackup(out shadowCopySetId, out mappedDrives, backupComponents, writerMetadata, currentBackupType);
                }

                // A second failure throws. The catch below rethrows it, and finally finalizes
                // again with false.
                if (!wasAvailable)
                {
                    wrapper.FinalizeExchangeBackup(shadowCopySetId, false);
                    throw new ExchangeBackupFailedException("Failed to create Exchange shadow copy.");

                }

                LoggerService.LogInformation("Exchange backup mode: " + currentBackupType);
                // Logs each volume id and the shadow target it maps to. CorrectDataPath later uses
                // these targets.
                IDictionaryEnumerator enumerator = mappedDrives.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    LoggerService.LogInformation(string.Format("Mapped drive. Key is {0}. Value is {1}.", enumerator.Key, mappedDrives[enumerator.Key]));
                }


                // Log files are always taken. Database and checkpoint files are added only for
                // full or copy types, so an incremental backup sends only .log files.
                List<string> extensions = new List<string> { ".log" };

                if ((currentBackupType != VSS_BACKUP_TYPE.VSS_BT_INCREMENTAL) && (currentBackupType != VSS_BACKUP_TYPE.VSS_BT_DIFFERENTIAL))
                {
                    //Exchange full or copy backup.
                    extensions.Add(".edb");
                    extensions.Add(".chk");
                }


                // Listed from the shadow-copy targets, not the live volumes.
                List<CustomFileInfo> backupedExchangeFiles = GetExchangeFiles(mappedDrives, exchangeData);
                string pathBackup = Path.Combine(tmpPath, exchangeData.Name);

                if (BackupService.Instance.IsAlterRetentionRequired)
                {
                    ServerFolder sf = new ServerFolder(String.Format("{0}\\{1}", BackupService.Instance.ComputerName, BackupPathController.GetPluginVssExchangeServerPath(new CustomFileInfo(pathBackup))));
                    GarneVio.Business.Backuper.Service.BackupService.Instance.StartAlterRetention(new GarneVio.Business.ResourceModel.Resources() { sf }, BackupService.Instance.ComputerName, task.RetentionValue);
                }


                bool allOk = true;


                // Matches names such as E00tmp.log. Any file this matches is never sent, because
                // missing ones are skipped and existing ones fail the second test.
                Regex transactionLogRegex = new Regex(@"E\d{2}tmp.log", RegexOptions.IgnoreCase);
                foreach (CustomFileInfo backupedFile in backupedExchangeFiles)
                {
                    //skip files which doesn't exists
                    if ((transactionLogRegex.Match(backupedFile.Name).Success) && !backupedFile.Exists)
                    {
                        continue;
                    }

                    //backup files with the selected extensions
                    if (extensions.Contains(backupedFile.Extension) &&
                        !transactionLogRegex.Match(backupedFile.Name).Success)
                    {
                        // The first failed file stops the loop, and the remaining files are not
                        // sent.
                        allOk = BackupExchangeFile(backupedFile, backupedFiles);
                        if (!allOk)
                        {
                            break;
                        }
                    }
                }


                if (allOk)
                {
                    // The VSS XML documents are sent only after all data files succeed. The record
                    // is serialized after that, so it lists every sent file, and it is sent with
                    // addToList false so it does not list itself.
                    allOk = BackupExchangeFile(new CustomFileInfo(backupComponents), backupedFiles) &&
                            BackupExchangeFile(new CustomFileInfo(writerMetadata), backupedFiles);
                    if (allOk)
                    {
                        IOHelper.SaveSerialized<BackupedVssExchangeFiles>(backupedFiles, pathBackup);
                        allOk = BackupExchangeFile(new CustomFileInfo(pathBackup), TotalSize, backupedFiles, false);
                    }
                }

                if (!allOk)
                {
                    wasAvailable = false;
                    // Reports the name of the file the strategy was processing when the failure
                    // happened.
                    throw new ExchangeBackupFailedException("Failed to backup file.", this.Strategy.BackupInformation.CurrentFileBeingProcessed.Name);
                }
            }
            catch (ExchangeBackupFailedException)
            {
                throw;
            }
            catch (Exception ex)
            {
                wasAvailable = false;
                BackupService.Instance.Subject.Notify("backup-warning", new GarneVio.Entities.Logging.SkipInfo(String.Format("{0}\\{1}", exchangeData.Data.LogicalPath, exchangeData.Data.Name), exchangeData.Data.GetType(), SkipGroup.Exception));
                LoggerService.LogError(ex);
            }
            finally
            {
                // Commits the shadow set only after full success with a valid id. Every other path
                // finalizes with false.
                wrapper.FinalizeExchangeBackup(shadowCopySetId, wasAvailable && (shadowCopySetId >= 0));
            }

            return true;
        }


        /// <summary>
        /// Looks for a record named after the store in the server's Exchange folder, matching
        /// case-insensitively. It returns UNDEFINED when there is none, which GetBackupType turns
        /// into full, and returns FULL when reading the latest type throws.
        /// </summary>
        private VSS_BACKUP_TYPE GetLastBackupType(ClientExchangeStore exchangeData)
        {
            VSS_BACKUP_TYPE lastBackupType = VSS_BACKUP_TYPE.VSS_BT_UNDEFINED;

            ServerFolder exchangesFolder = new ServerFolder(String.Format("{0}\\{1}", BackupService.Instance.ComputerName, BackupPathController.PluginVssExchangeServerPath));
            exchangesFolder.Refresh(false, null);

            ServerFile exchangeFile = null;

            foreach (ServerFile file in exchangesFolder.Files)
            {
                if (file.FileName.Equals(exchangeData.Data.Name, StringComparison.OrdinalIgnoreCase))
                {
                    exchangeFile = file;
                    break;
                }
            }

            if (exchangeFile != null)
            {
                ExchangeVssRestoreEngine restoreEngine;
                restoreEngine = new ExchangeVssRestoreEngine(exchangeFile, BackupService.Instance.ComputerName, BackupPathController.PluginVssExchangeServerPath);

                try
                {
                    lastBackupType = restoreEngine.GetLastestBackupType();
                }
                catch (Exception ex)
                {
                    lastBackupType = VSS_BACKUP_TYPE.VSS_BT_FULL;
                    LoggerService.LogError(ex);
                }
            }

            return lastBackupType;
        }

        /// <summary>
        /// Decides the type. No previous backup gives full. Always gives full when
        /// ExchangeTruncateLogs is true and copy otherwise. Never gives incremental. Auto compares
        /// sizes, and an unrecognised setting leaves incremental.
        /// </summary>
        private VSS_BACKUP_TYPE GetBackupType(AbstractSchedulePluginTask task, ClientExchangeStore exchangeData, VSS_BACKUP_TYPE previousBackupType)
        {
            ForceFullBackupType forceFullBackup = ObjectSerializer.DeserializeObject<ForceFullBackupType>(task.PluginTask.Get("ForceFullBackupMethod"));

            VSS_BACKUP_TYPE backupType = VSS_BACKUP_TYPE.VSS_BT_INCREMENTAL;

            if (previousBackupType == VSS_BACKUP_TYPE.VSS_BT_UNDEFINED)
            {
                backupType = VSS_BACKUP_TYPE.VSS_BT_FULL;
            }
            else if (forceFullBackup == ForceFullBackupType.Always)
            {
                // VSS full lets the writer truncate its logs after the backup, while copy leaves
                // the logs and the backup history untouched.
                bool truncateLogs = ObjectSerializer.DeserializeObject<bool>(task.PluginTask.Get("ExchangeTruncateLogs"));
                backupType = (truncateLogs ? VSS_BACKUP_TYPE.VSS_BT_FULL : VSS_BACKUP_TYPE.VSS_BT_COPY);
            }
            else if (forceFullBackup == ForceFullBackupType.Never)
            {
                backupType = VSS_BACKUP_TYPE.VSS_BT_INCREMENTAL;  //niezbedne dla poprawnego dzialania ExchangeVssHelpera
            }
            else if (forceFullBackup == ForceFullBackupType.Auto)
            {

                // Sizes come from the live directories, not the shadow copy, and only files
                // directly inside each directory are counted.
                List<FileInfo> allFiles = new List<FileInfo>();

                foreach (string dirPath in GetExchangeDirectories(exchangeData))
                {
                    DirectoryInfo dir = new DirectoryInfo(dirPath);
                    allFiles.AddRange(dir.GetFiles());
                }


                long logsSize = 0;
                long dbSize = 0;

                foreach (FileInfo file in allFiles)
                {

                    if (file.Extension.Equals(".log", StringComparison.OrdinalIgnoreCase))
                    {
                        logsSize += file.Length;
                    }

                    if (file.Extension.Equals(".edb", StringComparison.OrdinalIgnoreCase))
                    {
                        dbSize += file.Length;
                    }
                }

                // Chooses full or copy when logs exceed a quarter of database size. With 100 GB of
                // .edb, 30 GB of logs gives full or copy and 20 GB gives incremental. With no
                // .edb, any log bytes force it.
                if (logsSize > dbSize * 0.25f)
                {
                    bool truncateLogs = ObjectSerializer.DeserializeObject<bool>(task.PluginTask.Get("ExchangeTruncateLogs"));
                    backupType = (truncateLogs ? VSS_BACKUP_TYPE.VSS_BT_FULL : VSS_BACKUP_TYPE.VSS_BT_COPY);
                }
                else
                {
                    backupType = VSS_BACKUP_TYPE.VSS_BT_INCREMENTAL;
                }
            }

            return backupType;
        }


        private void PrepareBackupStrategy()
        {
            // The resource type is set on the process state before the factory reads that state.
            // The cast throws if the factory returns any other strategy type.
            GarneVio.Business.Backuper.Service.BackupService.Instance.ProcessState.ResourceFileType = ResourceFileType.PluginVssExchange;
            GarneVio.Business.Backuper.Stategies.BackupStrategyFactory factory = new
                GarneVio.Business.Backuper.Stategies.BackupStrategyFactory(GarneVio.Business.Backuper.Service.BackupService.Instance.Subject, GarneVio.Business.Backuper.Service.BackupService.Instance.ProcessState);
            CustomFileInfo customInfo = new CustomFileInfo();
            Strategy = (GarneVio.Business.Backuper.Stategies.PatchingBackupStrategy)factory.GetBackupStrategy(customInfo);
        }

        /// <summary>
        /// Replaces the first three characters, the drive root such as "D:\", with the shadow
        /// target mapped for the volume. With target "X:\", "D:\Exchange\Logs" becomes
        /// "X:\Exchange\Logs". An unmapped volume gives a null target, which concatenates as empty
        /// and leaves "Exchange\Logs".
        /// </summary>
        private string CorrectDataPath(Hashtable mappedDrives, string volumeId, string pathOnDrive)
        {
            string driveTarget = mappedDrives[volumeId] as string;

            string pathWithoutDrive = pathOnDrive.Substring(3);
            string result = driveTarget + pathWithoutDrive;

            return result;

        }

        /// <summary>
        /// Uses the same directory deduplication as GetExchangeDirectories, but lists files through
        /// the shadow paths.
        /// </summary>
        private List<CustomFileInfo> GetExchangeFiles(Hashtable mappedDrives, ClientExchangeStore exchangeData)
        {
            List<CustomFileInfo> files = new List<CustomFileInfo>();

            List<string> pathList = new List<string>();

            pathList.Add(exchangeData.Data.Logs.Path.TrimEnd(new char[] { '\\', '/' }));
            CustomDirectoryInfo logsDir = new CustomDirectoryInfo(CorrectDataPath(mappedDrives, exchangeData.Data.Logs.Volume, exchangeData.Data.Logs.Path));
            files.AddRange(logsDir.GetFiles());

            if (exchangeData.Data.SystemsFiles != null)
            {
                if (!pathList.Contains(exchangeData.Data.SystemsFiles.Path.TrimEnd(new char[] { '\\', '/' })))
                {
                    pathList.Add(exchangeData.Data.SystemsFiles.Path.TrimEnd(new char[] { '\\', '/' }));
                    CustomDirectoryInfo systemDir = new CustomDirectoryInfo(CorrectDataPath(mappedDrives, exchangeData.Data.SystemsFiles.Volume, exchangeData.Data.SystemsFiles.Path));
                    files.AddRange(systemDir.GetFiles());
                }
            }

            foreach (ExchangeStoreMetadataItem mailbox in exchangeData.Data.Mailboxes)
            {

                if (mailbox.Selected)
                {
                    if (!pathList.Contains(mailbox.Path.TrimEnd(new char[] { '\\', '/' })))
                    {
                        pathList.Add(mailbox.Path.TrimEnd(new char[] { '\\', '/' }));
                        CustomDirectoryInfo mailboxDir = new CustomDirectoryInfo(CorrectDataPath(mappedDrives, mailbox.Volume, mailbox.Path));
                        files.AddRange(mailboxDir.GetFiles());
                    }
                }
            }


            // An unselected mailbox's database can sit in a directory listed for another store, so
            // its .edb is removed by exact, case-sensitive name. At most one match is removed per
            // unselected mailbox.
            foreach (ExchangeStoreMetadataItem mailbox in exchangeData.Data.Mailboxes)
            {
                if (!mailbox.Selected)
                {
                    if (files.Find(item => item.Name == mailbox.Name + ".edb") != null)
                    {
                        files.Remove(files.Find(item => item.Name == mailbox.Name + ".edb"));
                    }
                }
            }


            return files;
        }

        /// <summary>
        /// Sends the file with its own length and records it in the backup list.
        /// </summary>
        private bool BackupExchangeFile(CustomFileInfo file, BackupedVssExchangeFiles backupedFiles)
        {
            return BackupExchangeFile(file, file.Length, backupedFiles, true);
        }

        private bool BackupExchangeFile(CustomFileInfo file, long fileSize, BackupedVssExchangeFiles backupedFiles, bool addToList)
        {
            if (!IsOnline)
            {
                CurrentFileServerPath = BackupPathController.GetPluginVssExchangeServerPath(file);
            }
            // Reset so that an id left from the previous file is never recorded for this one.
            Strategy.BackupedFileId = 0;

            bool result = (IsOnline
                               ? Strategy.BackupFile(file, fileSize, true, ResourceFileType.PluginVssExchange)
                               : Strategy.BackupFileLocally(file, fileSize, null, ResourceFileType.PluginVssExchange));

            if (addToList)
            {
                // Online mode needs a positive id to record the file. Without one this throws, and
                // Backup's general catch turns it into a skip warning.
                if (Strategy.BackupedFileId <= 0 && IsOnline)
                {
                    throw new Exception(string.Format("FileId of backed up file is not known. File: {0}, FileId: {1}", file.FullName, Strategy.BackupedFileId));
                }
                // Size records the file's own length, even when a different fileSize was passed.
                backupedFiles.Files.Add(new BackupedVssExchangeFile() { FileName = file.Name, Backuped = result, FileId = Strategy.BackupedFileId, Size = file.Length });
            }

            TotalSize += fileSize;

            // Counts as success if the strategy reported success, or if an online send produced a
            // known id. In either case the process status must not be Failed.
            return ((result || ((Strategy.BackupedFileId > 0) && IsOnline)) && (BackupService.Instance.ProcessState.Status != BackuperStateStatus.Failed));
        }
        #endregion
    }
}
