/*
 * Backs up one folder resource for a scheduled plugin task. PrepareForBackup measures the folder
 * into the backup memento ahead of the run. Backup checks that the folder exists and can be read,
 * then hands it to the batch processor for an online backup or to the local plugin for a local
 * one. Both methods read the task's serialized FilterType and Filter settings. Skipped folders are
 * reported through the backup service's notification subject, and an access failure can downgrade
 * that service's shared process state.
 */
namespace GarneVio.Business.Backuper.Plugins.File
{
    using System.Collections.Generic;
    using System.Threading;
    using GarneVio.Business.Backuper.BackupEntities;
    using GarneVio.Business.Backuper.Common;
    using GarneVio.Business.Backuper.Service;
    using GarneVio.Business.Scheduler.Abstract;
    using GarneVio.Client.Shared.Text;
    using GarneVio.Diagnostics.Interfaces;
    using GarneVio.DomainObjects.Filters;
    using GarneVio.Entities.Filtering;
    using GarneVio.Entities.Logging;
    using GarneVio.Entities.Logging.Groups;
    using GarneVio.Logging;
    using GarneVio.Resources;

    public class FolderBackupPlugin : IBackupPlugin
    {
        /// <summary>
        /// Collaborators are stored as given; nothing here checks them for null.
        /// </summary>
        public FolderBackupPlugin(
            DiagnosticsService diagnosticsService,
            IBackupService backupService,
            BatchProcessor batchProcessor,
            FileBackupPlugin fileBackupPlugin,
            LocalBackupPlugin localBackupPlugin)
        {
            this.DiagnosticsService = diagnosticsService;
            this.BackupService = backupService;
            this.BatchProcessor = batchProcessor;
            this.FileBackupPlugin = fileBackupPlugin;
            this.LocalBackupPlugin = localBackupPlugin;
        }

        protected DiagnosticsService DiagnosticsService { get; set; }

        protected IBackupService BackupService { get; set; }

        protected BatchProcessor BatchProcessor { get; set; }

        protected FileBackupPlugin FileBackupPlugin { get; set; }

        protected LocalBackupPlugin LocalBackupPlugin { get; set; }

        public virtual void PrepareForBackup(object resource, BackupMemento information, AbstractSchedulePluginTask task, bool incremental, BackuperStateStatus originalStatus, BackupType backupType)
        {
            // A resource of another type, or a folder that no longer exists, is ignored silently
            // here; Backup is where a missing folder gets reported.
            var directory = resource as CustomDirectoryInfo;
            if (directory != null && directory.Exists)
            {
                this.LogMessage(string.Format("Prepare Backup Folder: {0}", directory.FullName), new object[] { task, incremental, originalStatus });
                var filterType = ObjectSerializer.DeserializeObject<DataFilterType>(task.PluginTask.Get("FilterType"));
                var filter = ObjectSerializer.DeserializeObject<List<FilterItem>>(task.PluginTask.Get("Filter"));
                // The size walk writes into the memento and reports through the service's subject
                // and process state. It uses the same filter type, filter list and hidden-file
                // flag that Backup reads later.
                Backuper.BackupHelper.GetDirectorySize(directory, true, false, information, this.BackupService.Subject, this.BackupService.ProcessState, filterType, filter, task.ShowHiddenFiles);
            }
        }

        public virtual bool Backup(object resource, BackupMemento information, AbstractSchedulePluginTask task, bool incremental, BackuperStateStatus originalStatus, BackupType backupType)
        {
            // Only the online path can set this to true; the missing-folder, unauthorized and
            // local paths all return false.
            var isStrategyReset = false;

            // Unlike PrepareForBackup this is a hard cast, so a resource that is not a
            // CustomDirectoryInfo raises InvalidCastException.
            var directory = (CustomDirectoryInfo)resource;
            if (!directory.Exists)
            {
                this.DirectoryNotExistNotification(directory.OriginalPath, resource.GetType());
                return isStrategyReset;
            }

            var filterType = ObjectSerializer.DeserializeObject<DataFilterType>(task.PluginTask.Get("FilterType"));
            // Both settings are read before the access check; the filter list is passed on only in
            // the local branch, while the online branch passes just the filter type.
            var filter = ObjectSerializer.DeserializeObject<List<FilterItem>>(task.PluginTask.Get("Filter"));

            if (!this.IsAccessAuthorized(directory))
            {
                this.UnauthorizedAccessNotification(directory.OriginalPath, resource.GetType());
                return isStrategyReset;
            }

            // If the backup type is neither online nor local, nothing is backed up and false is
            // returned.
            if (backupType.IsOnline)
            {
                var arg = new object[] { task, incremental, originalStatus };
                this.LogMessage("Backup Folder", arg);

                // The file plugin's alter manager is run on the folder before batching. The batch
                // processor also receives the file plugin and returns whether the strategy was
                // reset.
                this.FileBackupPlugin.AlterManager.Alter(directory);
                isStrategyReset = this.BatchProcessor.ProcessFolderForBatch(directory, information, filterType, task.ShowHiddenFiles, this.FileBackupPlugin);

                this.LogMessage("Done Backup Folder", arg);
            }
            else if (backupType.IsLocal)
            {
                this.LocalBackupPlugin.BackupFolderLocally(directory, task, information, filterType, filter, task.ShowHiddenFiles);
            }

            return isStrategyReset;
        }

        /// <summary>
        /// Probes access by listing the folder's files. Only UnauthorizedAccessException counts as
        /// denied; any other exception propagates to the caller.
        /// </summary>
        protected bool IsAccessAuthorized(CustomDirectoryInfo directory)
        {
            var isAccessAuthorized = true;
            try
            {
                directory.GetFiles();
            }
            catch (System.UnauthorizedAccessException)
            {
                isAccessAuthorized = false;
            }

            return isAccessAuthorized;
        }

        /// <summary>
        /// Sends two notifications: a generic backup-warning carrying a SkipInfo in the NotExists
        /// group, and a folder-specific event carrying just the path.
        /// </summary>
        protected void DirectoryNotExistNotification(string path, System.Type resourceType)
        {
            this.BackupService.Subject.Notify("backup-warning", new SkipInfo(path, resourceType, SkipGroup.NotExists));
            this.BackupService.Subject.Notify("backup-folder-notexist", path);
        }

        protected void UnauthorizedAccessNotification(string path, System.Type resourceType)
        {
            // A run that skipped an unreadable folder no longer stays SuccessfullyCompleted; any
            // other status is left unchanged.
            if (this.BackupService.ProcessState.Status == BackuperStateStatus.SuccessfullyCompleted)
            {
                this.BackupService.ProcessState.Status = BackuperStateStatus.Completed;
            }

            this.BackupService.Subject.Notify("backup-warning", new SkipInfo(path, resourceType, SkipGroup.AccessNotAuthorized));
            LoggerService.LogInformation(MessageFormat.DoFormat(ResourceStrings.GetString("FOLDER_ACESSDENIED"), path));
        }

        internal void LogMessage(string message, object[] parameters, DiagnosticLevel level = DiagnosticLevel.Debug)
        {
            // Placeholder 1 is the thread name and 0 is the newline. Thread "Worker" with message
            // "Backup Folder" gives "Thread name: Worker", a line break, then "Backup Folder". An
            // unnamed thread yields an empty name.
            var logMessage = string.Format("Thread name: {1}{0}{2}", System.Environment.NewLine, Thread.CurrentThread.Name, message);
            this.DiagnosticsService.ReportDiagnosticsInfo(level, parameters, logMessage);
        }
    }
}
