/*
 * Turns backup service notifications into progress state that clients can poll. One shared
 * instance owns a ProgressDataCollectorImpl. Subscribe attaches it as an observer of the service
 * subject, which sends string-coded modes with loosely typed data to Update. It also handles the
 * ProgressUpdate event, which carries byte and file counters. Each notification sets the folder
 * line, the file line or the size counters, and start or finish modes reset everything.
 * GetCurrentProgress and GetNextProgress pass polls straight to the collector, and Dispose undoes
 * both subscriptions.
 */
using System;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Entities;
using GarneVio.Entities.Progress;
using GarneVio.Interfaces;
using GarneVio.KnownObjects;
using GarneVio.KnownObjects.Framework;
using GarneVio.Logging;
using GarneVio.Resources;
using GarneVio.Resources.Constants;

namespace GarneVio.Service.Business.Progress
{
    public class ProgressHandler : Singleton<ProgressHandler>, IObserver, IDisposable
    {
        /// <summary>
        /// Written by both notification handlers and read by polling callers, with all locking kept
        /// inside the collector.
        /// </summary>
        private readonly ProgressDataCollectorImpl dataCollector;

        #region Constructors and singleton

        /// <summary>
        /// Protected, so the instance is created through the Singleton base. Construction does not
        /// subscribe, so no progress is received until Subscribe is called.
        /// </summary>
        protected ProgressHandler()
        {
            dataCollector = new ProgressDataCollectorImpl();
        }

        /// <summary>
        /// Must run before a backup or restore starts. Otherwise its notifications never reach the
        /// collector, and polls keep returning the empty state set at construction.
        /// </summary>
        public void Subscribe()
        {
            BackupService.Instance.Subject.Attach(this);
            BackupService.Instance.ProgressUpdate += BackupServiceOnProgressUpdate;
        }

        #endregion

        #region Public

        /// <summary>
        /// Returns a full copy and makes the next GetNextProgress return the whole state rather
        /// than a delta.
        /// </summary>
        public ProgressData GetCurrentProgress()
        {
            return dataCollector.CurrentProgress;
        }

        /// <summary>
        /// Returns null when nothing changed since the previous poll, and otherwise only the parts
        /// that differ from what that poll saw.
        /// </summary>
        public ProgressData GetNextProgress()
        {
            return dataCollector.GetNextProgressData();
        }

        #endregion Public

        #region Private

        private void BackupServiceOnProgressUpdate(object sender, BackupService.ProgressUpdateNotificationArgs notificationArgs)
        {
            // Null arguments are ignored, which also keeps the converter from being handed null.
            if (notificationArgs == null)
            {
                return;
            }
            switch (notificationArgs.Type)
            {
                // Backup, restore and shadow copy counters replace the whole size block with a
                // freshly converted object. Process types not listed in this switch leave the
                // progress untouched.
                case BackupService.ProcessType.Backup:
                case BackupService.ProcessType.Restore:
                    dataCollector.SizeProgress = ProgressDtoConverter.CreateProgressDataDto(notificationArgs);
                    break;
                // Space and CRC checks only switch the file line to a shared action text and leave
                // the counters as they were.
                case BackupService.ProcessType.SpaceCheck:
                    dataCollector.FileText = SharedAction.SpaceCheck;
                    break;
                case BackupService.ProcessType.CrcCheck:
                    dataCollector.FileText = SharedAction.CrcCheck;
                    break;
                case BackupService.ProcessType.ShadowCopy:
                    dataCollector.SizeProgress = ProgressDtoConverter.CreateProgressDataDto(notificationArgs);
                    break;
            }
        }

