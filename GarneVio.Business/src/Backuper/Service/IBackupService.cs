using System;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Business.Common;
using GarneVio.Business.ResourceModel;
using GarneVio.Business.Backuper.LocalTransfer;
using GarneVio.Business.Backuper.Common;
using GarneVio.Business.Backuper.CheckSum;
using GarneVio.Business.Backuper.ReparsePoints;
using GarneVio.Business.RestoreTask;
using GarneVio.Business.Backuper.Retention;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Interfaces;
using GarneVio.DomainObjects.Plugins;

namespace GarneVio.Business.Backuper.Service
{
    public interface IBackupService
    {
        #region properties

        /// <summary>
        /// Gets the subject for notification mechanism.
        /// </summary>
        /// <value>The subject.</value>
        INotifier Subject { get; }

        /// <summary>
        /// Gets the state of the backup.
        /// </summary>
        /// <value>The state of the backup.</value>
        BackuperState BackupState { get; }

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>The state.</value>
        BackuperState State { get; }

        /// <summary>
        /// Gets the state of the process
        /// </summary>
        /// <value>The state of the process.</value>
        BackupProcessState ProcessState { get; }

        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <value>The status.</value>
        BackuperStateStatus Status { get; }

        /// <summary>
        /// Gets the loop detector.
        /// </summary>
        /// <value>The loop detector.</value>
        LoopDetector LoopDetector { get; }

        /// <summary>
        /// Archive writer which accumulate backuped items
        /// </summary>
        /// <value>The archive writer.</value>
        ArchiveWriter ArchiveWriter { get; set; }

        /// <summary>
        /// Resource which were skipped from backup process. It contais all skipped files and exceptions which were occured
        /// </summary>
        /// <value>The skip resources.</value>
        ISkipResouresCollector SkipResouresCollector { get; }

        /// <summary>
        /// Retention helper
        /// </summary>
        /// <value>The retention Helper.</value>
        RetentionManager Retention { get; set; }

        /// <summary>
        /// Electronic machine (computer) name
        /// </summary>
        string ComputerName { get; set; }

        /// <summary>
        /// Machine name
        /// </summary>
        string MachineName { get; set; }

        /// <summary>
        /// Backup to archive
        /// </summary>
        /// <value>The backup to archive.</value>
        bool BackupToArchive { get; set; }

        bool IsCanceled { get; }

        bool IsDirectCompressionBackup { get; }

        bool IsFilesOnlyBackup { get; set; }

        bool IsLocked { get; }

        bool IsProcessing { get; }

        bool IsSucceeded { get; }

        bool Processing { get; set; }

        bool IsShutdownNecessary { get; }
        
        bool IsShutDownChecked { get; }

        bool DoCalculateChecksum { get; set; }

        bool IsAlterRetentionRequired { get; set; }

        int NewRetentionValue { get; set; }

        event Func<string, ResourceFileType, OverwriteState> SelectOverwriteStateByUserHandler;
        event Func<bool> AskShutdownNecessaryHandler;

	    /// <summary>
	    /// generates the loop detector for the local backup
	    /// </summary>
        void InitializeLoopDetector();

        void StartAlterRetention(ResourceModel.Resources resources, string computerName, int retentionValue);

        /// <summary>
        /// Starts the backup.
        /// </summary>
        /// <param name="computerName">Name of the computer.</param>
        /// <param name="task">The task.</param>
        void StartBackup(AbstractSchedulePluginTask task, string computerName);

        /// <summary>
        /// Starts the backup by name.
        /// </summary>
        /// <param name="taskName">Name of the task.</param>
        void StartBackupByName(string taskName);

        /// <summary>
        /// Starts the delete.
        /// </summary>
        /// <param name="resources">The res.</param>
        /// <param name="computerName">Name of the computer.</param>
        /// <param name="criteria">The criteria.</param>
        void StartDelete(ResourceModel.Resources resources, string computerName, DeleteCriteria criteria);

        /// <summary>
        /// Starts restore.
        /// </summary>
        /// <param name="task"></param>
        /// <param name="computerName">Name of the computer.</param>
        void StartRestore(RestoreTask.RestoreTask task, string computerName);

        /// <summary>
        /// Starts deleting of plugin resource
        /// </summary>
        /// <param name="pluginResourcesScope"></param>
        /// <param name="computerName"></param>
        /// <param name="criteria"></param>
        /// <param name="version"></param>
        void StartDeletePluginResources(PluginResourcesScopeDo pluginResourcesScope, string computerName, DeleteCriteria criteria, int version);

        /// <summary>
        /// Backups the resources.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="incremental">if set to <c>true</c> [incremental].</param>
        /// <param name="runInThread">if set to <c>true</c> [run in thread].</param>
        void BackupResources(AbstractSchedulePluginTask task, bool incremental, bool runInThread);

        /// <summary>
        /// Backups the resources.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="incremental">if set to <c>true</c> [incremental].</param>
        /// <param name="backupType">The backup type.</param>
        void BackupResources(AbstractSchedulePluginTask task, bool incremental, BackupType backupType);

        /// <summary>
        /// Restores local file.
        /// </summary>
        /// <param name="version">The serverVersion.</param>
        /// <param name="sourcePath">The source path.</param>
        /// <param name="originalPath">The version path.</param>
        /// <param name="destinationFolder">The destination folder.</param>
        /// <param name="task">The task.</param>
        /// <param name="information">The information.</param>
        /// <param name="neverOverwrite">if set to <c>true</c> [never overwrite].</param>
        void RestoreLocalFile(LocalFileVersion version, string sourcePath, string originalPath, string destinationFolder, RestoreTask.RestoreTask task, string zipFileName, RestoreMemento information, bool neverOverwrite);

        /// <summary>
        /// restored MAPI Stores for display
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="xmlFileName"></param>
        /// <param name="zipFile"></param>
        /// <param name="sourceRoot"></param>
        void RestoreMAPILocalFolderForDisplay(CustomDirectoryInfo folder, string xmlFileName, string zipFile, string sourceRoot);


        /// <summary>
        /// Restores the task.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="runInThread">if set to <c>true</c> [run in thread].</param>
        void RestoreTask(RestoreTask.RestoreTask task, bool runInThread);

        /// <summary>
        /// Cancels the process.
        /// </summary>
        void CancelProcess(BackuperCancelReason reason, bool force);

        void CancelProcess(BackuperCancelReason reason);

        void ClearLoopDetector();

        void DeleteResources(long processId, ResourceModel.Resources resources, string computerName, DeleteCriteria criteria);

        OverwriteState GetSelectedOverwriteStateByUser(string filename, ResourceFileType resourceFileType);

        /// <summary>
        /// Downloads the file version content.
        /// </summary>
        /// <param name="version">The serverVersion.</param>
        /// <returns></returns>
        string DownloadFileVersionContent(FileVersion version);

        /// <summary>
        /// Restores the local file serverVersion content.
        /// </summary>
        /// <param name="version">The serverVersion.</param>
        /// <param name="sourcePath">The source path.</param>
        /// <param name="sourceRoot">The source root.</param>
        /// <param name="destinationPath">The destination path.</param>
        void RestoreLocalFileVersionContent(LocalFileVersion version, string sourcePath, string sourceRoot, string destinationPath);

        void OnBackupFinished(string taskId, long processId, BackuperStateStatus status);

        void OnRestoreFinished(long processId, BackuperStateStatus status);

        void OnProgressUpdate(BackupService.ProgressUpdateNotificationArgs args);

        #endregion

    }
}
