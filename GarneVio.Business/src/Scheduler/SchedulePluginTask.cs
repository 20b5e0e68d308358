/*
 * Represents a scheduled backup task whose stored settings live in a SchedulePluginTaskDo data
 * object: most properties read and write that object, while the plugin task, scheduler, resources,
 * script results and in-process counters are kept as separate members. Saving goes through
 * GetSchedulePluginTaskDo, which first copies the scheduler's and plugin task's data objects into
 * the data object. Loading goes through SetSchedulePluginTaskDo, which adopts a data object and
 * builds a scheduler and plugin task to match the runtime types of its parts. The constructor
 * builds a default task, and the attribute list registers the concrete types the XML and
 * data-contract serializers may meet.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using GarneVio.Business.BackupPluginTasks.Sql;
using GarneVio.Business.BackupPluginTasks.SystemState;
using GarneVio.Business.BackupPluginTasks;
using GarneVio.Business.ResourceModel;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Business.Scheduler.Schedulers;
using GarneVio.Business.Scheduler.Schedulers.Base;
using GarneVio.Business.Scripts;
using GarneVio.Client.Shared.Helpers;
using GarneVio.DomainObjects;
using Helper = GarneVio.Client.Shared.Common.Helper;

namespace GarneVio.Business.Scheduler
{
    using Resources = GarneVio.Business.ResourceModel.Resources;
    /// <summary>
    /// Represent Task.
    /// </summary>
    [Serializable,
        XmlInclude(typeof(StartTimeScheduler)),
        KnownType(typeof(DomainObjects.SchedultTasks.SqlPluginTaskDo)),
        KnownType(typeof(SqlPluginTask)),
        KnownType(typeof(CommonPluginTask)),
        KnownType(typeof(DomainObjects.ScheduleTime.WeeklySchedulerDo)),
        XmlInclude(typeof(BaseScheduler)),
        XmlInclude(typeof(WeeklyScheduler)),
        XmlInclude(typeof(MonthlyScheduler)),
        XmlInclude(typeof(MultipleDailyScheduler)),
        XmlInclude(typeof(OnceScheduler)),
        XmlInclude(typeof(GarneVio.Plugins.Common.Implementation.FileResource)),
        XmlInclude(typeof(GarneVio.Plugins.Common.Implementation.FolderResource)),
        XmlInclude(typeof(GarneVio.Plugins.Common.Implementation.ComputerResource)),
        XmlInclude(typeof(GarneVio.Plugins.Common.Implementation.DataContainerResource)),
        KnownType(typeof(GarneVio.Plugins.Common.Implementation.FileResource)),
        KnownType(typeof(BackupPluginTasks.File.FilePluginTask)),
        KnownType(typeof(DomainObjects.ScheduleTime.MonthlySchedulerDo)),
        KnownType(typeof(DomainObjects.ScheduleTime.MultipleDailySchedulerDo)),
        KnownType(typeof(BackupPluginTasks.Mapi.MapiPluginTask)),
        KnownType(typeof(BackupPluginTasks.ExchangeVss.ExchangeVssPluginTask)),
        KnownType(typeof(SchedulePluginTaskDo)),
        KnownType(typeof(DomainObjects.ScheduleTime.Base.BaseSchedulerDo)),
        KnownType(typeof(DomainObjects.SchedultTasks.FilePluginTaskDo)),
        KnownType(typeof(NtSystemStatePluginTask)),
        KnownType(typeof(DomainObjects.SchedultTasks.CommonPluginTaskDo)),
        KnownType(typeof(DomainObjects.Resources.SqlResourceDo)),
        KnownType(typeof(DomainObjects.Resources.MapiResourceDo)),
        KnownType(typeof(DomainObjects.Plugins.PluginResourceDo)),
        KnownType(typeof(DomainObjects.ScheduleTime.OnceSchedulerDo))]
    public class SchedulePluginTask : AbstractSchedulePluginTask
    {
        /// <summary>
        /// Counters of task backup.
        /// </summary>
        private long filesCount = -1;
        // Both counters start at -1 and change only through the InProcess properties or
        // CountingUpdate. They are not stored in the data object.
        private long size = -1;

        #region Business Properties

        /// <summary>
        /// Initializes a new instance of the Task class with default settings.
        /// </summary>
        public SchedulePluginTask()
        {
            // The data object has to exist before anything else runs, because the setters for
            // CreationDate, DestinationId and Id below write into it and would throw on null.
            SchedulePluginTaskDo = new SchedulePluginTaskDo();
            // These defaults stay in place only until SetSchedulePluginTaskDo replaces them with
            // types chosen from loaded data.
            PluginTask = new BackupPluginTasks.File.FilePluginTask();
            RealScheduler = new MultipleDailyScheduler();
            CreationDate = DateTime.Now;
            Resources = new Resources();
            DestinationId = String.Empty;
            // This Id is written into the default data object, so a later SetSchedulePluginTaskDo
            // replaces it with the Id of the loaded object.
            Id = Helper.MakeUniqueGuidString();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the account UUID.
        /// </summary>
        /// <value>
        /// The account UUID.
        /// </value>
        public override string AccountGuid
        {
            get
            {
                return SchedulePluginTaskDo.AccountGuid;
            }
            set
            {
                SchedulePluginTaskDo.AccountGuid = value;
            }
        }

        // The getter returns true only when the stored flag is set and
        // RegistryHelper.IsUserMigrated() is false. For example, a stored true on a migrated user
        // reads as false. The setter stores the raw value unchanged.
        public override bool Active
        {
            get
            {
                return SchedulePluginTaskDo.Active && !RegistryHelper.IsUserMigrated();
            }
            set
            {
                SchedulePluginTaskDo.Active = value;
            }
        }

        public override bool CompressionEnabled
        {
            get
            {
                return SchedulePluginTaskDo.CompressionEnabled;
            }

            set
            {
                SchedulePluginTaskDo.CompressionEnabled = value;
            }
        }

        // ScriptHelper.ProcessScriptRunResult reads this flag. When it is true, a failed
        // pre-script is not treated as a failure, and its success message is what gets logged.
        public override bool ContinueExecuting 
        { 
            get
            {
                return SchedulePluginTaskDo.ContinueExecuting;
            }
            set
            {
                SchedulePluginTaskDo.ContinueExecuting = value;
            }
        }

        public sealed override DateTime CreationDate
        {
            get
            {
                return SchedulePluginTaskDo.CreationDate;
            }
            set
            {
                SchedulePluginTaskDo.CreationDate = value;
            }
        }

        public sealed override string DestinationId
        {
            get
            {
                return SchedulePluginTaskDo.DestinationId;
            }
            set
            {
                SchedulePluginTaskDo.DestinationId = value;
            }
        }

        public override bool Editing
        {
            get
            {
                return SchedulePluginTaskDo.Editing;
            }
            set
            {
                SchedulePluginTaskDo.Editing = value;
            }
        }

        public sealed override string Id
        {
            get
            {
                return SchedulePluginTaskDo.Id;
            }
            set
            {
                SchedulePluginTaskDo.Id = value;
            }
        }

        /// <summary>
        /// Gets and sets how many files added in task after preProcessing.
        /// </summary>
        [XmlIgnore]
        public override long InProcessTotalFiles
        {
            // These counters are backed by fields rather than the data object, and XmlIgnore also
            // keeps them out of XML serialization, so they hold only in-memory progress.
            get { return filesCount; }
            set { filesCount = value; }
        }

        /// <summary>
        /// Gets and sets how many files size in bytes, added into task after preProcessing.
        /// </summary>
        [XmlIgnore]
        public override long InProcessTotalSize
        {
            get { return size; }
            set { size = value; }
        }

        // Delegates to RealScheduler, so it depends on a scheduler having been set.
        [XmlIgnore]
        public override bool IsExpired
        {
            get
            {
                return RealScheduler.IsExpired;
            }
        }

        public override bool IsNewTask
        {
            get
            {
                return SchedulePluginTaskDo.IsNewTask;
            }
            set
            {
                SchedulePluginTaskDo.IsNewTask = value;
            }
        }

        public override bool LocalBackupActive
        {
            get
            {
                return SchedulePluginTaskDo.LocalBackupActive;
            }
            set
            {
                SchedulePluginTaskDo.LocalBackupActive = value;
            }
        }

        public override string LocalBackupLocation
        {
            get
            {
                return SchedulePluginTaskDo.LocalBackupLocation;
            }
            set
            {
                SchedulePluginTaskDo.LocalBackupLocation = value;
            }
        }

        public override string LocalBackupPath
        {
            get
            {
                return SchedulePluginTaskDo.LocalBackupPath;
            }
            set
            {
                SchedulePluginTaskDo.LocalBackupPath = value;
            }
        }

        // The plugin task lives outside the data object. GetSchedulePluginTaskDo copies its data
        // object in at save time, and SetSchedulePluginTaskDo rebuilds it at load time.
        public sealed override AbstractPluginTask PluginTask { get;set; }

        public override string PostScript
        {
            get
            {
                return SchedulePluginTaskDo.PostScript;
            }
            set
            {
                SchedulePluginTaskDo.PostScript = value;
            }
        }

        // Script results are held only in memory: they are not stored in the data object, and
        // XmlIgnore keeps them out of XML output.
        [XmlIgnore]
        public override ScriptRunResult PostScriptRunResult { get; set; }

        public override string PreScript
        {
            get
            {
                return SchedulePluginTaskDo.PreScript;
            }
            set
            {
                SchedulePluginTaskDo.PreScript = value;
            }
        }

        [XmlIgnore]
        public override ScriptRunResult PreScriptRunResult { get; set; }

        // The scheduler is an XML-serialized member. The XmlInclude attributes on the class let
        // XmlSerializer write and read the derived scheduler types listed there.
        public sealed override BaseScheduler RealScheduler { get; set; }

        // Resources are excluded from XML and are not held in the data object. HasResources asks
        // the plugin task rather than this collection.
        [XmlIgnore]
        public sealed override Resources Resources { get; set; }

        public override DateTime ResourcesModifiedTime
        {
            get
            {
                return SchedulePluginTaskDo.ResourcesModifiedTime;
            }
            set
            {
                SchedulePluginTaskDo.ResourcesModifiedTime = value;
            }
        }

        public override int RetentionValue
        {
            get
            {
                return SchedulePluginTaskDo.RetentionValue;
            }
            set
            {
                SchedulePluginTaskDo.RetentionValue = value;
            }
        }

        public override bool RetentionValueChanged
        {
            get
            {
                return SchedulePluginTaskDo.RetentionValueChanged;
            }
            set
            {
                SchedulePluginTaskDo.RetentionValueChanged = value;
            }
        }

        public override bool ShowHiddenFiles
        {
            get
            {
                return SchedulePluginTaskDo.ShowHiddenFiles;
            }
            set
            {
                SchedulePluginTaskDo.ShowHiddenFiles = value;
            }
        }

        public override bool ShutDownRequired
        {
            get
            {
                return SchedulePluginTaskDo.ShutDownRequired;
            }

            set
            {
                SchedulePluginTaskDo.ShutDownRequired = value;
            }
        }

        public override bool Started 
        {
            get
            {
                return SchedulePluginTaskDo.Started;
            }
            set
            {
                SchedulePluginTaskDo.Started = value;
            }
        }

        public override string TaskDescription
        {
            get
            {
                return SchedulePluginTaskDo.TaskDescription;
            }
            set
            {
                SchedulePluginTaskDo.TaskDescription = value;
            }
        }

        public override string TaskName
        {
            get
            {
                return SchedulePluginTaskDo.TaskName;
            }
            set
            {
                SchedulePluginTaskDo.TaskName = value;
            }
        }

        public override long TotalFiles
        {
            get
            {
                return SchedulePluginTaskDo.TotalFiles;
            }
            set
            {
                SchedulePluginTaskDo.TotalFiles = value;
            }
        }

        public override long TotalSize
        {
            get
            {
                return SchedulePluginTaskDo.TotalSize;
            }
            set
            {
                SchedulePluginTaskDo.TotalSize = value;
            }
        }

        public override bool WarningShown
        {
            get
            {
                return SchedulePluginTaskDo.WarningShown;
            }

            set
            {
                SchedulePluginTaskDo.WarningShown = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the task data object.
        /// </summary>
        protected SchedulePluginTaskDo SchedulePluginTaskDo { get; set; }

        #endregion Business Properties

        #region Public Methods

        /// <summary>
        /// Update backup files size and count.
        /// </summary>
        /// <param name="updatedSize">
        /// The updated Size.
        /// </param>
        /// <param name="updatedFilesCount">
        /// The updated Files Count.
        /// </param>
        public override void CountingUpdate(long updatedSize, long updatedFilesCount)
        {
            // Overwrites both counters with the given totals rather than adding to them.
            InProcessTotalSize = updatedSize;
            InProcessTotalFiles = updatedFilesCount;
        }

        /// <summary>
        /// Scramble Mapped Drives Data for saving to the SchedulePluginTaskDo
        /// </summary>
        public override void CryptMapDrivesInfo()
        {
            // Picks a plugin task whose type matches the stored plugin data object, reads its
            // "MappedDrives" value, parses it as a list of MapDriveInfo, and calls
            // CryptDataForSave on each entry. It returns early when the type is unknown, the value
            // is null or empty, or the list is null or empty.
            var pluginTask = GetAbstractPluginTask(SchedulePluginTaskDo.PluginTask);

            if (pluginTask == null)
            {
                return;
            }

            var data = pluginTask.Get("MappedDrives");

            if (string.IsNullOrEmpty(data))
            {
                return;
            }

            var drives = ObjectSerializer.DeserializeObject<List<MapDriveInfo>>(data);

            if (drives == null || drives.Count <= 0)
            {
                return;
            }

            foreach (var drive in drives)
            {
                drive.CryptDataForSave();                
            }
        }

        /// <summary>
        /// Descramble Mapped Drives Data after reloading from SchedulePluginTaskDo
        /// </summary>
        public override void DecryptMapDrivesInfo()
        {
            // This mirrors CryptMapDrivesInfo step for step, but calls DecryptDataAfterLoad on
            // each parsed entry.
            var pluginTask = GetAbstractPluginTask(SchedulePluginTaskDo.PluginTask);

            if (pluginTask == null)
            {
                return;
            }

            var data = pluginTask.Get("MappedDrives");

            if (string.IsNullOrEmpty(data))
            {
                return;
            }

            var drives = ObjectSerializer.DeserializeObject<List<MapDriveInfo>>(data);

            if (drives == null || drives.Count <= 0)
            {
                return;
            }

            foreach (var drive in drives)
            {
                drive.DecryptDataAfterLoad();
            }
        }

        /// <summary>
        /// Get data object for serialization.
        /// </summary>
        /// <returns>
        /// The task data object.
        /// </returns>
        public override SchedulePluginTaskDo GetSchedulePluginTaskDo()
        {
            // The scheduler's and plugin task's current data objects are copied in before
            // returning. The same instance is returned, not a copy, so changes the caller makes to
            // it affect this task.
            SchedulePluginTaskDo.RealScheduler = RealScheduler.BaseSchedulerDo;
            SchedulePluginTaskDo.PluginTask = PluginTask.GetPluginTaskDo();
            return SchedulePluginTaskDo;
        }

        public override bool HasResources()
        {
            return PluginTask.HasResources();
        }

        // Returns the scheduler's NextDueMoment without computing anything here.
        public override DateTime NextStart()
        {
            return RealScheduler.NextDueMoment;
        }

        /// <summary>
        /// Set required property from data object
        /// </summary>
        /// <param name="schedulePluginTaskDo"></param>
        public override void SetSchedulePluginTaskDo(SchedulePluginTaskDo schedulePluginTaskDo)
        {
            // The data object is adopted first, so the forwarding properties immediately read the
            // loaded values.
            SchedulePluginTaskDo = schedulePluginTaskDo;

            // The scheduler type follows the runtime type of the stored scheduler data: for
            // example, a WeeklySchedulerDo yields a new WeeklyScheduler, which is then handed that
            // same data object. An unmatched type gives null, and the next line then throws.
            RealScheduler = GetRealScheduler(schedulePluginTaskDo.RealScheduler);
            RealScheduler.BaseSchedulerDo = schedulePluginTaskDo.RealScheduler;
            // The plugin task is chosen the same way, from the runtime type of the plugin data
            // object, and then loads that object through SetPluginTaskDo.
            PluginTask = GetAbstractPluginTask(schedulePluginTaskDo.PluginTask);
            PluginTask.SetPluginTaskDo(schedulePluginTaskDo.PluginTask);
        }
 
        #endregion Public Methods

        #region Methods

        // Each check uses is, in this order, so a data object that derives from an earlier-listed
        // type matches that earlier branch. A null argument or an unlisted type falls through to
        // null.
        private AbstractPluginTask GetAbstractPluginTask(DomainObjects.SchedultTasks.AbstractPluginTaskDo pluginTask)
        {
            if (pluginTask is DomainObjects.SchedultTasks.FilePluginTaskDo)
            {
                return new BackupPluginTasks.File.FilePluginTask();
            }
            if (pluginTask is DomainObjects.SchedultTasks.SqlPluginTaskDo)
            {
                return new SqlPluginTask();
            }
            if (pluginTask is DomainObjects.SchedultTasks.CommonPluginTaskDo)
            {
                return new CommonPluginTask();
            }
            if (pluginTask is DomainObjects.SchedultTasks.NtSystemStatePluginTaskDo)
            {
                return new NtSystemStatePluginTask();
            }
            if (pluginTask is DomainObjects.SchedultTasks.MapiPluginTaskDo)
            {
                return new BackupPluginTasks.Mapi.MapiPluginTask();
            }
            if (pluginTask is DomainObjects.SchedultTasks.ExchangePluginTaskDo)
            {
                return new BackupPluginTasks.ExchangeVss.ExchangeVssPluginTask();
            }
            return null;
        }

        // This maps the four scheduler data types to new, empty schedulers. A null argument or any
        // other type returns null.
        private BaseScheduler GetRealScheduler(DomainObjects.ScheduleTime.Base.BaseSchedulerDo realScheduler)
        {
            if (realScheduler is DomainObjects.ScheduleTime.MonthlySchedulerDo)
            {
                return new MonthlyScheduler();
            }
            if (realScheduler is DomainObjects.ScheduleTime.WeeklySchedulerDo)
            {
                return new WeeklyScheduler();
            }
            if (realScheduler is DomainObjects.ScheduleTime.OnceSchedulerDo)
            {
                return new OnceScheduler();
            }
            if (realScheduler is DomainObjects.ScheduleTime.MultipleDailySchedulerDo)
            {
                return new MultipleDailyScheduler();
            }

            return null;
        }

        #endregion Methods
    }
}
