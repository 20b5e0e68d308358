/*
 * Holds the settings of a file backup task and exposes them as JSON by string key through Get and
 * Set, with named actions run through Execute. The settings are the selected files and folders,
 * the include and exclude filters, mapped network drives, VSS mappings and USN journal data.
 * Working lists live in fields, and a FilePluginTaskDo holds the persisted form. Reading the
 * FilePluginTaskDo property copies the lists into it, and assigning it rebuilds the lists from it.
 * Removing mapped drives takes two steps: MarkDriveForDelete queues letters, then ApplyDelete
 * removes the matching drives or CancelDelete drops the queue.
 */
namespace GarneVio.Business.BackupPluginTasks.File
{
    using GarneVio.Business.ResourceModel;
    using GarneVio.Business.Scheduler;
    using GarneVio.DomainObjects.Filters;
    using GarneVio.DomainObjects.MapDrives;
    using GarneVio.DomainObjects.Resources;
    using GarneVio.DomainObjects.SchedultTasks;
    using GarneVio.DomainObjects.UserJournal;
    using GarneVio.Entities.Filtering;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    [Serializable]
    public class FilePluginTask : AbstractPluginTask
    {
        /// <summary>
        /// The working lists below are what Set and the actions edit. They reach filePluginTaskDo
        /// only when the FilePluginTaskDo getter is read.
        /// </summary>
        private List<FilterItem> exceptFilesFilter = new List<FilterItem>();
        /// <summary>
        /// Description, PluginId, VendorName, FailedMapDriveIndex and UsnJournalData read and write
        /// this object directly, so they skip the list copy.
        /// </summary>
        private FilePluginTaskDo filePluginTaskDo = new FilePluginTaskDo();
        private List<ClientFile> files = new List<ClientFile>();
        private List<ClientFolder> folders = new List<ClientFolder>();
        private List<FilterItem> onlyFilesFilter = new List<FilterItem>();
        private List<MapDriveInfo> mappedDrives  = new List<MapDriveInfo>();

        /// <summary>
        /// This queue is never copied into filePluginTaskDo, so it is not part of the persisted
        /// form.
        /// </summary>
        private List<string> driveLettersForRemove = new List<string>(); 

        /// <summary>
        /// Returns the stored list that matches FilterType. For any other filter type it returns a
        /// new empty list, so items added to that result are not kept.
        /// </summary>
        private List<FilterItem> Filter
        {
            get
            {
                // Reading FilterType goes through the FilePluginTaskDo getter, so every call here
                // also recopies all five working lists into the persisted object.
                switch (this.FilterType)
                {
                    case DataFilterType.ExceptFiles:
                        return this.ExceptFilesFilter;

                    case DataFilterType.OnlyFiles:
                        return this.OnlyFilesFilter;

                    default:
                        return new List<FilterItem>();
                }
            }
        }

        public sealed override string Description
        {
            get { return this.filePluginTaskDo.Description; }
            set { this.filePluginTaskDo.Description = value; }
        }
        public sealed override string PluginId
        {
            get { return this.filePluginTaskDo.PluginId; }
            set { this.filePluginTaskDo.PluginId = value; }
        }
        public sealed override string VendorName
        {
            get { return this.filePluginTaskDo.VendorName; }
            set { this.filePluginTaskDo.VendorName = value; }
        }

        protected List<FilterItem> ExceptFilesFilter
        {
            get { return this.exceptFilesFilter; }
            set { this.exceptFilesFilter = value; }
        }

        protected int FailedMapDriveIndex
        {
            get { return this.filePluginTaskDo.FailedMapDriveIndex; }
            set { this.filePluginTaskDo.FailedMapDriveIndex = value; }
        }

