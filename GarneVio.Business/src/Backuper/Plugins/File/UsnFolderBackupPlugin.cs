/*
 * Backs up a directory tree incrementally by asking the USN journal processor which paths under
 * each folder changed or were deleted. Unchanged files that pass the task's filters are only
 * counted into the memento in progress chunks. Changed files are either queued with the batch
 * processor or uploaded one by one. The walk recurses into child folders that no filter pattern
 * excludes. When the journal state is out of date, before or during the walk, the base folder
 * backup runs instead, and local backups go to the local plugin with filter settings read from the
 * task.
 */
using System;
using System.Collections.Generic;
using Alphaleonis.Win32.Filesystem;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Client.Shared.Technologies.UsnJournal;
using GarneVio.DomainObjects.Filters;
using GarneVio.Entities.Filtering;
using GarneVio.KnownObjects.Framework;
using GarneVio.Diagnostics.Interfaces;

namespace GarneVio.Business.Backuper.Plugins.File
{
    public class UsnFolderBackupPlugin : FolderBackupPlugin
    {
        /// <summary>
        /// Set by ProcessDirectory when the journal reports stale state, and read by Backup to
        /// decide whether to rerun the base full backup.
        /// </summary>
        protected bool IsFullBackupRequired { get; set; }

        public UsnFolderBackupPlugin(DiagnosticsService diagnosticsService, IBackupService backupService, BatchProcessor batchProcessor, FileBackupPlugin fileBackupPlugin, LocalBackupPlugin localBackupPlugin)
            : base(diagnosticsService, backupService, batchProcessor, fileBackupPlugin, localBackupPlugin)
        {
        }

