using System;
using GarneVio.Business.BackupPluginTasks.Sql;
using GarneVio.Business.BackupPluginTasks.SystemState;
using GarneVio.Business.BackupPluginTasks;
using GarneVio.Business.ResourceModel;
using GarneVio.Business.Scheduler.Schedulers.Base;
using GarneVio.Business.Scripts;
using GarneVio.Client.Shared.Common;
using GarneVio.DomainObjects;
using GarneVio.KnownObjects.Framework;
using Helper = GarneVio.Client.Shared.Common.Helper;

namespace GarneVio.Business.Scheduler.Abstract
{
    using Resources = GarneVio.Business.ResourceModel.Resources;
    /// <summary>
    /// Abstract task entity.
    /// </summary>
    [Serializable]
    public abstract class AbstractSchedulePluginTask 
    {
        /// <summary>
        /// Gets or sets the account UUID.
        /// </summary>
        /// <value>
        /// The account UUID.
        /// </value>
        public abstract string AccountGuid { get; set; }

        public abstract bool Active { get; set; }

        public abstract AbstractPluginTask PluginTask { get; set; }

        public abstract bool CompressionEnabled { get; set; }

        public abstract bool ContinueExecuting { get; set; }

        public abstract DateTime CreationDate { get; set; }

        public abstract string DestinationId { get; set; }

        public abstract bool Editing { get; set; }

        public abstract string Id { get; set; }

        public abstract Resources Resources { get; set; }

        public abstract bool IsExpired { get; }


        public abstract bool IsNewTask { get; set; }

        /// <summary>
        /// Gets and sets how many files added in task after preProcessing.
        /// </summary>
        public abstract long InProcessTotalFiles { get; set; }

        /// <summary>
        /// Gets and sets how many files size in bytes, added into task after preProcessing.
        /// </summary>
        public abstract long InProcessTotalSize { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether backup to folder.
        /// </summary>
        public abstract bool LocalBackupActive { get; set; }

        /// <summary>
        /// Gets or sets the local backup path.
        /// </summary>
        public abstract string LocalBackupPath { get; set; }

        /// <summary>
        /// Gets or sets the location type for local backup.
        /// </summary>
        public abstract string LocalBackupLocation { get; set; }

        /// <summary>
        /// Gets or sets the post script.
        /// </summary>
        public abstract string PostScript { get; set; }

        /// <summary>
        /// Gets or sets the PostScript run result.
        /// </summary>
        public abstract ScriptRunResult PostScriptRunResult { get; set; }

        /// <summary>
        /// Gets or sets the pre script.
        /// </summary>
        /// <value>
        /// The pre script.
        /// </value>
        public abstract string PreScript { get; set; }

        /// <summary>
        /// Gets or sets the PreScript run result.
        /// </summary>
        public abstract ScriptRunResult PreScriptRunResult { get; set; }

        public abstract BaseScheduler RealScheduler { get; set; }

        /// <summary>
        /// Gets or sets the resource file info DateTime.
        /// </summary>
        /// <remarks>
        /// this DateTime is the last write time of the file lists file.
        /// </remarks>
        public abstract DateTime ResourcesModifiedTime { get; set; }

        public abstract int RetentionValue {get;set;}

        public abstract bool RetentionValueChanged {get;set;}

        public abstract bool ShutDownRequired {get;set;}

        public abstract bool Started { get; set; }

        public abstract string TaskDescription { get; set; }

        public abstract string TaskName { get; set; }

        /// <summary>
        /// Gets or sets the total files count.
        /// </summary>
        public abstract long TotalFiles { get; set; }

        /// <summary>
        /// Gets or sets the total files size.
        /// </summary>
        public abstract long TotalSize { get; set; }

        public abstract bool WarningShown { get; set; }

        /// <summary>
        /// Gets or sets whether to show hidden files in backup or not
        /// </summary>
        public abstract bool ShowHiddenFiles { get; set; }

        /// <summary>
        /// Update backup files size and count.
        /// </summary>
        /// <param name="updatedSize">
        /// The updated Size.
        /// </param>
        /// <param name="updatedFilesCount">
        /// The updated Files Count.
        /// </param>
        public abstract void CountingUpdate(long updatedSize, long updatedFilesCount);

        public abstract void CryptMapDrivesInfo();

        public abstract void DecryptMapDrivesInfo();

        public abstract bool HasResources();

        /// <summary>
        /// Returns next start of scheduler
        /// </summary>
        /// <returns></returns>
        public abstract DateTime NextStart();

        /// <summary>
        /// Get data object for serialization.
        /// </summary>
        /// <returns>
        /// The task data object.
        /// </returns>
        public abstract SchedulePluginTaskDo GetSchedulePluginTaskDo();

        /// <summary>
        /// Set required field from data object
        /// </summary>
        /// <param name="schedulePluginTaskDo">
        /// The schedule Plugin Task Data Object.
        /// </param>
        public abstract void SetSchedulePluginTaskDo(SchedulePluginTaskDo schedulePluginTaskDo);
    }
}