        /// <summary>
        /// Each read builds new DO lists from the five working lists, sets them on the same
        /// filePluginTaskDo instance and returns that instance, so callers see current edits. The
        /// setter does the reverse and replaces every working list.
        /// </summary>
        protected FilePluginTaskDo FilePluginTaskDo
        {
            get
            {
                this.filePluginTaskDo.ExceptFilesFilter = new List<GarneVio.DomainObjects.Filters.FilterItemDo>(
                    this.exceptFilesFilter.Select(t => t.GetFilterItemDo()));

                this.filePluginTaskDo.OnlyFilesFilter = new List<GarneVio.DomainObjects.Filters.FilterItemDo>(
                    this.onlyFilesFilter.Select(t => t.GetFilterItemDo()));

                this.filePluginTaskDo.Files = new List<ResourceDo>(
                    this.files.Select(t => t.GetResourceDo()));

                this.filePluginTaskDo.Folders = new List<ResourceDo>(
                    this.folders.Select(t => t.GetResourceDo()));

                this.filePluginTaskDo.MappedDrives = new List<MapDriveInfoDo>(
                    this.mappedDrives.Select(t => t.GetMapDriveDo()));

                return this.filePluginTaskDo;
            }
            set 
            {
                this.filePluginTaskDo = value;

                this.exceptFilesFilter = this.filePluginTaskDo.ExceptFilesFilter.Select(
                    filterItemDo => new FilterItem(filterItemDo)).ToList();

                this.onlyFilesFilter = this.filePluginTaskDo.OnlyFilesFilter.Select(
                    filterItemDo => new FilterItem(filterItemDo)).ToList();

                // Only the Name of each ResourceDo is passed on when the working ClientFile and
                // ClientFolder objects are rebuilt.
                this.files = this.filePluginTaskDo.Files.Select(
                    file => new ClientFile(file.Name)).ToList();

                this.folders = this.filePluginTaskDo.Folders.Select(
                    folder => new ClientFolder(folder.Name)).ToList();

                this.mappedDrives = this.filePluginTaskDo.MappedDrives.Select(
                    mappedDrive => new MapDriveInfo(mappedDrive)).ToList();
            }        
        }

        protected List<ClientFile> Files
        {
            get { return this.files; }
            set { this.files = value; }
        }

        /// <summary>
        /// This has no setter; MappedDrives changes only through Set, ApplyDelete or the
        /// FilePluginTaskDo setter.
        /// </summary>
        protected List<MapDriveInfo> MappedDrives
        {
            get { return this.mappedDrives; }
        }

        protected DataFilterType FilterType
        {
            get { return this.FilePluginTaskDo.FilterType; }
            set { this.FilePluginTaskDo.FilterType = value; }
        }

        protected List<ClientFolder> Folders
        {
            get { return this.folders; }
            set { this.folders = value; }
        }

        protected List<FilterItem> OnlyFilesFilter
        {
            get { return this.onlyFilesFilter; }
            set { this.onlyFilesFilter = value; }
        }

        protected UsnJournalDataDo UsnJournalData
        {
            get { return this.filePluginTaskDo.UsnJournalData; }
            set { this.filePluginTaskDo.UsnJournalData = value; }
        }

        /// <summary>
        /// Only files and folders are cleared. Filters, mapped drives, VSS mappings and USN data
        /// stay as they are.
        /// </summary>
        public override void ClearResources()
        {
            this.Files.Clear();
            this.Folders.Clear();
        }

        /// <summary>
        /// Dispatches a name from PluginExecutionConstants. An unknown name does nothing, and only
        /// ChangeDriveLetter reads jsonObject.
        /// </summary>
        public override void Execute(string functionName, string jsonObject)
        {
            switch (functionName)
            {
                case PluginExecutionConstants.ChangeDriveLetter:
                    this.ChangeDriveLetter(jsonObject);
                    break;

                case PluginExecutionConstants.ResetUsnJournal:
                    this.ResetUsnJournal();
                    break;

                case PluginExecutionConstants.ResetVssName:
                    this.ResetVssNames();
                    break;

                case PluginExecutionConstants.ClearVssMapping:
                    this.ClearVssMapping();
                    break;
            }
        }