        /// <summary>
        /// A resource that is not a CustomDirectoryInfo falls through every branch and returns
        /// true. A missing or unauthorized folder is reported and returns false.
        /// </summary>
        public override bool Backup(object resource, BackupMemento information, AbstractSchedulePluginTask task, bool incremental, BackuperStateStatus originalStatus, BackupType backupType)
        {
            var result = true;

            var directoryInfo = resource as CustomDirectoryInfo;
            if (directoryInfo != null)
            {
                if (!directoryInfo.Exists)
                {
                    DirectoryNotExistNotification(directoryInfo.OriginalPath, resource.GetType());
                    result = false;
                }
                else if (!IsAccessAuthorized(directoryInfo))
                {
                    UnauthorizedAccessNotification(directoryInfo.OriginalPath, resource.GetType());
                    result = false;
                }
                else if (backupType.IsOnline)
                {
                    // A stale journal cannot list changes reliably, so the base class does a full
                    // backup instead.
                    if (Singleton<UsnJournalProcessor>.Instance.IsStateOutOfDate)
                    {
                        result = base.Backup(resource, information, task, incremental, originalStatus, backupType);
                    }
                    else
                    {
                        // Captured by the log lambda so every message from the recursive walk
                        // carries the task, incremental flag and original status.
                        object[] parameters = { task, incremental, originalStatus };

                        FileBackupPlugin.AlterManager.Alter(directoryInfo);
                        IsFullBackupRequired = false;

                        result = ProcessDirectory(directoryInfo.FullName, information, task, message => LogMessage(message, parameters));
                        // A false result caused only by failed single-file uploads leaves the flag
                        // unset, so no full backup is retried.
                        if (!result && IsFullBackupRequired)
                        {
                            result = base.Backup(resource, information, task, incremental, originalStatus, backupType);
                        }
                    }
                }
                else if (backupType.IsLocal)
                {
                    // Local backups skip the journal and pass the task's serialized filter type
                    // and items to the local plugin.
                    var filterType = ObjectSerializer.DeserializeObject<DataFilterType>(task.PluginTask.Get("FilterType"));
                    var filterItems = ObjectSerializer.DeserializeObject<List<FilterItem>>(task.PluginTask.Get("Filter"));
                    result = LocalBackupPlugin.BackupFolderLocally(directoryInfo, task, information, filterType, filterItems, task.ShowHiddenFiles);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns false if any single upload or any child folder fails, because the results are
        /// combined with &amp;=. Returns true without backing anything up when the journal query
        /// fails but the state is not stale.
        /// </summary>
        protected bool ProcessDirectory(string path, BackupMemento information, AbstractSchedulePluginTask task, Action<string> logHandler)
        {
            var result = true;
            logHandler("Process directory");
            var changedPaths = new List<string>();
            var deletedPaths = new List<string>();
            var vssEnabled = ObjectSerializer.DeserializeObject<bool>(task.PluginTask.Get("VssEnabled"));
            var vssMappings = ObjectSerializer.DeserializeObject<Dictionary<string, string>>(task.PluginTask.Get("VssMappings"));
            // The journal is queried with the VSS-remapped path and fills the two lists for this
            // folder only.
            if (Singleton<UsnJournalProcessor>.Instance.ProcessDirectory(FileBackupPlugin.ReMapVssPath(path, vssMappings, vssEnabled), ref changedPaths, ref deletedPaths))
            {
                logHandler("Backup directory");

                var directoryInfo = new DirectoryInfo(Path.GetLongPath(path));

                //process each unchanged file
                long totalUnchangedFiles = 0;
                long totalUnchangedFilesSize = 0;
                foreach (var fileInfo in directoryInfo.GetFiles())
                {
                    var fullName = FileBackupPlugin.ReMapVssPath(fileInfo.FullName, vssMappings, vssEnabled);
                    var customFileInfo = new CustomFileInfo(fileInfo.FullName);
                    // The name is remapped first so it compares in the same path form as the
                    // journal's lists. Deleted, changed and filtered-out files are not counted.
                    if (!deletedPaths.Contains(fullName) && !changedPaths.Contains(fullName) &&
                        FileBackupPlugin.IsFileFitToBackup(customFileInfo, task))
                    {
                        totalUnchangedFilesSize += FileBackupPlugin.ProcessUnchangedFile(information, fullName);
                        totalUnchangedFiles++;
                    }
                    // Flushes every 100 counted files. For example, 250 unchanged files give
                    // notifications of 100, 100, then 50 from the final call below.
                    if (totalUnchangedFiles == 100)
                    {
                        UnchangedFileProgressNotification(information, totalUnchangedFiles, totalUnchangedFilesSize);
                        totalUnchangedFiles = 0;
                        totalUnchangedFilesSize = 0;
                    }
                }
                // Runs even when nothing is left to count, so a progress notification is always
                // raised for each folder.
                UnchangedFileProgressNotification(information, totalUnchangedFiles, totalUnchangedFilesSize);

                //process each changed file
                if (changedPaths.Count > 0)
                {
                    foreach (var changedPath in changedPaths)
                    {
                        var fileInfo = new CustomFileInfo(FileBackupPlugin.ReMapVssPath(changedPath, vssMappings, vssEnabled));
                        if (fileInfo.Exists)
                        {
                            if (FileBackupPlugin.IsFileFitToBackup(fileInfo, task))
                            {
                                // 307200 bytes is 300 KB. Smaller files go to the batch, whose
                                // outcome does not affect result, while larger ones are uploaded
                                // individually and can make result false.
                                if (fileInfo.Length < 307200) //300k
                                {
                                    BatchProcessor.ProcessFileForBatch(fileInfo, information);
                                }
                                else
                                {
                                    result &= FileBackupPlugin.BackupFile(fileInfo, information, true);
                                }
                            }
                        }
                        else
                        {
                            // A path the journal marks as changed but that no longer exists is
                            // reported as skipped and logged, and it does not fail the backup.
                            FileBackupPlugin.SkipFileNotification(information, fileInfo);
                            logHandler(String.Format("File '{0}' pointed as changed in USN Journal is missed.", changedPath));
                        }
                    }
                }

                logHandler("Done backup directory");

                //process each child directory
                var filters = ObjectSerializer.DeserializeObject<List<FilterItem>>(task.PluginTask.Get("Filter"));
                foreach (var childDirectoryInfo in directoryInfo.GetDirectories())
                {
                    // A child folder that matches a filter pattern is excluded along with its
                    // whole subtree. Every other child triggers a new journal query.
                    if(!FilterProcessor.MatchFolderPattern(filters, childDirectoryInfo.FullName))
                        result &= ProcessDirectory(childDirectoryInfo.FullName, information, task, logHandler);
                }
                
            }
            else if (Singleton<UsnJournalProcessor>.Instance.IsStateOutOfDate)
            {
                // Marks the run for a full backup, which Backup performs after the walk unwinds
                // with false.
                IsFullBackupRequired = true;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Adds the chunk's count and bytes to the memento's running totals before notifying, so
        /// the totals keep growing across folders and chunks.
        /// </summary>
        private void UnchangedFileProgressNotification(BackupMemento information, long count, long size)
        {
            information.NoNeedFileProcessedFiles += count;
            information.NoNeedFileProcessedBytes += size;
            FileBackupPlugin.BackupProgressNotification(information);
        }
    }
}
