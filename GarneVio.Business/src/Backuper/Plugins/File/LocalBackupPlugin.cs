/*
 * Backs up a directory tree to a local target, depth first: each folder's subfolders are processed
 * before its files. Each file that passes the attribute and pattern filters is handed to a backup
 * strategy picked per file. Targets are built as LocalBackupPath\account user\machine or remote
 * Exchange server\server path, with one LocalMetadataWriter per folder. Progress and results go
 * through the backup service's Subject notifications and ProcessState, which the strategy factory
 * shares. A failure on a single file or folder is counted as skipped instead of ending the run,
 * except a user cancel.
 */
using System;
using System.Collections.Generic;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.LocalTransfer;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Backuper.Stategies;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Client.Shared;
using GarneVio.Client.Shared.IO;
using GarneVio.Client.Shared.Text;
using GarneVio.Entities;
using GarneVio.DomainObjects.Filters;
using GarneVio.Entities.Filtering;
using GarneVio.Entities.Settings;
using GarneVio.Logging;
using GarneVio.Resources;
using Alphaleonis.Win32.Filesystem;
using FileAttributes = System.IO.FileAttributes;
using GarneVio.Diagnostics.Interfaces;
using System.Threading;

namespace GarneVio.Business.Backuper.Plugins.File
{
    public class LocalBackupPlugin
    {
        /// <summary>
        /// The machine name and archive writer are read from the service once here and kept in
        /// properties for every later call.
        /// </summary>
        public LocalBackupPlugin(DiagnosticsService diagnosticsService, IBackupService backupService, ServiceSettings settings)
        {
            DiagnosticsService = diagnosticsService;
            BackupService = backupService; 
            MachineName = backupService.MachineName;
            ArchiveWriter = backupService.ArchiveWriter;
            Settings = settings;

            // The factory gets the same Subject and ProcessState as the service, so strategies
            // report into the shared progress and notification channels.
            BackupStrategyFactory = new BackupStrategyFactory(BackupService.Subject, BackupService.ProcessState);
        }

        protected DiagnosticsService DiagnosticsService { get; set; }
        protected IBackupService BackupService { get; set; }

        private BackupStrategyFactory BackupStrategyFactory { get; set; }
        private string MachineName { get; set; }
        private ArchiveWriter ArchiveWriter { get; set; }
        private ServiceSettings Settings { get; set; }

        #region Backup functions 
        /// <summary>
        /// Backups the folder.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <param name="task">The task.</param>
        /// <param name="information">The information.</param>
        /// <param name="filterType">Type of the filter.</param>
        /// <param name="filterPatterns">The filter patterns.</param>
        /// <param name="showHiddenFiles">if set to <c>true</c> [show hidden files].</param>
        /// <returns></returns>
        public bool BackupFolderLocally(CustomDirectoryInfo folder,
            AbstractSchedulePluginTask task,
            BackupMemento information,
            DataFilterType filterType,
            IList<FilterItem> filterPatterns,
            bool showHiddenFiles)
        {
            DiagnosticsService.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { folder, information,
                filterType, filterPatterns, showHiddenFiles }, "Thread name: " + Thread.CurrentThread.Name);

            // Becomes true once any file in this folder or any subfolder is backed up. It decides
            // both the notification sent at the end and the value returned to a parent call.
            var isFolderWasBackedup = false;

            // Junctions are logged as unsupported and skipped with no folder notification, and
            // their contents are never enumerated.
            if (folder.IsJunction)
            {
                LoggerService.LogInformation(MessageFormat.DoFormat(ResourceStrings.GetString("RESOURCE_NOT_SUPPORTED"),
                    folder.OriginalPath, "Reparse Point"));
                return false;
            }

            information.CurrentFileBeingProcessed.Name = folder.OriginalPath;

            BackupService.Subject.Notify("backuping-folder", folder.OriginalPath);

            // A resource that fails verification ends the call with false.
            // SkipNonExistentResources is passed by reference, so the helper can change it for the
            // rest of the run.
            if (!BackupHelper.VerifyResource(BackupService.Subject,
                    BackupService.ProcessState,
                    folder,
                    ref information.SkipNonExistentResources,
                    "FOLDER_RESOURCE"))
            {
                return false;
            }

            // Any subfolder or file, even one filtered out later, marks the folder as not empty.
            // Only a folder with neither gets an empty mirror directory at the end.
            var isFolderEmpty = true;

