/*
 * Backs up single files either online or to a local folder. PrepareForBackup only counts a file
 * that passes the filters into the totals, while Backup checks the file again and sends it down
 * the online or the local path. On the online path, files over 307200 bytes (300 KiB) go one by
 * one through a backup strategy in BackupFile, and smaller ones are handed to BatchProcessor. On
 * the local path, a destination folder is built from the account, machine and source path, and the
 * copy is delegated to LocalBackupPlugin. BackupService.ProcessState is shared with the strategy
 * factory and written by BackupFile, and the helper methods raise notifications, update counters
 * and remap VSS volume paths.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Alphaleonis.Win32.Filesystem;
using FileAttributes = System.IO.FileAttributes;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.Common;
using GarneVio.Business.Backuper.LocalTransfer;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Backuper.Stategies;
using GarneVio.Business.Exceptions;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Client.Shared.IO;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.DomainObjects.Filters;
using GarneVio.Entities.Filtering;
using GarneVio.Entities.Logging;
using GarneVio.Entities.Logging.Groups;
using GarneVio.Entities.Settings;
using GarneVio.KnownObjects;
using GarneVio.KnownObjects.Framework;
using GarneVio.Plugins.Common;

namespace GarneVio.Business.Backuper.Plugins.File
{
    /// <summary>
    /// This will be the main backup plugin class for the File Backup. It will
    /// handle the backup of single files either online or to a local path.
    /// </summary>
    public class FileBackupPlugin : IBackupPlugin, IBackuper
    {
        #region Constructor

        /// <summary>
        /// BackupService must be non-null here, because its Subject and ProcessState are passed to
        /// the strategy factory at once. The factory therefore sees the same process state that
        /// BackupFile later changes.
        /// </summary>
        public FileBackupPlugin(
            DiagnosticsService diagnosticsService,
            IBackupService backupService,
            BatchProcessor batchProcessor,
            LocalBackupPlugin localBackupPlugin)
        {
            DiagnosticsService = diagnosticsService;
            BackupService = backupService;
            BatchProcessor = batchProcessor;
            LocalBackupPlugin = localBackupPlugin;
            BackupStrategyFactory = new BackupStrategyFactory(BackupService.Subject, BackupService.ProcessState);
            AlterManager = new AlterManager(backupService);
        }

        #endregion

        #region Properties

        protected DiagnosticsService DiagnosticsService { get; set; }

        internal IBackupService BackupService { get; set; }

        private BatchProcessor BatchProcessor { get; set; }

        private LocalBackupPlugin LocalBackupPlugin { get; set; }

        private BackupStrategyFactory BackupStrategyFactory { get; set; }

        internal AlterManager AlterManager { get; set; }

        #endregion

        #region IBackuper members

        /// <summary>
        /// Prepares the items for backup without doing any real backup work
        /// </summary>
        /// <param name="resource">The object containing data for the item to be backed up, should be CustomFileInfo for our backup plugin</param>
        /// <param name="information">BackupMemento object containing all the information about the backup</param>
        /// <param name="task">A reference to the task which is being performed for this backup job</param>
        /// <param name="incremental">Should this be an incremental or full backup</param>
        public void PrepareForBackup(object resource,
            BackupMemento information,
            AbstractSchedulePluginTask task,
            bool incremental,
            BackuperStateStatus originalStatus, BackupType backupType)
        {
            // Anything that is not a CustomFileInfo, or that fails the existence, attribute or
            // filter check, is not counted at all.
            CustomFileInfo fileInfo = resource as CustomFileInfo;
            if (fileInfo != null && IsFileFitToBackup(fileInfo, task))
            {
                LogMessage(String.Format("Prepare Backup File: {0}", fileInfo.FullName),
                           new object[] { task, incremental, originalStatus });

                if (backupType.IsOnline)
                {
                    // Online backups show the file's FullName, while local backups show its
                    // OriginalPath. If the type is neither, the previous name is left as it was.
                    information.CurrentFileBeingProcessed.Name = fileInfo.FullName;
                }
                else if (backupType.IsLocal)
                {
                    information.CurrentFileBeingProcessed.Name = fileInfo.OriginalPath;
                }

                BackupService.Subject.Notify("counting-file", information.CurrentFileBeingProcessed.Name);

                //count all for totals
                information.TotalFiles++;
                information.TotalBytes += fileInfo.Length;

                BackupService.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, true,
                                                                                    Service.BackupService.ProcessType.Counting));
            }
        }

        /// <summary>
        /// Performs all the work necessary to do a single backup of a given file/directory
        /// </summary>
        /// <param name="resource">The object containing data for the item to be backed up, should be CustomFileInfo for our backup plugin</param>
        /// <param name="information">BackupMemento object containing all the information about the backup</param>
        /// <param name="task">A reference to the task which is being performed for this backup job</param>
        /// <param name="incremental">Should this be an incremental or full backup</param>
        /// <returns>True if the backup process completed successfully, False if it did not.</returns>
        public bool Backup(object resource, BackupMemento information, AbstractSchedulePluginTask task, bool incremental, BackuperStateStatus originalStatus, BackupType backupType)
        {
            // Returns false when the resource is not a CustomFileInfo, is missing, fails the
            // filters, or the backup type is neither online nor local.
            bool ret = false;
            CustomFileInfo fileInfo = resource as CustomFileInfo;
            if (fileInfo != null)
            {
                if (!fileInfo.Exists)
                {
                    // A missing file only raises the warning and not-exist notifications; no
                    // exception is thrown.
                    FileNotExistNotification(fileInfo.OriginalPath, resource.GetType());
                }
                else if (IsFileFitToBackup(fileInfo, task))
                {
                    if (backupType.IsOnline)
                    {
                        ret = BackupFileOnline(fileInfo, information, task, incremental, originalStatus);
                    }
                    else if (backupType.IsLocal)
                    {
                        ret = BackupFileLocally(fileInfo, task.LocalBackupPath, information, task);
                    }
                }
            }

            return ret;
        }
        #endregion

        #region Backup Plugin methods

        /// <summary>
        /// Treats the file as a plain local file.
        /// </summary>
        public bool BackupFile(CustomFileInfo file, BackupMemento information, bool isFirstTry)
        {
            return BackupFile(file, information, ResourceFileType.LocalFile, isFirstTry);
        }

        public bool BackupFile(CustomFileInfo file, BackupMemento information, ResourceFileType resourceFileType, bool isFirstTry)
        {
            DiagnosticsService.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { file, information, information, resourceFileType, isFirstTry },
                                            "Thread name: "+Thread.CurrentThread.Name);

            bool ret;

            // The strategy is chosen per file by the factory, and it shares the service's process
            // state.
            var cs = BackupStrategyFactory.GetBackupStrategy(file);

            // Sets the resource type and the current file's byte counters before the strategy
            // runs, so progress reports start at 0 of file.Length.
            BackupService.ProcessState.ResourceFileType = resourceFileType;
            BackupService.ProcessState.ProcessInformation.CurrentFileBeingProcessed.TotalBytes = file.Length;
            BackupService.ProcessState.ProcessInformation.CurrentFileBeingProcessed.ProcessedBytes = 0;

            try
            {
                // The strategy's result becomes this method's result. The -1 argument is passed
                // through unchanged.
                ret = cs.BackupFile(file, -1, isFirstTry, resourceFileType);
            }
            catch (Exception e)
            {
                // The exception is traced with thread name and stack, then rethrown unchanged to
                // the caller.
                DiagnosticsService.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { file, information, information, resourceFileType, isFirstTry },
                                            "Thread name: " + Thread.CurrentThread.Name, e.ToString(), e.StackTrace);
                throw;
            }
            finally
            {
                // Runs on success and failure alike, so a stale byte count never carries over to
                // the next file.
                BackupService.ProcessState.ProcessInformation.CurrentFileBeingProcessed.ProcessedBytes = 0;
            }

            return ret;
        }

        /// <summary>
        /// Does the work of backing up files which are real files residing on a "normal" disk
        /// </summary>
        /// <param name="file">The CustomFileInfo object for the file to be backed up</param>
        /// <param name="information">The Backup information object</param>
        /// <returns>True if the file was backed up, false if it was not</returns>
        internal bool BackupFileOnline(CustomFileInfo file, BackupMemento information, AbstractSchedulePluginTask task, bool incremental, BackuperStateStatus originalStatus)
        {
            // The batch branch always returns true, because its result comes from BatchProcessor
            // and is not checked here.
            var ret = true;
            var logMessageParameters = new object[] { task, incremental, originalStatus };

            // Alter runs on every file before the size check, whichever branch follows.
            AlterManager.Alter(file);

            // The threshold is 300 KiB. A file of exactly 307200 bytes still goes to the batch,
            // and 307201 bytes goes through BackupFile.
            if (file.Length > 307200)
            {
                LogMessage("Backup File", logMessageParameters);
                ret = BackupFile(file, information, true);
                LogMessage("Done Backup File", logMessageParameters);
            }
            else
            {
                LogMessage("Backup Batch File", logMessageParameters);
                BatchProcessor.ProcessFileForBatch(file, information);
                LogMessage("Done Backup Batch File", logMessageParameters);
            }
            
            return ret;
        }

        /// <summary>
        /// Handles the serialization, move to local backup path etc.
        /// </summary>
        internal bool BackupFileLocally(CustomFileInfo file, string destinationPath,
            BackupMemento information, AbstractSchedulePluginTask task)
        {
            bool ret;
            // Destination root is destinationPath\UserName\MachineName, using the account name
            // from the service settings.
            string pathWithHostname = Path.Combine(destinationPath, Singleton<ServiceSettingsEngine>.Instance.Settings.Account.UserName)
                                      + "\\" + BackupService.MachineName;

            // Uses the plugin's local folder when PluginData is set, otherwise the directory's
            // server path. The colon is replaced so that, for example, C:\Data becomes
            // C_Root\Data.
            string subPath = (file.PluginData == null ? file.Directory.ServerPath : Path.GetDirectoryName(file.PluginData.LocalPath))
                .Replace(":", "_Root");
            if (file.PluginData != null && !String.IsNullOrEmpty(file.PluginData.PluginPrefix))
            {
                // A plugin prefix goes in front of the path, for example Prefix\C_Root\Data.
                subPath = file.PluginData.PluginPrefix + Path.DirectorySeparatorChar + subPath;
            }

            // NormalizePath is applied to both parts before they are joined.
            string completeBackupPath = FileSystemHelper.NormalizePath(pathWithHostname) + FileSystemHelper.NormalizePath(subPath);

            string localBackupSubPath = LocalBackupService.CreateFolderEx(
                completeBackupPath, information);

            //normalize backup path to have a directory separator at the end
            localBackupSubPath = FileSystemHelper.NormalizePath(localBackupSubPath);

            // The folder is created only when direct compression is not in use.
            if (!BackupService.IsDirectCompressionBackup)
            {
                FileSystemHelper.CreateDirectory(localBackupSubPath);
            }

            // The metadata writer is disposed as soon as the single file has been handed over,
            // even if the copy throws.
            using (LocalMetadataWriter localMetadataWriter = new LocalMetadataWriter(BackupService.ArchiveWriter, localBackupSubPath, task.RetentionValue))
            {
                ret = LocalBackupPlugin.BackupFileLocally(file, information, localMetadataWriter, ResourceFileType.LocalFile);
            }

            return ret;
        }

        #endregion

        #region Internal functions

        /// <summary>
        /// Sends two notifications: a skip warning in the NotExists group, then the bare path.
        /// </summary>
        internal void FileNotExistNotification(string path, Type resourceType)
        {
            BackupService.Subject.Notify("backup-warning", new SkipInfo(path, resourceType, SkipGroup.NotExists));
            BackupService.Subject.Notify("backup-file-notexist", path);
        }

        /// <summary>
        /// Does nothing when the memento asks to skip progress notifications.
        /// </summary>
        internal void BackupProgressNotification(BackupMemento information)
        {
            if (!information.SkipProgressNotifications)
            {
                BackupService.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, true,
                                                                                    Service.BackupService.ProcessType.Backup));
            }
        }

        internal void BackupUnchangedFilenotification(BackupMemento information, string path)
        {
            if (!information.SkipProgressNotifications)
            {
                BackupService.Subject.Notify("backuped-unchangedfile", path);
            }
        }

        /// <summary>
        /// The file is always counted as skipped, but its bytes are added only if it still exists.
        /// A progress update is then sent unless notifications are turned off.
        /// </summary>
        internal void SkipFileNotification(BackupMemento information, CustomFileInfo file)
        {
            information.SkippedFileProcessedFiles++;
            if (file.Exists)
            {
                information.SkippedFileProcessedBytes += file.Length;
            }

            BackupProgressNotification(information);
        }

        /// <summary>
        /// The notification gets the regular form of the path, while FileInfo and retention use the
        /// path exactly as passed in. The method returns 0 for a missing file, but that file is
        /// still added to retention.
        /// </summary>
        internal long ProcessUnchangedFile(BackupMemento information,
            string path)
        {
            BackupUnchangedFilenotification(information, Path.GetRegularPath(path));

            FileInfo file = new FileInfo(path);

            long fileLength = 0;
            if (file.Exists)
            {
                fileLength = file.Length;
            }

            //update retention - mark file as backed up
            BackupService.Retention.AddItem(file);

            return fileLength;
        }

        #endregion
        
        #region Helper methods

        internal bool IsFileFitToBackup(CustomFileInfo file, AbstractSchedulePluginTask task)
        {
            bool ret = false;

            // The mask depends on whether hidden files should be shown. A file with any masked
            // attribute set is rejected.
            FileAttributes mask = BackupHelper.GetHiddenResources(task.ShowHiddenFiles);

            if (file.Exists)
            {
                // The filter type and filter list are read from the task's plugin settings on each
                // call. A missing file returns false before this point.
                DataFilterType filterType = ObjectSerializer.DeserializeObject<DataFilterType>(task.PluginTask.Get("FilterType"));
                var filter = ObjectSerializer.DeserializeObject<List<FilterItem>>(task.PluginTask.Get("Filter"));

                ret = ((file.Attributes & mask) == 0) && FilterProcessor.MatchFilter(filterType, filter, file.FullName);
            }

            return ret;
        }

        internal void LogMessage(String message, object[] parameters)
        {
            // Writes the message as "Thread name: <name>", then a new line, then the message.
            DiagnosticsService.ReportDiagnosticsInfo(DiagnosticLevel.Debug, parameters,
                                            String.Format("Thread name: {1}{0}{2}",
                                            Environment.NewLine, Thread.CurrentThread.Name, message));
        }

        /// <summary>
        /// Returns the path unchanged when remapping is off or its volume appears in neither the
        /// keys nor the values of the table.
        /// </summary>
        internal string ReMapVssPath(string path, Dictionary<string, string> vssMappingTable, bool remapPaths)
        {
            string mappedPath = path;

            if (remapPaths)
            {                
                string volumeName = Path.GetRegularPath(Path.GetPathRoot(path));

                // If the volume is a key, it is replaced by its mapped value. If it is only a
                // value, the first key whose value matches it, ignoring case, is put in its place,
                // so the table works in both directions.
                if (vssMappingTable.ContainsKey(volumeName))
                {
                    mappedPath = path.Replace(volumeName, vssMappingTable[volumeName]);
                }
                else if (vssMappingTable.ContainsValue(volumeName))
                {
                    string mappedVolume = null;

                    foreach (KeyValuePair<string, string> valuePair in vssMappingTable)
                    {
                        if (valuePair.Value.Equals(volumeName, StringComparison.OrdinalIgnoreCase))
                        {
                            mappedVolume = valuePair.Key;
                            break;
                        }
                    }

                    if (!String.IsNullOrEmpty(mappedVolume))
                    {
                        mappedPath = path.Replace(volumeName, mappedVolume);
                    }
                }
            }

            return mappedPath;
        }

        #endregion
    }
}
