using System;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Entities;
using GarneVio.Entities.Progress;
using GarneVio.Interfaces;
using GarneVio.KnownObjects.Framework;
using GarneVio.Logging;
using GarneVio.Resources;

namespace GarneVio.Service.Business.Progress
{
    public class ProgressHandler : Singleton<ProgressHandler>, IObserver, IDisposable
    {
        private readonly ProgressDataCollectorImpl dataCollector;

        #region Constructors and singleton

        protected ProgressHandler()
        {
            dataCollector = new ProgressDataCollectorImpl();
        }

        public void Subscribe()
        {
            BackupService.Instance.Subject.Attach(this);
            BackupService.Instance.ProgressUpdate += BackupServiceOnProgressUpdate;
        }

        #endregion

        #region Public

        public ProgressData GetCurrentProgress()
        {
            return dataCollector.CurrentProgress;
        }

        public ProgressData GetNextProgress()
        {
            return dataCollector.GetNextProgressData();
        }

        #endregion Public

        #region Private

        private void BackupServiceOnProgressUpdate(object sender, BackupService.ProgressUpdateNotificationArgs notificationArgs)
        {
            if (notificationArgs == null)
            {
                return;
            }
            switch (notificationArgs.Type)
            {
                case BackupService.ProcessType.Backup:
                case BackupService.ProcessType.Restore:
                    dataCollector.SizeProgress = ProgressDtoConverter.CreateProgressDataDto(notificationArgs);
                    break;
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
            data = VssNameCorrector.CorrectLongPath(data);
            switch (mode)
            {
                case BackupService.ProgressModes.RestoreStarted:
                    dataCollector.Clear();
                    break;
                case BackupService.ProgressModes.BackupStarted:
                    dataCollector.Clear();
                    dataCollector.FolderText = new FileProgressText("BACKUP_PERFORM_TASK", ((AbstractSchedulePluginTask)data).TaskName);
                    break;
                case BackupService.ProgressModes.RestoreCountingStarted:
                    dataCollector.FolderText = ResourceStrings.GetString(Statics.RESTORECOUNTING);
                    break;
                case BackupService.ProgressModes.CountingStarted:
                case BackupService.ProgressModes.CountingFinished:
                    break;
                case BackupService.ProgressModes.RestoreFinished:
                case BackupService.ProgressModes.BackupFinished:
                    dataCollector.Clear();
                    CheckForShutdown();
                    break;
                case BackupService.ProgressModes.RestoringFile:
                    dataCollector.FileText = new FileProgressText(ResourceStrings.GetString(Statics.RESTORING_RESOURCE), (string)data);
                    break;
                case BackupService.ProgressModes.RestoringFolder:
                    dataCollector.FolderText = new ProgressText(ResourceStrings.GetString(Statics.RESTORING_RESOURCE), (string)data);
                    break;
                case BackupService.ProgressModes.RestoreStore:
                    dataCollector.FileText = new FileProgressText("Restoring Exchange store", (string)data);
                    break;
                case BackupService.ProgressModes.BackupingExchangeStore:
                    dataCollector.FileText = new FileProgressText("Backuping Exchange store", (string)data);
                    break;
                case BackupService.ProgressModes.BackupingSqlDatabase:
                    dataCollector.FileText = new FileProgressText("Backuping SQL database", (string)data);
                    break;
                case BackupService.ProgressModes.BackupingFile:
                    dataCollector.FileText = new FileProgressText(ResourceStrings.GetString(Statics.BACKUPING_RESOURCE), (string)data);
                    break;
                case BackupService.ProgressModes.PatchingFile:
                    dataCollector.FileText = new FileProgressText(ResourceStrings.GetString(Statics.PATCHING_RESOURCE), (string)data);
                    break;
                case BackupService.ProgressModes.BackupingFolder:
                    dataCollector.FolderText = ResourceStrings.GetString(Statics.BACKUPING_RESOURCE);
                    break;
                case BackupService.ProgressModes.IndexingFile:
                    dataCollector.FileText = new FileProgressText(ResourceStrings.GetString(Statics.INDEXING_FILE), (string)data);
                    break;
                case BackupService.ProgressModes.ZippingFile:
                    dataCollector.FileText = new FileProgressText(ResourceStrings.GetString(Statics.ZIPPING_FILE), (string)data);
                    break;
                case BackupService.ProgressModes.CountingFolder:
                case BackupService.ProgressModes.CountingFile:
                    dataCollector.FileText = new FileProgressText(ResourceStrings.GetString(Statics.COUNTING_RESOURCE), (string)data);
                    break;
                case BackupService.ProgressModes.RestoredFolder:
                case BackupService.ProgressModes.BackupedFolder:
                    dataCollector.FolderText = ProgressText.Empty;
                    break;
                case BackupService.ProgressModes.RestoredStore:
                case BackupService.ProgressModes.BackupedExchangeStore:
                case BackupService.ProgressModes.BackupedSqlDatabase:
                case BackupService.ProgressModes.RestoredNewFile:
                case BackupService.ProgressModes.RestoredPatchFile:
                    dataCollector.FileText = FileProgressText.Empty;
                    break;
                case BackupService.ProgressModes.MapiItemNotFound:
                    EventLogWriter.Write(Statics.RessourceNotFound, Statics.Restore, Statics.Service,
                                         Statics.Exception, Statics.Error);
                    break;
                case BackupService.ProgressModes.ShadowCopy:
                    dataCollector.FileText = SharedAction.ShadowCopy;
                    break;
                case BackupService.ProgressModes.PreScriptRunning:
                    dataCollector.FileText = SharedAction.PreScriptRunning;
                    break;
                case BackupService.ProgressModes.PostScriptRunning:
                    dataCollector.FileText = SharedAction.PostScriptRunning;
                    break;
                case BackupService.ProgressModes.MapNetworkSource:
                    dataCollector.FileText = SharedAction.MapNetworkSource;
                    break;
                case BackupService.ProgressModes.UnMapNetworkSource:
                    dataCollector.FileText = SharedAction.UnMapNetworkSource;
                    break;
                case BackupService.ProgressModes.VssServiceStart:
                    dataCollector.FileText = SharedAction.VssServiceStart;
                    break;
                case BackupService.ProgressModes.VssSnapshotCreate:
                    dataCollector.FileText = SharedAction.VssSnapshotCreate;
                    break;
                case BackupService.ProgressModes.VssSnapshotDelete:
                    dataCollector.FileText = SharedAction.VssSnapshotDelete;
                    break;
                case BackupService.ProgressModes.RepatchingFile:
                    dataCollector.FileText = SharedAction.RepatchingFile;
                    break;
                case BackupService.ProgressModes.UnzippingResource:
                    dataCollector.FileText = SharedAction.UnzippingResource;
                    break;
                case BackupService.ProgressModes.DeletingFolder:
                    object[] dataFolder = (object[])data;
                    dataCollector.FolderText = new ProgressText(ResourceStrings.GetString(Statics.DELETING_FOLDER), dataFolder[0] as string);
                    dataCollector.SizeProgress = new ProcessedSizeProgressData { TotalFiles = (int)dataFolder[1] };
                    break;
                case BackupService.ProgressModes.DeletingFile:
                    object[] dataFile = (object[])data;
                    dataCollector.FileText = new FileProgressText(ResourceStrings.GetString(Statics.DELETING_FILE), dataFile[0] as string);
                    dataCollector.SizeProgress = new ProcessedSizeProgressData { TotalFiles = (int)dataFile[1] };
                    break;
                case BackupService.ProgressModes.DeletingMultiple:
                    dataCollector.FolderText = new ProgressText(ResourceStrings.GetString(Statics.DELETING_MULTIPLE), string.Empty);
                    dataCollector.FileText = string.Empty;
                    dataCollector.SizeProgress = new ProcessedSizeProgressData { TotalFiles = (int)data };
                    break;
                case BackupService.ProgressModes.PreparingData:
                    dataCollector.FileText = SharedAction.PreparingData;
                    break;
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

        public void Dispose()
        {
            BackupService.Instance.Subject.Detach(this);
            BackupService.Instance.ProgressUpdate -= BackupServiceOnProgressUpdate;
        }

        #endregion
    }
}