        /// <summary>
        /// Serializes the value stored under a PluginPropertyConstants key and returns null for an
        /// unknown key. VssMappings and VssEnabled are read through the FilePluginTaskDo getter,
        /// which syncs the working lists first.
        /// </summary>
        public override string Get(string type)
        {
            switch (type)
            {
                case PluginPropertyConstants.ExceptFilesFilter:
                    return this.SerializeObject(this.ExceptFilesFilter);

                case PluginPropertyConstants.FilterType:
                    return this.SerializeObject(this.FilterType);

                case PluginPropertyConstants.OnlyFilesFilter:
                    return this.SerializeObject(this.OnlyFilesFilter);

                case PluginPropertyConstants.Files:
                    return this.SerializeObject(this.Files);

                case PluginPropertyConstants.Folders:
                    return this.SerializeObject(this.Folders);

                case PluginPropertyConstants.UsnJournalData:
                    return this.SerializeObject(this.UsnJournalData);

                case PluginPropertyConstants.Filter:
                    return this.SerializeObject(this.Filter);

                case PluginPropertyConstants.VssMappings:
                    return this.SerializeObject(this.FilePluginTaskDo.VssMappings);

                case PluginPropertyConstants.VssEnabled:
                    return this.SerializeObject(this.FilePluginTaskDo.VssEnabled);

                case PluginPropertyConstants.FailedMapDriveIndex:
                     return this.SerializeObject(this.FailedMapDriveIndex);

                // Returns true whatever the task's state.
                case PluginPropertyConstants.DoVssSupported:
                    return this.SerializeObject(true);

                case PluginPropertyConstants.MappedDrives:
                    return this.SerializeObject(this.MappedDrives);
            }

            return null;
        }

        public override AbstractPluginTaskDo GetPluginTaskDo()
        {
            return this.FilePluginTaskDo;
        }

        public override bool HasResources()
        {
            return this.Files.Count > 0 || this.Folders.Count > 0;
        }

        /// <summary>
        /// Unlike Get, several keys append instead of replacing. Files and Folders each add one
        /// entry from a JSON string, VssMappings adds one pair, and MappedDrives adds at most one
        /// drive. Unknown keys are ignored.
        /// </summary>
        public override void Set(string type, string jsonObject)
        {
            switch (type)
            {
                case PluginPropertyConstants.ExceptFilesFilter:
                    this.ExceptFilesFilter = this.DeserializeObject<List<FilterItem>>(jsonObject);
                    break;

                case PluginPropertyConstants.FilterType:
                    this.FilterType = this.DeserializeObject<DataFilterType>(jsonObject);
                    break;

                case PluginPropertyConstants.OnlyFilesFilter:
                    this.OnlyFilesFilter = this.DeserializeObject<List<FilterItem>>(jsonObject);
                    break;

                case PluginPropertyConstants.Files:
                    this.Files.Add(new ClientFile(this.DeserializeObject<string>(jsonObject)));
                    break;

                case PluginPropertyConstants.Folders:
                    this.Folders.Add(new ClientFolder(this.DeserializeObject<string>(jsonObject)));
                    break;

                case PluginPropertyConstants.UsnJournalData:
                    this.UsnJournalData = this.DeserializeObject<UsnJournalDataDo>(jsonObject);
                    break;

                case PluginPropertyConstants.VssMappings:
                    // The JSON must deserialize to a string KeyValuePair, and its Key and Value
                    // are added as one mapping.
                    KeyValuePair<string, string> mapping = this.DeserializeObject<KeyValuePair<string, string>>(jsonObject);
                    this.FilePluginTaskDo.VssMappings.Add(mapping.Key, mapping.Value);
                    break;
                
                case PluginPropertyConstants.FailedMapDriveIndex:
                    this.FailedMapDriveIndex = this.DeserializeObject<int>(jsonObject);
                    break;

                case PluginPropertyConstants.VssEnabled:
                    this.FilePluginTaskDo.VssEnabled = this.DeserializeObject<bool>(jsonObject);
                    break;

                case PluginPropertyConstants.MappedDrives:
                    // The drive is added only when no existing entry matches it on all four of
                    // Drive, NetworkSource, CryptedLogin and CryptedPassword. A matching entry
                    // makes the call do nothing, and DecryptDataAfterLoad runs only on a drive
                    // that is actually added.
                    var mapDrive = new MapDriveInfo(this.DeserializeObject<MapDriveInfoDo>(jsonObject));
                    if (this.MappedDrives.Count(d => d.Drive.Equals(mapDrive.Drive)
                        && d.NetworkSource.Equals(mapDrive.NetworkSource)
                        && d.CryptedLogin.Equals(mapDrive.CryptedLogin)
                        && d.CryptedPassword.Equals(mapDrive.CryptedPassword)) == 0)
                    {
                        mapDrive.DecryptDataAfterLoad();
                        this.MappedDrives.Add(mapDrive);
                    }
                    break;
            }
        }

