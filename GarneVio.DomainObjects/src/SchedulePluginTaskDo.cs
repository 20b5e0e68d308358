/*
 * Holds one scheduled backup job as a mutable record that XmlSerializer can write and read back:
 * its identity, state flags, local copy and retention settings, scripts and totals, plus two
 * polymorphic parts, the plugin task and the scheduler. The constructor fills in a file plugin
 * task, a one-time scheduler, the current time and an empty destination. XmlSerializer runs that
 * constructor before applying elements, so anything missing from the XML keeps those defaults. No
 * setter checks, derives or links any value.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using GarneVio.DomainObjects.ScheduleTime;
using GarneVio.DomainObjects.ScheduleTime.Base;
using GarneVio.DomainObjects.SchedultTasks;

namespace GarneVio.DomainObjects
{
    /// <summary>
    /// For PluginTask and RealScheduler, XmlSerializer sees only the declared types
    /// AbstractPluginTaskDo and BaseSchedulerDo. These XmlInclude entries register the concrete
    /// scheduler, time and plugin task types it may meet there, so it can write an xsi:type marker
    /// and rebuild the right class on reading. Assigning an unregistered subtype to those
    /// properties makes serialization throw InvalidOperationException.
    /// </summary>
    [Serializable]
    [ComVisible(false)]
    [XmlType(TypeName = "SchedulePluginTask")]
    [XmlInclude(typeof(MultipleDailySchedulerDo))]
    [XmlInclude(typeof(OnceSchedulerDo))]
    [XmlInclude(typeof(WeeklySchedulerDo))]
    [XmlInclude(typeof(TimeDo))]
    [XmlInclude(typeof(MonthlySchedulerDo))]
    [XmlInclude(typeof(StartTimeSchedulerDo))]
    [XmlInclude(typeof(BaseSchedulerDo))]
    [XmlInclude(typeof(FilePluginTaskDo))]
    [XmlInclude(typeof(MapiPluginTaskDo))]
    [XmlInclude(typeof(SqlPluginTaskDo))]
    [XmlInclude(typeof(ExchangePluginTaskDo))]
    [XmlInclude(typeof(NtSystemStatePluginTaskDo))]
    [XmlInclude(typeof(CommonPluginTaskDo))]
    public class SchedulePluginTaskDo
    {
        #region Private Members

        /// <summary>
        /// These are the backing fields for the properties below, and their initializers equal the
        /// CLR defaults. Under [Serializable] binary serialization these fields, not the
        /// properties, are what gets stored.
        /// </summary>
        private string accountGuid = null;
        private bool active = false;
        private bool compressionEnabled = false;
        private bool continueExecuting = false;
        /// <summary>
        /// MinValue is only the initial value, because the constructor replaces it with the current
        /// time.
        /// </summary>
        private DateTime creationDate = DateTime.MinValue;
        private string destinationId = null;
        private bool editing = false;
        private bool isNewTask = false;
        private bool localBackupActive = false;
        private string localBackupLocation = null;
        private string localBackupPath = null;
        private AbstractPluginTaskDo pluginTask = null;
        private string postScript = null;
        private string preScript = null;
        private BaseSchedulerDo realScheduler = null;
        /// <summary>
        /// It remains DateTime.MinValue until assigned, including after reading XML that has no
        /// ResourcesModifiedTime element.
        /// </summary>
        private DateTime resourcesModifiedTime = DateTime.MinValue;
        private int retentionValue = 0;
        private bool retentionValueChanged = false;
        private bool showHiddenFiles = false;
        private bool shutDownRequired = false;
        private bool started = false;
        private string taskDescription = null;
        private string taskName = null;
        private long totalFiles = 0L;
        private long totalSize = 0L;
        private bool warningShown = false;

        #endregion

        #region Constructors

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor and calls it before copying
        /// elements in. A loaded task therefore gets the XML's plugin task and scheduler when
        /// present and keeps these defaults otherwise. For example, XML without a CreationDate
        /// element yields the time of loading, not of creation.
        /// </summary>
        public SchedulePluginTaskDo()
        {
            PluginTask = new FilePluginTaskDo();
            RealScheduler = new OnceSchedulerDo();
            // DateTime.Now is the machine's local time, not UTC.
            CreationDate = DateTime.Now;
            // The value is empty rather than null, so a new task always writes a DestinationId
            // element.
            DestinationId = string.Empty;
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Id is a public field, not a property, but XmlSerializer stores public fields too. The
        /// constructor leaves it null, and a null value writes no element.
        /// </summary>
        [ComVisible(false)]
        public string Id;

        [ComVisible(false)]
        public string AccountGuid
        {
            [ComVisible(false)]
            get { return accountGuid; }
            [ComVisible(false)]
            set { accountGuid = value; }
        }

        /// <summary>
        /// A new task starts inactive until a caller sets this to true.
        /// </summary>
        [ComVisible(false)]
        public bool Active
        {
            [ComVisible(false)]
            get { return active; }
            [ComVisible(false)]
            set { active = value; }
        }

        [ComVisible(false)]
        public bool CompressionEnabled
        {
            [ComVisible(false)]
            get { return compressionEnabled; }
            [ComVisible(false)]
            set { compressionEnabled = value; }
        }

        [ComVisible(false)]
        public bool ContinueExecuting
        {
            [ComVisible(false)]
            get { return continueExecuting; }
            [ComVisible(false)]
            set { continueExecuting = value; }
        }

        [ComVisible(false)]
        public DateTime CreationDate
        {
            [ComVisible(false)]
            get { return creationDate; }
            [ComVisible(false)]
            set { creationDate = value; }
        }

        [ComVisible(false)]
        public string DestinationId
        {
            [ComVisible(false)]
            get { return destinationId; }
            [ComVisible(false)]
            set { destinationId = value; }
        }

        /// <summary>
        /// Editing and the other state flags below are plain stored values with no side effects.
        /// Because they are public properties, they are also written to XML.
        /// </summary>
        [ComVisible(false)]
        public bool Editing
        {
            [ComVisible(false)]
            get { return editing; }
            [ComVisible(false)]
            set { editing = value; }
        }

        [ComVisible(false)]
        public bool IsNewTask
        {
            [ComVisible(false)]
            get { return isNewTask; }
            [ComVisible(false)]
            set { isNewTask = value; }
        }

        [ComVisible(false)]
        public bool LocalBackupActive
        {
            [ComVisible(false)]
            get { return localBackupActive; }
            [ComVisible(false)]
            set { localBackupActive = value; }
        }

        [ComVisible(false)]
        public string LocalBackupLocation
        {
            [ComVisible(false)]
            get { return localBackupLocation; }
            [ComVisible(false)]
            set { localBackupLocation = value; }
        }

        [ComVisible(false)]
        public string LocalBackupPath
        {
            [ComVisible(false)]
            get { return localBackupPath; }
            [ComVisible(false)]
            set { localBackupPath = value; }
        }

        /// <summary>
        /// The runtime object is whatever was last assigned, a FilePluginTaskDo by default. Its own
        /// members are serialized only if its type is registered through XmlInclude on this class.
        /// </summary>
        [ComVisible(false)]
        public AbstractPluginTaskDo PluginTask
        {
            [ComVisible(false)]
            get { return pluginTask; }
            [ComVisible(false)]
            set { pluginTask = value; }
        }

        [ComVisible(false)]
        public string PostScript
        {
            [ComVisible(false)]
            get { return postScript; }
            [ComVisible(false)]
            set { postScript = value; }
        }

        [ComVisible(false)]
        public string PreScript
        {
            [ComVisible(false)]
            get { return preScript; }
            [ComVisible(false)]
            set { preScript = value; }
        }

        /// <summary>
        /// RealScheduler works the same way as PluginTask and holds an OnceSchedulerDo until
        /// replaced. If it is set to null, no element is written, and reading that XML back
        /// restores the constructor's OnceSchedulerDo.
        /// </summary>
        [ComVisible(false)]
        public BaseSchedulerDo RealScheduler
        {
            [ComVisible(false)]
            get { return realScheduler; }
            [ComVisible(false)]
            set { realScheduler = value; }
        }
        
        [ComVisible(false)]
        public DateTime ResourcesModifiedTime
        {
            [ComVisible(false)]
            get { return resourcesModifiedTime; }
            [ComVisible(false)]
            set { resourcesModifiedTime = value; }
        }

        /// <summary>
        /// The value is stored as given with no range check, and zero is both the default and a
        /// value a caller may set.
        /// </summary>
        [ComVisible(false)]
        public int RetentionValue
        {
            [ComVisible(false)]
            get { return retentionValue; }
            [ComVisible(false)]
            set { retentionValue = value; }
        }

        /// <summary>
        /// Setting RetentionValue does not change this flag, so a caller that changes the retention
        /// must set it separately.
        /// </summary>
        [ComVisible(false)]
        public bool RetentionValueChanged
        {
            [ComVisible(false)]
            get { return retentionValueChanged; }
            [ComVisible(false)]
            set { retentionValueChanged = value; }
        }

        [ComVisible(false)]
        public bool ShowHiddenFiles
        {
            [ComVisible(false)]
            get { return showHiddenFiles; }
            [ComVisible(false)]
            set { showHiddenFiles = value; }
        }

        [ComVisible(false)]
        public bool ShutDownRequired
        {
            [ComVisible(false)]
            get { return shutDownRequired; }
            [ComVisible(false)]
            set { shutDownRequired = value; }
        }

        [ComVisible(false)]
        public bool Started
        {
            [ComVisible(false)]
            get { return started; }
            [ComVisible(false)]
            set { started = value; }
        }

        [ComVisible(false)]
        public string TaskDescription
        {
            [ComVisible(false)]
            get { return taskDescription; }
            [ComVisible(false)]
            set { taskDescription = value; }
        }

        [ComVisible(false)]
        public string TaskName
        {
            [ComVisible(false)]
            get { return taskName; }
            [ComVisible(false)]
            set { taskName = value; }
        }

        /// <summary>
        /// TotalFiles and TotalSize are set from outside; nothing here recomputes them from the
        /// plugin task.
        /// </summary>
        [ComVisible(false)]
        public long TotalFiles
        {
            [ComVisible(false)]
            get { return totalFiles; }
            [ComVisible(false)]
            set { totalFiles = value; }
        }

        [ComVisible(false)]
        public long TotalSize
        {
            [ComVisible(false)]
            get { return totalSize; }
            [ComVisible(false)]
            set { totalSize = value; }
        }

        /// <summary>
        /// WarningShown is persisted to XML, so once set to true it stays true across a save and
        /// reload until a caller clears it.
        /// </summary>
        [ComVisible(false)]
        public bool WarningShown
        {
            [ComVisible(false)]
            get { return warningShown; }
            [ComVisible(false)]
            set { warningShown = value; }
        }

        #endregion
    }
}
