using System.Collections.Generic;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.LocalTransfer;
using GarneVio.Business.Backuper.Common;
using GarneVio.Business.Backuper.ReparsePoints;

using GarneVio.Business.ResourceModel;
using GarneVio.Business.Backuper.Retention;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.RestoreTask;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.DomainObjects.Plugins;
using GarneVio.Interfaces;
using GarneVio.Plugins.Enums;

namespace GarneVio.Business.Backuper
{
    #region interface ISkipResouresCollector

    public interface ISkipResouresCollector
    {
        void AddResource(string filePath, long originalSize, PluginBackupMethod method);
    }

    #endregion
    #region interface IBackupStrategy

    interface IBackupStrategy
    {
        bool BackupFile(CustomFileInfo file, long originalSize, bool isFirstTry, ResourceFileType resourceFileType);
        bool BackupFileLocally(CustomFileInfo file, long originalSize, LocalMetadataWriter metadata, ResourceFileType resourceFileType);
        bool BackupFileLocally(CustomFileInfo file, long originalSize, LocalMetadataWriter metadata, ResourceFileType resourceFileType, bool mapiSpecificed);
        bool BackupFileLocally(CustomFileInfo file, long originalSize, FileInformation backupedFile, LocalMetadataWriter metadata, ResourceFileType resourceFileType);
        void RestoreFile(CustomDirectoryInfo rootFolder, ServerFile serverFile, System.DateTime restoreDate);
        void RestoreFile(CustomDirectoryInfo rootFolder, ServerFile serverFile);

        void ProcessException(System.Exception e, object data, string extraData,
            BackupRestoreMemento backupRestoreInfo, ResourceFileType resourceFileType);

        bool CheckProcessCanceled();
        void PrepareForBackup(Resource resource, BackupMemento information);
        void PrepareForBackupLocally(Resource resource, BackupMemento information);
    }
    #endregion

    #region interface IBackupState

    public interface IBackupState
    {
        /// <summary>
        /// Gets a value indicating whether this instance is succeeded.
        /// </summary>
        /// <value><c>true</c> if this instance is succeeded; otherwise, <c>false</c>.</value>
        bool IsSucceeded { get; }

        bool IsCanceled { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is processing.
        /// </summary>
        /// <value><c>true</c> if this instance is processing; otherwise, <c>false</c>.</value>
        bool IsProcessing { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is locked.
        /// </summary>
        /// <value><c>true</c> if this instance is locked; otherwise, <c>false</c>.</value>
        bool IsLocked { get; }
    }

    #endregion

    #region interface IBackupRestoreMemento

    public interface IBackupRestoreMemento
    {
        /// <summary>
        /// Network bandwidth limitation
        /// </summary>
        void AdjustBandwidth();

        int GetBandwidthWaitTime();

        /// <summary>
        /// For concrete backup/restore item info.
        /// </summary>
        FileMetadata FileVersion { get; set; }

        bool IsVssEnabled { get; set; }

        Dictionary<string, string> VssMappings { get; set; }

        long TotalFiles { get; set; }

        bool ForMAPI { get; set; }
    }

    #endregion
}