        /// <summary>
        /// Any other DO type is ignored and leaves the state unchanged.
        /// </summary>
        public override void SetPluginTaskDo(AbstractPluginTaskDo pluginTaskDo)
        {
            if (pluginTaskDo is FilePluginTaskDo)
            {
                this.FilePluginTaskDo = (FilePluginTaskDo)pluginTaskDo;
            }
        }

        /// <summary>
        /// Expects a JSON string array with at least two elements. Elements 0 and 1 are passed, in
        /// that order, to ChangeDriveLetter on every file and every folder.
        /// </summary>
        private void ChangeDriveLetter(string jsonObject)
        {
            string[] parameters = ObjectSerializer.DeserializeObject<string[]>(jsonObject);
            this.Files.ForEach(file => file.ChangeDriveLetter(parameters[0], parameters[1]));
            this.Folders.ForEach(folder => folder.ChangeDriveLetter(parameters[0], parameters[1]));
        }

        private void ClearVssMapping()
        {
            this.FilePluginTaskDo.VssMappings.Clear();
        }

        /// <summary>
        /// Sets LastAccessTime to DateTime.MinValue and empties Volumes, so no stored journal
        /// position remains. Nothing happens when UsnJournalData is null.
        /// </summary>
        private void ResetUsnJournal()
        {
            if (this.UsnJournalData != null)
            {
                this.UsnJournalData.LastAccessTime = DateTime.MinValue;
                this.UsnJournalData.Volumes.Clear();
            }
        }

        /// <summary>
        /// Each file and folder resets its own VSS name, and the lists themselves are left
        /// unchanged.
        /// </summary>
        private void ResetVssNames()
        {
            this.Files.ForEach(file => file.ResetVssName());
            this.Folders.ForEach(folder => folder.ResetVssName());
        }

        /// <summary>
        /// Only queues the letter, and MappedDrives is untouched until ApplyDelete runs. Repeated
        /// letters are queued again.
        /// </summary>
        public void MarkDriveForDelete(string driveLetter){
            this.driveLettersForRemove.Add(driveLetter);
        }

        /// <summary>
        /// For each queued letter, removes every mapped drive whose Drive has the same first
        /// character, ignoring case: letter "z" removes a drive "Z:". Both strings must be
        /// non-empty, since index 0 is read. The queue is not emptied here.
        /// </summary>
        public void ApplyDelete()
        {
            foreach (var letter in this.driveLettersForRemove)
            {
                this.MappedDrives.RemoveAll(item => item.Drive.ToUpper()[0] == letter.ToUpper()[0]);
            }
        }

        /// <summary>
        /// Empties the queue without touching MappedDrives, and this is the only place the queue is
        /// cleared.
        /// </summary>
        public void CancelDelete(){
            this.driveLettersForRemove.Clear();
        }

    }
}
