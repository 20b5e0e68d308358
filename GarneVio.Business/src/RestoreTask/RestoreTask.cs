/*
 * Holds everything a restore run needs: which resources and file versions to restore, where and
 * how to restore them, the overwrite rules and filters, the local-restore source, and the pre- and
 * post-scripts with their results. The resource list is private and reached only through
 * AddResources, ClearResources and GetResources. The constructor takes the default target folder
 * from the service settings. ScriptHelper's restore overload of ProcessScriptRunResult records
 * script results back onto this object.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Alphaleonis.Win32.Filesystem;
using GarneVio.Business.Backuper.LocalTransfer;
using GarneVio.Business.ResourceModel;
using GarneVio.Business.Scripts;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.DomainObjects.Plugins;
using GarneVio.DomainObjects.Filters;
using GarneVio.Entities.Filtering;
using GarneVio.Entities.Settings;
using GarneVio.KnownObjects.Framework;
using GarneVio.Business.Common;

namespace GarneVio.Business.RestoreTask
{
    using Resources = GarneVio.Business.ResourceModel.Resources;
    /// <summary>
    /// With DataContract, only members marked DataMember take part in data-contract serialization,
    /// which includes the private resources field.
    /// </summary>
    [Serializable,
        DataContract]
    public class RestoreTask
    {
        /// <summary>
        /// GetResources hands out this same instance rather than a copy, so changes the caller
        /// makes to it change the task.
        /// </summary>
        [DataMember]
        private Resources resources;
        [DataMember]
        public FileVersion RestoreFileVersion;
        [DataMember]
        public RestoreMethod RestoreType = RestoreMethod.Default;
        [DataMember]
        public PluginRestoreMethod PluginRestoreType = PluginRestoreMethod.DiskOnly;
        [DataMember]
        public string NewDatabaseName = String.Empty;
        [DataMember]
        public IList<DirectoryInfo> LocalFolders { get; set; }
        [DataMember]
        public IList<string> LocalFolderRealNames { get; set; }
        [DataMember]
        public IList<LocalFileVersions> LocalFilesVersions { get; set; }
        [DataMember]
        public IList<string> LocalFilePaths { get; set; }
        [DataMember]
        public IList<string> LocalFileOriginalPaths { get; set; }
        [DataMember]
        public IList<ServerFile> LocalMapiResources { get; set; }
        [DataMember]
        public DateTime RestoreDate = DateTime.MinValue;
        [DataMember]
        public string LocationPath;
        /// <summary>
        /// ScriptHelper's restore overload stores the result here before checking the exit code, so
        /// a failed run is kept as well; it stays null when ExecuteScript returns null because the
        /// script text was empty.
        /// </summary>
        [DataMember]
        public ScriptRunResult PreScriptRunResult { get; set; }
        [DataMember]
        public ScriptRunResult PostScriptRunResult { get; set; }
        [DataMember]
        public string SqlServer { get; set; } 
        [DataMember]
        public PluginResourcesScopeDo PluginResourcesScope { get; set; } 
        [DataMember]
        public RestoreLocation LocationType = RestoreLocation.Default;
        [DataMember]
        public OverwriteStatus Rules = OverwriteStatus.Ask;
        [DataMember]
        public bool CalculateSize;
        [DataMember]
        public List<FilterItem> Filter = new List<FilterItem>();
        [DataMember] public DataFilterType FilterType;
        [DataMember]
        public RestoreRequestor RestoreRequestor;
        [DataMember] 
        public bool isLocalRestore;
        [DataMember]
        public LocalRestoreSource localRestoreSource;
        [DataMember]
        public string localBackupFileFullName = string.Empty;
        [DataMember]
        public string localBackupRootFullName = string.Empty;
        [DataMember]
        public string preScript;
        [DataMember]
        public string postScript;
        [DataMember]
        public string ComputerName { get; set; } 
        [DataMember]
        public bool MountVHD { get; set; }

        /// <summary>
        /// DataContractSerializer does not run this constructor or the field initializers when it
        /// deserializes, so a deserialized task holds only the values that were serialized.
        /// </summary>
        public RestoreTask()
        {
            resources = new Resources();
            // The setting is read once, when the task is created; later changes to the setting do
            // not reach tasks that already exist.
            LocationPath = KnownObjects.Framework.Singleton<ServiceSettingsEngine>.Instance.Settings.RestoreDirectory;
        }

        /// <summary>
        /// Appends each item in index order and does not skip duplicates; a null argument throws
        /// when Count is read.
        /// </summary>
        public void AddResources(Resources resourcesToRestore)
        {
            for (int i = 0; i < resourcesToRestore.Count; i++)
            {
                resources.Add(resourcesToRestore[i]);
            }
        }

        public void ClearResources()
        {
            resources.Clear();
        }

        public Resources GetResources()
        {
            return resources;
        }

        /// <summary>
        /// Replaces the contents of the existing Filter list rather than the list itself. If Filter
        /// itself is passed in, Clear empties it first, so nothing is copied back.
        /// </summary>
        public void AssignFilterPattern(IList<FilterItem> filterPattern)
        {
            Filter.Clear();
            for (int i = 0; i < filterPattern.Count; i++)
            {
                Filter.Add(filterPattern[i]);
            }
        }

        /// <summary>
        /// A null or empty list is replaced with a new List before the add, so an empty list that
        /// was supplied from outside is not the one that receives the item.
        /// </summary>
        public void AddLocalFilesVersions(LocalFileVersions versions)
        {
            if (LocalFilesVersions == null || (LocalFilesVersions != null && LocalFilesVersions.Count == 0))
                LocalFilesVersions = new List<LocalFileVersions>();
            LocalFilesVersions.Add(versions);
        }
    }
}