            try
            {
                // first handle sub directories
                foreach (CustomDirectoryInfo subFolder in folder.GetDirectories())
                {
                    isFolderEmpty = false;

                    try
                    {
                        // A true result from a subfolder propagates upward, so an ancestor counts
                        // as backed up when any descendant file was.
                        if (BackupFolderLocally(subFolder, task, information, filterType, filterPatterns, showHiddenFiles))
                        {
                            isFolderWasBackedup = true;
                        }
                    }
                    catch (NullReferenceException)
                    {
                        // A NullReferenceException skips only this one subfolder; the loop moves
                        // on to the next.
                        DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Error, new object[] { folder, subFolder },
                            string.Format("LocalBackupPlugin.BackupFolderLocally threw exception 'NullReferenceException'.{0}Parameters:{0}folder.FullName={1}{0}folder.Exists={2}",
                            Environment.NewLine, folder.FullName, folder.Exists));
                        //we just skip this folder and goto next one. Exception is already logged. i.e knownissue
                    }
                }
            }
            catch (System.IO.DirectoryNotFoundException ex )
            {
                // A DirectoryNotFoundException raised during enumeration ends the subfolder loop,
                // but the method still goes on to this folder's files.
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Error, new object[] { string.Empty },
                    string.Format("CustomDirectoryInfo.GetDirectories threw exception 'DirectoryNotFoundException'.{0}Parameters:{0}NormalizedPath={1}", 
                    Environment.NewLine, ex.Data["NormalizedPath"]));
                //we just skip this folder and goto next one. Exception is already logged. i.e knownissue
            }

            // now handle files in folder
            CustomFileInfo[] files;

            try
            {
                // If the files cannot be listed, the folder counts as skipped and the method
                // returns false before any folder notification is sent.
                files = folder.GetFiles();
            }
            catch (Exception ex)
            {
                LogSkippedFileOrFolder(folder, information, ex);
                return false;
            }

            if (files.Length > 0)
            {
                string userName = MachineName;

                // For MAPI items with remote MAPI enabled, the remote Exchange server name
                // replaces the machine name as the third path segment.
                if (information.ForMAPI && Settings.RemoteMAPI)
                {
                    userName = SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.RemoteExchangeServer;
                }

                var destinationDir = Alphaleonis.Win32.Filesystem.Path.Combine(task.LocalBackupPath, Settings.Account.UserName) + "\\" + userName;

                var serverPath = folder.ServerPath;

                if (information.ForMAPI)
                {
                    // MAPI items live under the temp directory, so that prefix is removed and the
                    // rest of the original path is used instead of ServerPath.
                    serverPath = folder.OriginalPath.Replace(Settings.TempDirectoryPath + "\\", String.Empty);
                }

                if (!serverPath.EndsWith("/") && !serverPath.EndsWith("\\"))
                {
                    serverPath += "\\";
                }

                // try to generate a destination folder name for the target
                string destinationFolder =
                    destinationDir
                    // go on with the complete file path
                    + "\\" + serverPath;

                // before we write, check if our target folder is not too long
                destinationFolder = LocalBackupService.CreateFolderEx(destinationFolder, information);

                // make sure that destinationFolder is always something like "path\\"
                if (!destinationFolder.EndsWith("\\"))
                {
                    destinationFolder += "\\";
                }

                // **** The folder might not exist **** //
                if (!(BackupService.IsDirectCompressionBackup))
                {
                    // With direct compression no target directory is created on disk here.
                    FileSystemHelper.CreateDirectory(destinationFolder);
                }

                // One metadata writer serves all files of this folder. It is disposed once the
                // loop ends, before the empty-folder and notification steps.
                using (var metadata = new LocalMetadataWriter(ArchiveWriter, destinationFolder, task.RetentionValue))
                {
                    // System, reparse point and offline files are always excluded; hidden files
                    // are also excluded unless showHiddenFiles is true.
                    FileAttributes filterOut = FileAttributes.System | FileAttributes.ReparsePoint | FileAttributes.Offline;
                    if (!showHiddenFiles)
                    {
                        filterOut |= FileAttributes.Hidden;
                    }

                    foreach (CustomFileInfo file in files)
                    {
                        isFolderEmpty = false;
                        // A file is backed up only if it has none of the excluded attributes and
                        // its full name passes the filter patterns for filterType.
                        if ((file.Attributes & filterOut) == 0 &&
                            FilterProcessor.MatchFilter(filterType, filterPatterns, file.FullName))
                        {
                            try
                            {
                                if (BackupFileLocally(file, information, metadata,ResourceFileType.LocalFile))
                                {
                                    isFolderWasBackedup = true;
                                }
                            }
                            catch (UserCancelException ex)
                            {
                                DiagnosticsService.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { folder, information,
                                    filterType, filterPatterns, showHiddenFiles }, "Thread name: " + Thread.CurrentThread.Name,
                                    ex.ToString(), ex.StackTrace);

                                // A user cancel is rethrown, so it unwinds every recursive call
                                // and stops the whole backup. Any other exception only skips this
                                // file.
                                throw;
                            }
                            catch (Exception ex)
                            {
                                LogSkippedFileOrFolder(folder, information, ex);
                            }
                        }
                    }
                }
            }

            // An empty folder still gets its directory created, so empty folders appear in the
            // backup. This path always uses MachineName and ServerPath, not the MAPI forms above.
            if (isFolderEmpty && !BackupService.IsDirectCompressionBackup)
            {
                string root = task.LocalBackupPath;
                string path = Alphaleonis.Win32.Filesystem.Path.Combine(root, Settings.Account.UserName);
                path += "\\" + MachineName + "\\" + folder.ServerPath;

                string directory = LocalBackupService.CreateFolderEx(path, information);

                // create the directory if it doesn't exist
                FileSystemHelper.CreateDirectory(directory);
            }

            // Folders in which nothing was backed up, including fully filtered ones, are reported
            // as skipped.
            if (isFolderWasBackedup)
            {
                BackupService.Subject.Notify("backuped-folder", folder.FullName);
                BackupService.Subject.Notify("report-backuped-folder", folder.FullName);
            }
            else
            {
                BackupService.Subject.Notify("backup-folder-skipped", folder.FullName);
            }

            return isFolderWasBackedup;
        }

        /// <summary>
        /// Backups the file.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="information">The information.</param>
        /// <param name="metadata">The metadata.</param>
        /// <param name="resourceFileType">Type of the resource file.</param>
        /// <returns></returns>
        public bool BackupFileLocally(CustomFileInfo file, BackupMemento information, LocalMetadataWriter metadata, ResourceFileType resourceFileType)
        {
            DiagnosticsService.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { file, information, information, metadata }, "Thread name: " + Thread.CurrentThread.Name);

            bool result;

            // The strategy is chosen per file, so files in one folder may be written in different
            // ways.
            var backupStrategy = BackupStrategyFactory.GetBackupStrategy(file);

            // The current-file byte counters are primed with the file size for progress reporting.
            // The finally block resets them to zero whether the strategy succeeds or throws.
            BackupService.ProcessState.ProcessInformation.CurrentFileBeingProcessed.TotalBytes = file.Length;
            BackupService.ProcessState.ProcessInformation.CurrentFileBeingProcessed.ProcessedBytes = 0;

            try
            {
                result = backupStrategy.BackupFileLocally(file, -1, metadata, resourceFileType, information.ForMAPI);
                
            }
            catch (Exception ex)
            {
                DiagnosticsService.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { file, information, information, metadata },
                    "Thread name: " + Thread.CurrentThread.Name, ex.ToString(), ex.StackTrace);
                // The exception is rethrown after logging, so the caller decides whether it
                // cancels the run or skips the file.
                throw;
            }
            finally
            {
                BackupService.ProcessState.ProcessInformation.CurrentFileBeingProcessed.TotalBytes = 0;
                BackupService.ProcessState.ProcessInformation.CurrentFileBeingProcessed.ProcessedBytes = 0;
            }

            return result;
        }

        /// <summary>
        /// Logs the skipped file or folder.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <param name="information">The information.</param>
        /// <param name="ex">The exception.</param>
        private void LogSkippedFileOrFolder(CustomDirectoryInfo folder, BackupMemento information, Exception ex)
        {
            DiagnosticsService.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { folder, information },
                "Thread name: " + Thread.CurrentThread.Name, ex.ToString(), ex.StackTrace);

            // Counts the current item as skipped: retries are reset, the skipped file count goes
            // up by one, and its TotalBytes are added to the skipped byte total.
            information.CurrentFileBeingProcessed.Retries = 0;

            information.SkippedFileProcessedFiles++;
            information.SkippedFileProcessedBytes += information.CurrentFileBeingProcessed.TotalBytes;

            if (!information.SkipProgressNotifications)
            {
                BackupService.OnProgressUpdate(new GarneVio.Business.Backuper.Service.BackupService.ProgressUpdateNotificationArgs(information, true, GarneVio.Business.Backuper.Service.BackupService.ProcessType.Backup));
            }

            LoggerService.LogWarning(MessageFormat.DoFormat(ResourceStrings.GetString("FILE_BACKUP_FAILED_DESC"), information.CurrentFileBeingProcessed.Name), ex);

            // A status of SuccessfullyCompleted is downgraded to Completed, so a single skipped
            // item keeps the run from reporting full success.
            if (BackupService.ProcessState.Status == BackuperStateStatus.SuccessfullyCompleted)
            {
                BackupService.ProcessState.Status = BackuperStateStatus.Completed;
            }

            // Emits "backup-warning" with the current file's full name, after the warning has been
            // logged.
            BackupService.Subject.Notify("backup-warning", information.CurrentFileBeingProcessed.Fullname);
        }
        #endregion
    }
}
