/*
 * Describes one scheduled backup task as XmlSerializer reads it from the schedule XML: flags and
 * names, a schedule object, the resources to back up, filters and options. The XmlInclude
 * attributes register the four scheduler subclasses, so RealScheduler, typed as the abstract
 * BaseScheduler, can be read as whichever one the element's xsi:type names. Collection and object
 * properties start with fresh instances, so an element missing from the XML leaves an empty value
 * rather than null.
 */
using System;
using System.Xml.Serialization;
using GarneVio.ScheduleTask4Fromat.Code;
using GarneVio.ScheduleTask4Fromat.Filtering;
using GarneVio.ScheduleTask4Fromat.ResourceModel;
using GarneVio.ScheduleTask4Fromat.Schedulers;
using GarneVio.ScheduleTask4Fromat.UsnJournal;

namespace GarneVio.ScheduleTask4Fromat
{
    /// <summary>
    /// One backup task of the v4 Schedule.xml (ArrayOfScheduleTask/ScheduleTask), read for conversion to v5.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(Once))]
    [XmlInclude(typeof(Weekly))]
    [XmlInclude(typeof(Monthly))]
    [XmlInclude(typeof(MultipleDaily))]
    public class ScheduleTask
    {
        /// <summary>
        /// ID is kept as the string found in the XML; nothing here parses or checks it.
        /// </summary>
        public string ID { get; set; }
        public string TaskName { get; set; }
        public string TaskDescription { get; set; }
        public bool Active { get; set; }
        public bool Started { get; set; }
        public bool Editing { get; set; }
        public bool IsNewTask { get; set; }
        public bool WarningShown { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime ResourcesModifiedTime { get; set; }
        public bool CompressionEnabled { get; set; }
        public bool ContinueExecuting { get; set; }
        public bool ShowHiddenFiles { get; set; }
        public bool IsShutDownComputerChecked { get; set; }
        public bool LocalBackupActive { get; set; }
        public string LocalBackupLocation { get; set; }
        public string LocalBackupPath { get; set; }
        public string PreScript { get; set; }
        public string PostScript { get; set; }
        public int RetentionValue { get; set; }
        public bool RetentionValueChanged { get; set; }
        public long TotalFiles { get; set; }
        public long TotalSize { get; set; }

        /// <summary>
        /// Defaults to a Once scheduler, which deserialization replaces when the XML holds a
        /// scheduler element. That element's type must be one of the XmlInclude types above, or
        /// XmlSerializer throws while reading.
        /// </summary>
        public BaseScheduler RealScheduler { get; set; } = new Once();

        /// <summary>
        /// XmlArrayItem makes the serializer read each child element named ClientFile into this
        /// collection; the other resource collections below follow the same pattern.
        /// </summary>
        [XmlArrayItem(typeof(ClientFile))]
        public ClientFiles Files { get; set; } = new ClientFiles();

        [XmlArrayItem(typeof(ClientFolder))]
        public ClientFolders Folders { get; set; } = new ClientFolders();

        public DataFilterType FilterType { get; set; }
        public FilterItems ExceptFilesFilter { get; set; } = new FilterItems();
        public FilterItems OnlyFilesFilter { get; set; } = new FilterItems();
        public UsnJournalData UsnJournalData { get; set; } = new UsnJournalData();
        public bool VSSEnabled { get; set; }
        public MapDrivesInfo MappedDrives { get; set; } = new MapDrivesInfo();
        public int FailedMapDriveIndex { get; set; }

        [XmlArrayItem(typeof(ClientSQLDatabase))]
        public ClientSQLDatabases SQLDatabases { get; set; } = new ClientSQLDatabases();

        [XmlArrayItem(typeof(ClientExchangeStore))]
        public ClientExchangeStores ExchangeStores { get; set; } = new ClientExchangeStores();

        public ForceFullBackupType ForceFullBackupMethod { get; set; }
        public bool ExchangeTruncateLogs { get; set; }

        [XmlArrayItem(typeof(ClientMAPIResource))]
        public ClientMAPIResources MAPIResources { get; set; } = new ClientMAPIResources();

        [XmlArrayItem(typeof(ClientSystemstate))]
        public ClientSystemstates Systemstates { get; set; } = new ClientSystemstates();

        public PluginResourcesScope PluginResources { get; set; } = new PluginResourcesScope();
    }
}