        public void Update(ISubject subject, string mode, object data)
        {
            // Each mode's data first passes through VssNameCorrector.CorrectLongPath, so the casts
            // below see the corrected value. A cast throws InvalidCastException if a mode arrives
            // with data of another type.
            data = VssNameCorrector.CorrectLongPath(data);
            switch (mode)
            {
                case NotificationContents.RESTORE_STARTED_NOTIFICATION:
                    dataCollector.Clear();
                    break;
                // Clearing before setting the task name keeps the previous run's file line and
                // counters from showing under the new task. Data must be an
                // AbstractSchedulePluginTask here.
                case NotificationContents.BACKUP_STARTED_NOTIFICATION:
                    dataCollector.Clear();
                    dataCollector.FolderText = new FileProgressText("BACKUP_PERFORM_TASK", ((AbstractSchedulePluginTask)data).TaskName);
                    break;
                case NotificationContents.RESTORECOUNTING_STARTED_NOTIFICATION:
                    dataCollector.FolderText = new ProgressText(ResourceStrings.GetString(Messages.RESTORECOUNTING), string.Empty);
                    break;
                case NotificationContents.COUNTING_STARTED_NOTIFICATION:
                // Counting start and finish change nothing, while the per-item counting modes
                // below update the file line.
                case NotificationContents.COUNTING_FINISHED_NOTIFICATION:
                    break;
                // A finished run empties the collector before CheckForShutdown is called.
                case NotificationContents.RESTORE_FINISHED_NOTIFICATION:
                case NotificationContents.BACKUP_FINISHED_NOTIFICATION:
                    dataCollector.Clear();
                    CheckForShutdown();
                    break;
                case NotificationContents.RESTORING_FILE_NOTIFICATION:
                    dataCollector.FileText = new FileProgressText(ResourceStrings.GetString(Messages.RESTORING_RESOURCE), (string)data);
                    break;
                // Setting folder text also blanks the file text inside the collector, so each new
                // folder starts with an empty file line.
                case NotificationContents.RESTORING_FOLDER_NOTIFICATION:
                    dataCollector.FolderText = new ProgressText(ResourceStrings.GetString(Messages.RESTORING_RESOURCE), (string)data);
                    break;
                case NotificationContents.RESTORING_EXCHANGE_STORE_NOTIFICATION:
                    dataCollector.FileText = new FileProgressText("Restoring Exchange store", (string)data);
                    break;
                case NotificationContents.BACKUPING_EXCHANGE_STORE_NOTIFICATION:
                    dataCollector.FileText = new FileProgressText("Backuping Exchange store", (string)data);
                    break;
                case NotificationContents.BACKUPING_SQL_DATABASE_NOTIFICATION:
                    dataCollector.FileText = new FileProgressText("Backuping SQL database", (string)data);
                    break;
                case NotificationContents.BACKUPING_FILE_NOTIFICATION:
                    dataCollector.FileText = new FileProgressText(ResourceStrings.GetString(Messages.BACKUPING_RESOURCE), (string)data);
                    break;
                case NotificationContents.PATCHING_FILE_NOTIFICATION:
                    dataCollector.FileText = new FileProgressText(ResourceStrings.GetString(Messages.PATCHING_RESOURCE), (string)data);
                    break;
                // Only the action label is shown for backup folders, and the data passed with this
                // mode is not used.
                case NotificationContents.BACKUPING_FOLDER_NOTIFICATION:
                    dataCollector.FolderText = new ProgressText(ResourceStrings.GetString(Messages.BACKUPING_RESOURCE), string.Empty);
                    break;
                case NotificationContents.INDEXING_FILE_NOTIFICATION:
                    dataCollector.FileText = new FileProgressText(ResourceStrings.GetString(Messages.INDEXING_FILES), (string)data);
                    break;
                case NotificationContents.ZIPPING_FILE_NOTIFICATION:
                    dataCollector.FileText = new FileProgressText(ResourceStrings.GetString(Messages.ZIPPING_FILES), (string)data);
                    break;
                case NotificationContents.COUNTING_FOLDER_NOTIFICATION:
                case NotificationContents.COUNTING_FILE_NOTIFICATION:
                    dataCollector.FileText = new FileProgressText(ResourceStrings.GetString(Messages.COUNTING_RESOURCE), (string)data);
                    break;
                // Finished items blank their line, so a completed folder or file name is not left
                // showing.
                case NotificationContents.RESTORED_FOLDER_NOTIFICATION:
                case NotificationContents.BACKUPED_FOLDER_NOTIFICATION:
                    dataCollector.FolderText = ProgressText.Empty;
                    break;
                case NotificationContents.RESTORED_EXCHANGE_STORE_NOTIFICATION:
                case NotificationContents.BACKUPED_EXCHANGE_STORE_NOTIFICATION:
                case NotificationContents.BACKUPED_SQL_DATABASE_NOTIFICATION:
                case NotificationContents.RESTORED_FILE_NOTIFICATION:
                    dataCollector.FileText = FileProgressText.Empty;
                    break;
                // A missing MAPI item is written to the event log as a restore error and leaves
                // the progress state unchanged.
                case NotificationContents.MAPI_ITEM_NOT_FOUND:
                    EventLogWriter.Write(ResourceStrings.GetString(Messages.RESOURCE_NOT_EXIST), LogAction.Restore, LogType.Service, LogResult.Error);
                    break;
                case NotificationContents.SHADOW_COPY_NOTIFICATION:
                    dataCollector.FileText = SharedAction.ShadowCopy;
                    break;
                case NotificationContents.PRE_SCRIPT_RUNNING_NOTIFICATION:
                    dataCollector.FileText = SharedAction.PreScriptRunning;
                    break;
                case NotificationContents.POST_SCRIPT_RUNNING_NOTIFICATION:
                    dataCollector.FileText = SharedAction.PostScriptRunning;
                    break;
                case NotificationContents.MAP_NETWORK_SOURCE:
                    dataCollector.FileText = SharedAction.MapNetworkSource;
                    break;
                case NotificationContents.UNMAP_NETWORK_SOURCE:
                    dataCollector.FileText = SharedAction.UnmapNetworkSource;
                    break;
                case NotificationContents.VSS_SERVICE_START:
                    dataCollector.FileText = SharedAction.VssServiceStart;
                    break;
                case NotificationContents.VSS_SNAPSHOT_CREATE:
                    dataCollector.FileText = SharedAction.VssSnapshotCreate;
                    break;
                case NotificationContents.VSS_SNAPSHOT_DELETE:
                    dataCollector.FileText = SharedAction.VssSnapshotDelete;
                    break;
                case NotificationContents.REPATCHING_FILE_NOTIFICATION:
                    dataCollector.FileText = SharedAction.RepatchingResource;
                    break;
                case NotificationContents.UNZIPPING_NOTIFICATION:
                    dataCollector.FileText = SharedAction.UnzippingFile;
                    break;
                // Data is an object array with the name in element 0 (null if not a string) and a
                // boxed int total in element 1. Unboxing throws if the total is any other type.
                // The total goes into a new size block with every other counter at its default.
                case NotificationContents.DELETING_FOLDER:
                    object[] dataFolder = (object[])data;
                    dataCollector.FolderText = new ProgressText(ResourceStrings.GetString(Messages.DELETING_FOLDER), dataFolder[0] as string);
                    dataCollector.SizeProgress = new ProcessedSizeProgressData { TotalFiles = (int)dataFolder[1] };
                    break;
                case NotificationContents.DELETING_FILE:
                    object[] dataFile = (object[])data;
                    dataCollector.FileText = new FileProgressText(ResourceStrings.GetString(Messages.DELETING_FILE), dataFile[0] as string);
                    dataCollector.SizeProgress = new ProcessedSizeProgressData { TotalFiles = (int)dataFile[1] };
                    break;
                // Here data itself must be a boxed int total. The folder label is set, the file
                // line blanked and the counters replaced.
                case NotificationContents.DELETING_MULTIPLE:
                    dataCollector.FolderText = new ProgressText(ResourceStrings.GetString(Messages.DELETING_MULTIPLE), string.Empty);
                    dataCollector.FileText = FileProgressText.Empty;
                    dataCollector.SizeProgress = new ProcessedSizeProgressData { TotalFiles = (int)data };
                    break;
                case NotificationContents.PREPARING_DATA:
                    dataCollector.FileText = SharedAction.PreparingData;
                    break;
                // Unknown modes are ignored.
                default:
                    break;
            }
        }

        private static void CheckForShutdown()
        {
        }

        private static void ShutdownThreadProc()
        {
            Win32Helper.ShutdownSystem(true);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Detaches from both channels registered by Subscribe, and the collector keeps its last
        /// state for later polls.
        /// </summary>
        public void Dispose()
        {
            BackupService.Instance.Subject.Detach(this);
            BackupService.Instance.ProgressUpdate -= BackupServiceOnProgressUpdate;
        }

        #endregion
    }
}
