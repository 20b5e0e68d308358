/*
 * Holds the localized captions for the general tab, and GeneralTabUserControl creates one as its
 * DataContext. The constructor runs the private Localize, which fills the caption properties from
 * ResourceStrings.GetString by resource key. Because Localize is private, the captions are loaded
 * once per instance and change afterwards only if a caller assigns the setters.
 */
namespace GarneVio.Client.Wpf.Backup
{
    #region Namespace Declarations

    using GarneVio.Resources;

    #endregion Namespace Declarations

    public class GeneralTabUserControlViewModel
    {
        #region Public properties

        public string GeneralTabCaption { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Active { get; set; }

        public string ShutDownComputer { get; set; }

        public string LocationButtonCaption { get; set; }

        public string OnlineBackup { get; set; }

        public string OfflineBackup { get; set; }

        public string Location { get; set; }

        public string BackupType { get; set; }

        public string AddToArchive { get; set; }

        public string SetRetention { get; set; }

        public string TaskDescription { get; set; }

        public string StorageLocationOfTheBackup { get; set; }

        public string AutomaticallyRemoveSelectedBackupData { get; set; }

        public string DoNotRemoveSelectedBackupData { get; set; }

        public string Default { get; set; }

        public string OlderThan { get; set; }

        public string Days { get; set; }

        #endregion Public properties

        #region Constructor declaration

        /// <summary>
        /// Inicialization of the UserControl.
        /// </summary>
        public GeneralTabUserControlViewModel()
        {
            // Filling the captions at construction means the control can bind as soon as it sets
            // this object as DataContext.
            Localize();
        }

        #endregion Constructor declaration

        #region Private methods

        /// <summary>
        /// Each property gets the string stored under its key, so changing a caption means editing
        /// the resource entry, not this method.
        /// </summary>
        private void Localize()
        {
            GeneralTabCaption = ResourceStrings.GetString("GENERAL_TAB_TEXT");
            // The name label is read from the TASKNAMELABEL key, which differs from the property
            // name.
            Name = ResourceStrings.GetString("TASKNAMELABEL");
            Description = ResourceStrings.GetString("TASKDESCRIPTIONLABEL");
            Active = ResourceStrings.GetString("ACTIVE");
            ShutDownComputer = ResourceStrings.GetString("CBXSHUTDOWNCOMPUTER");
            // The caption for the location browse button comes from the shared BROWSEBUTTON key.
            LocationButtonCaption = ResourceStrings.GetString("BROWSEBUTTON");
            OfflineBackup = ResourceStrings.GetString("BACKUP_OFFLINE");
            OnlineBackup = ResourceStrings.GetString("BACKUP_ONLINE");
            Location = ResourceStrings.GetString("LOCALBACKUP_LOCATION");
            BackupType = ResourceStrings.GetString("LOCALBACKUP_TITLE");
            AddToArchive = ResourceStrings.GetString("LBL_ENABLE_COMPRESSION");
            // The two retention captions read the scheduler task keys for limited and unlimited
            // storage.
            AutomaticallyRemoveSelectedBackupData = ResourceStrings.GetString("SCHEDULETASKS_LIMITED_TEXT");
            DoNotRemoveSelectedBackupData = ResourceStrings.GetString("SCHEDULETASKS_UNLIMITED_TEXT");
            SetRetention = ResourceStrings.GetString("SET_RETENTION");
            TaskDescription = ResourceStrings.GetString("TASK_DESCRIPTION");
            StorageLocationOfTheBackup = ResourceStrings.GetString("STORAGE_LOCATION_OF_THE_BACKUP");
        }

        #endregion Private methods
    }
}
