/*
 * Backs up and restores Windows system state through the Volume Shadow Copy Service and keeps
 * versioned copies in plugin storage. For backup, PrepareForBackup enables the writers chosen in
 * the node tree and snapshots every volume their component files sit on. It then lists the files
 * through the snapshot devices and adds the VSS components XML, each writer's metadata XML and a
 * Systemstate.xml index of files per writer; FinishBackup must follow to report results and delete
 * the snapshot set. For restore, PrepareForRestore reads the saved index and components document
 * for a version and marks components, and FinishRestore reports status, schedules file replacement
 * at reboot and re-imports the boot store. The VssComponents property carries the live VSS session
 * from each Prepare call to its Finish call, and Delete prunes versions using per-file dates from
 * every stored index.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using Alphaleonis.Win32.Vss;
using GarneVio.Client.Shared;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.DomainObjects.Plugins;
using GarneVio.Plugins.Common.Enums;
using GarneVio.Plugins.Common.Exceptions;
using GarneVio.Plugins.Common.Implementation;
using GarneVio.Plugins.Common.Implementation.Base;
using GarneVio.Plugins.Common.Interfaces;
using Microsoft.Win32;
using System.IO;

namespace GarneVio.Plugins.Systemstate
{
    public class SystemstatePluginContext : BasePluginContext
    {
        #region Constants

        /// <summary>
        /// Name of the per-backup index that lists, for each writer, the captured files with their
        /// UTC modification dates; its stored versions are what restore and delete count as backup
        /// versions.
        /// </summary>
        public const string SystemstateXml = "Systemstate.xml";

        /// <summary>
        /// Writer Id for ASR Writer.
        /// </summary>
        public const string AsrWriterId = "BE000CBE-11FE-4426-9C58-531AA6355FC4";

        /// <summary>
        /// Writer Id for Registry Writer.
        /// </summary>
        public const string RegistryWriterId = "AFBAB4A2-367D-4D15-A586-71DBB18F8485";

        /// <summary>
        /// Writer Id for Task Scheduler Writer.
        /// </summary>
        public const string TaskSchedulerWriterId = "d61d61c8-d73a-4eee-8cdd-f6f9786b7124";

        /// <summary>
        /// Writer Id for AD Writer.
        /// </summary>
        public const string NtdsWriterId = "b2014c9e-8711-4c5c-a5a9-3cf384484757";

        /// <summary>
        /// Title of the root node, and also the name inside the folder resource that means the
        /// whole system state is selected.
        /// </summary>
        private const string RootPluginNodeName = "System state";
        /// <summary>
        /// Suffix marking a recursive entry in a FilesNotToBackup registry value;
        /// ConvertToFileDescriptors strips it before building descriptors.
        /// </summary>
        private const string RegistryValueRecursiveFlag = "/s";
        /// <summary>
        /// Opened under HKEY_LOCAL_MACHINE; EnumFilesNotToBackup casts each value under it to a
        /// string array of file specifications.
        /// </summary>
        private const string FilesNotToBackupRegistryKey = "System\\CurrentControlSet\\Control\\BackupRestore\\FilesNotToBackup";
        /// <summary>
        /// Each subkey under this HKEY_LOCAL_MACHINE key is read for its ProfileImagePath value,
        /// giving one profile folder per subkey that has one.
        /// </summary>
        private const string ProfileListRegistryKey = "Software\\Microsoft\\Windows NT\\CurrentVersion\\ProfileList";
        private const string ProfileImagePathValueName = "ProfileImagePath";
        /// <summary>
        /// Placeholder in FilesNotToBackup entries that ConvertToFileDescriptors expands once for
        /// every profile folder.
        /// </summary>
        private const string UserProfileVariableName = "%UserProfile%";
        /// <summary>
        /// Placeholder in FilesNotToBackup entries that ConvertToFileDescriptors expands once for
        /// every drive root.
        /// </summary>
        private const string AllVolumesVariableName = "%AllVolumes%";
        /// <summary>
        /// Formatted with the plugin Uid both when saving at backup and when downloading at
        /// restore, so both sides must use this same template.
        /// </summary>
        private const string BackupComponentsDocumentNameTemplate = "BackupComponentsDocument.{0}.xml";
        /// <summary>
        /// Formatted with each writer id, giving one stored metadata document per writer.
        /// </summary>
        private const string WriterMetadataDocumentNameTemplate = "WriterMetadataDocument.{0}.xml";
        /// <summary>
        /// Removed case-insensitively from writer names to build node titles, so 'Registry Writer'
        /// becomes 'Registry'.
        /// </summary>
        private const string WriterSuffix = " Writer";
        /// <summary>
        /// Formatted with the \\?\ prefix to test whether a path root is a volume GUID path rather
        /// than a drive letter root.
        /// </summary>
        private const string VolumeNamePrefixTemplate = "{0}Volume";

        // Error messages
        private const string VssComponentsSetFileRestoreStatusFailed = "Set of the file restore status for VSS components is failed.{0}{1}";

        #endregion

        #region Fields

        /// <summary>
        /// Per-writer path endings that CanBeSkipped drops from the backup list; each entry starts
        /// at the colon so it matches whatever the drive letter is.
        /// </summary>
        private IDictionary<Guid, List<string>> unusedFilesPerWriter = new Dictionary<Guid, List<string>>
            {
                {
                    new Guid(NtdsWriterId), new List<string>
                        {
                            @":\Windows\NTDS\edbtmp.log"
                        }
                },
            };

        /// <summary>
        /// Path endings dropped for every writer, matched by case-insensitive ending in the same
        /// way as the per-writer list.
        /// </summary>
        private readonly List<string> unusedFiles = new List<string>
            {
                @":\Windows\system32\CertLog\edb.log",
                @":\Windows\System32\dhcp\j50tmp.log"
            };

        #endregion

        #region Constructors

        /// <summary>
        /// Both constructors create an empty options store; values are set through SetOption and
        /// read during backup, restore and version lookup.
        /// </summary>
        public SystemstatePluginContext(IPlugin plugin, PluginResourceDo initialResourceSelection = null)
            : base(plugin, initialResourceSelection)
        {
            this.Options = new BaseOptions<SystemstatePluginOptions>();
        }

        public SystemstatePluginContext(IPlugin plugin, IStorage storage, PluginResourceDo selection = null)
            : base(plugin, storage, selection)
        {
            this.Options = new BaseOptions<SystemstatePluginOptions>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Options keyed by SystemstatePluginOptions, such as provider id, restore location and
        /// type, restore version and restore-before date.
        /// </summary>
        public IOptions<SystemstatePluginOptions> Options { get; private set; }

        /// <summary>
        /// Files chosen for restore; filled by UpdateFilesList in PrepareForRestore and read again
        /// by FinishRestore to move each file into place.
        /// </summary>
        public List<IPluginData> Files { get; private set; }

        /// <summary>
        /// Live VSS session created in PrepareForBackup or PrepareForRestore and disposed and
        /// nulled in FinishBackup or FinishRestore, so each Finish call needs its Prepare call to
        /// have run first.
        /// </summary>
        private IVssBackupComponents VssComponents { get; set; }
        /// <summary>
        /// Writers chosen for restore, filled by GetBackedUpFiles; ProcessComponents acts only on
        /// components of writers in this list.
        /// </summary>
        private IList<Guid> WritersUids { get; set; }
        /// <summary>
        /// Snapshot set id returned by StartSnapshotSet, kept so FinishBackup can delete the whole
        /// set.
        /// </summary>
        private Guid VssSnapshotSet { get; set; }
        /// <summary>
        /// Writer ids found in storage or in the saved selection that no local writer reports;
        /// cleared and rebuilt on every BuildRootNode.
        /// </summary>
        private IList<Guid> MissedWriters { get; set; }
        /// <summary>
        /// Provider passed to AddToSnapshotSet for every volume, read from options at the start of
        /// PrepareForBackup.
        /// </summary>
        private Guid CurrentVssProviderId { get; set; }

        #endregion

        #region Overrides of PluginContext

        public override string Title
        {
            get
            {
                return RootPluginNodeName;
            }
        }

        /// <summary>
        /// Backup runs only when the root node is selected and the plugin has either no
        /// configuration or an active one.
        /// </summary>
        public override bool CanBackup()
        {
            return (Plugin.Configuration == null || Plugin.Configuration.IsActive) && RootNode.IsSelected;
        }

        /// <summary>
        /// Runs the whole VSS backup sequence and returns every item to upload: the snapshot-side
        /// files, then the components document, one metadata document per writer and, last, the
        /// Systemstate.xml index; the snapshot set stays alive until FinishBackup.
        /// </summary>
        public override IList<IPluginData> PrepareForBackup()
        {
            // Provider id comes from options, with a fixed id used when no option was set.
            CurrentVssProviderId = Options.GetOption(SystemstatePluginOptions.ProviderId, new Guid("{b5946137-7b9f-4925-af80-51abd60b20d5}"));
            // BuildRootNode stored the enumerated writer list in the root tag; their ids decide
            // which writer classes are enabled below.
            var writers = RootNode.Tag as List<IVssExamineWriterMetadata>;
            var writersUids = writers.Select(item => item.WriterId).ToList();

            var impl = VssUtils.LoadImplementation();
            VssComponents = impl.CreateVssBackupComponents();
            // Order matters here: initialize, enable writer classes, set a full backup state,
            // gather metadata and set the backup context before StartSnapshotSet, because the loop
            // below adds volumes to the set it opens.
            VssComponents.InitializeForBackup(null);
            VssComponents.EnableWriterClasses(writersUids.ToArray());
            VssComponents.SetBackupState(true, true, VssBackupType.Full, false);
            VssComponents.GatherWriterMetadata();
            VssComponents.SetContext(VssSnapshotContext.Backup);
            VssSnapshotSet = VssComponents.StartSnapshotSet();

            // Exclude files
            IList<VssWMFileDescriptor> excludedFileDescriptors = new List<VssWMFileDescriptor>();

            // Map to store volume with corresponded snapshot uid
            var volumeToUid = new Dictionary<string, Guid>();

            // Backup by Writer
            IDictionary<IVssExamineWriterMetadata, List<VssWMFileDescriptor>> contentToBackup = new Dictionary<IVssExamineWriterMetadata, List<VssWMFileDescriptor>>();

            // Each component is added to the backup document; its plain, database and log
            // descriptors are grouped per writer in contentToBackup, and each new volume root
            // joins the snapshot set with its id kept in volumeToUid.
            foreach (var writerMetadata in VssComponents.WriterMetadata)
            {
                RaiseProcessLogging(null, LoggingEventType.Information, "Writer: " + writerMetadata.WriterName);
                foreach (IVssWMComponent component in writerMetadata.Components)
                {
                    RaiseProcessLogging(null, LoggingEventType.Information, "Component: " + component.ComponentName);
                    VssComponents.AddComponent(writerMetadata.InstanceId, writerMetadata.WriterId, component.Type, component.LogicalPath, component.ComponentName);

                    foreach (VssWMFileDescriptor file in component.Files)
                    {
                        AddFileDescriptor(file, writerMetadata, contentToBackup, volumeToUid);
                    }

                    foreach (VssWMFileDescriptor file in component.DatabaseFiles)
                    {
                       AddFileDescriptor(file, writerMetadata, contentToBackup, volumeToUid);
                                        
                    }

                    foreach (VssWMFileDescriptor file in component.DatabaseLogFiles)
                    {
                       AddFileDescriptor(file, writerMetadata, contentToBackup, volumeToUid);
                    }
                }

                // Collecting excluded files 
                foreach (VssWMFileDescriptor file in writerMetadata.ExcludeFiles)
                {
                    // Exclusions are collected from every writer into one list and later checked
                    // against descriptors of any writer.
                    AddFileDescriptor(file, excludedFileDescriptors);
                }

                foreach (VssWMFileDescriptor file in writerMetadata.ExcludeFromSnapshotFiles)
                {
                    AddFileDescriptor(file, excludedFileDescriptors);
                }
            }

            // Prepare for backup          
            VssComponents.PrepareForBackup();

            // DoSnapshotSet creates the shadow copies of all volumes added above; snapshot device
            // paths can only be read after it returns.
            RaiseProcessLogging(null, LoggingEventType.Information, "DoSnapshotSet");
            VssComponents.DoSnapshotSet();
            RaiseProcessLogging(null, LoggingEventType.Information, "End DoSnapshotSet");

            string srcPath;
            string fileSpec;

            // Map volume to its snapshot device
            IDictionary<string, string> volumeToSnapshotVolume = new Dictionary<string, string>();

            // Each original root, for example 'C:\', is mapped to the device object path of its
            // snapshot, which ProcessFiles uses to rewrite file paths.
            foreach (var volume in volumeToUid)
            {
                volumeToSnapshotVolume.Add(volume.Key, VssComponents.GetSnapshotProperties(volume.Value).SnapshotDeviceObject);
            }

            var result = new List<IPluginData>();

            foreach (var kvp in contentToBackup)
            {
                foreach (VssWMFileDescriptor item in kvp.Value)
                {
                    // Descriptor paths may hold environment variables, so they are expanded before
                    // files are listed on the live volume.
                    srcPath = Environment.ExpandEnvironmentVariables(item.Path);

                    fileSpec = item.FileSpecification;

                    // A bare '*' specification is widened to '*.*' before listing.
                    if (fileSpec.Equals("*", StringComparison.OrdinalIgnoreCase))
                    {
                        fileSpec = "*.*";
                    }

                    // A descriptor matching an exclusion is skipped whole; matching is done on
                    // folder and specification, not file by file.
                    if (IsFileExcluded(item, excludedFileDescriptors) == false)
                    {
                        var taskId = System.Threading.Tasks.Task.CurrentId;
                        RaiseProcessLogging(null, LoggingEventType.Information, string.Format("PrepareForBackup from ApplicationCycle, Task id : {0} , File : {1}", taskId, srcPath));

                        // Files are listed from the live path and each gets a source path on the
                        // snapshot device; ProcessFiles appends the items to result.
                        ProcessFiles(srcPath, fileSpec, item.IsRecursive, volumeToSnapshotVolume, kvp.Key.WriterId, kvp.Key.WriterName,
                                     result);
                    }
                }
            }

            // The components document is saved after DoSnapshotSet, and restore later downloads it
            // under this same plugin-Uid name.
            result.Add(GenerateXmlData(String.Format(BackupComponentsDocumentNameTemplate, Plugin.Uid), Plugin.Uid.ToString(), VssComponents.SaveAsXml()));

            foreach (var writerMetadata in VssComponents.WriterMetadata)
            {
                // Each writer's metadata XML is stored under a name made from its writer id.
                result.Add(GenerateXmlData(String.Format(WriterMetadataDocumentNameTemplate, writerMetadata.WriterId), Plugin.Uid.ToString(), writerMetadata.SaveAsXml()));
            }

            // Paths are set to their on-disk casing before the index is built, so the index
            // records the same names as the uploaded items.
            PathCorrection(result);

            // The index covers every item collected so far, including the XML documents, grouped
            // by writer id.
            string systemstateXml = GenerateSystemstateXml(result);

            // Added after the index is generated, so the index never lists itself.
            result.Add(GenerateXmlData(SystemstateXml, Plugin.Uid.ToString(), systemstateXml));
            return result;
        }

        /// <summary>
        /// Reports the outcome of each component to its writer, completes the backup, deletes the
        /// snapshot set and releases the session; it relies on VssComponents set by
        /// PrepareForBackup.
        /// </summary>
        public override void FinishBackup(bool succeeded = true)
        {
            foreach (var writerMetadata in VssComponents.WriterMetadata)
            {
                foreach (IVssWMComponent component in writerMetadata.Components)
                {
                    VssComponents.SetBackupSucceeded(
                        writerMetadata.InstanceId, 
                        writerMetadata.WriterId, 
                        component.Type, 
                        component.LogicalPath, 
                        component.ComponentName, 
                        succeeded);
                }
            }

            // Writers get their per-component results and BackupComplete before the snapshot set
            // is removed.
            VssComponents.BackupComplete();
            VssComponents.DeleteSnapshotSet(VssSnapshotSet, true);
            VssComponents.Dispose();
            // Cleared so a later call cannot reach the disposed session.
            VssComponents = null;
        }

        /// <summary>
        /// Restore needs a selection holding at least one resource, either the whole-state folder
        /// or individual writers.
        /// </summary>
        public override bool CanRestore()
        {
            return this.Selection != null && this.Selection.Items.Count > 0;
        }

        /// <summary>
        /// Resolves the version, builds the file list for the chosen writers, reloads the saved
        /// components document into a restore session and marks each chosen component for restore;
        /// the returned Files are what the caller restores.
        /// </summary>
        public override List<IPluginData> PrepareForRestore()
        {
            int version = this.GetRestoreVersion();

            // Must run before ProcessComponents because it fills WritersUids, which
            // ProcessComponents filters on.
            this.UpdateFilesList(version);

            string systemstateFile = this.Storage.DownloadFile(this.Plugin.Uid.ToString(), String.Format(BackupComponentsDocumentNameTemplate, this.Plugin.Uid), version);
            // The downloaded components document is read as UTF-16, the same encoding used when
            // reading the index.
            string xml = System.IO.File.ReadAllText(systemstateFile, Encoding.Unicode);

            var impl = VssUtils.LoadImplementation();
            VssComponents = impl.CreateVssBackupComponents();
            // The restore session is built from the saved XML, so only components recorded at
            // backup time can be marked.
            VssComponents.InitializeForRestore(xml);
            VssComponents.SetBackupState(true, true, VssBackupType.Full, false);

            VssComponents.GatherWriterMetadata();
            // Metadata and writer status are gathered before ProcessComponents walks the writer
            // components.
            VssComponents.GatherWriterStatus();

            ProcessComponents(
                (writer, component) =>
                    {
                        VssComponents.SetSelectedForRestore(writer.WriterId, component.ComponentType, component.LogicalPath, component.ComponentName, true);
                    });

            return Files;
        }

        /// <summary>
        /// Reports file restore status for the chosen components, runs PostRestore, releases the
        /// session and then, on success, places the restored files.
        /// </summary>
        public override void FinishRestore(bool succeeded = true, IList<string> skippedResourcesList = null)
        {
            ProcessComponents(
                (writer, component) =>
                    {
                        // Status is All on success and None otherwise, set for every component
                        // marked in PrepareForRestore.
                        VssComponents.SetFileRestoreStatus(writer.WriterId, component.ComponentType, component.LogicalPath, component.ComponentName, succeeded ? VssFileRestoreStatus.All : VssFileRestoreStatus.None);
                    });

            // A PostRestore failure is only logged as a warning; the session is still disposed and
            // file placement below still runs.
            try
            {
                VssComponents.PostRestore();
            }
            catch (Exception exception)
            {
                RaiseProcessLogging(null, LoggingEventType.Warning, String.Format(VssComponentsSetFileRestoreStatusFailed, Environment.NewLine, exception));
            }
            finally
            {
                VssComponents.Dispose();
                VssComponents = null;
            }

            if (succeeded)
            {
                // Restored files are expected under this folder, with drive roots stored as
                // '<letter>_Root'.
                string restoreLocation = Options.GetOption<string>(SystemstatePluginOptions.RestoreLocation);

                foreach (IPluginData file in Files)
                {
                    var localPath = file.LocalPath;
                    // Paths starting with 'Volume' and holding '\Boot\BCD' belong to the boot
                    // store; only the file named exactly BCD is imported, and other files there
                    // are neither imported nor moved.
                    if (localPath.StartsWith("Volume") && localPath.Contains(@"\Boot\BCD"))
                    {
                        if (Path.GetFileName(localPath).Equals(@"BCD"))
                        {
                            var filePath = Path.Combine(restoreLocation, file.LocalPath);
                            // A failed import throws and ends the loop, so files after it are not
                            // scheduled.
                            if(!BcdStore.ImportStore(filePath))
                                throw new ApplicationException(string.Format("Failed to restore BCD file {0}", filePath));
                        }
                    }
                    else
                    {
                        // Each other file is scheduled to replace its original at next reboot; for
                        // example 'C:\Windows\x.dat' is taken from '<restore
                        // location>\C_Root\Windows\x.dat'.
                        Win32Native.MoveFileEx(Path.Combine(restoreLocation, localPath.Replace(@":\", @"_Root\")), localPath, Win32Native.MoveFileFlags.MovefileDelayUntilReboot | Win32Native.MoveFileFlags.MovefileReplaceExisting);
                    }
                }

                // A reboot request is raised only when restoring to the original location.
                var restoreLocationType = Options.GetOption<RestoreLocationType>(SystemstatePluginOptions.RestoreLocationType);

                if (restoreLocationType == RestoreLocationType.Original)
                {
                    RaiseRebootRequired();
                }
            }
        }

        
        /// <summary>
        /// Deletion uses the same rule as restore: a selection with at least one item.
        /// </summary>
        public override bool CanDelete()
        {
            return Selection != null && Selection.Items.Count > 0;
        }

        /// <summary>
        /// Removes one version, or all versions before a date, of the stored system state; the
        /// plugin folder goes when every version would go, otherwise each chosen index version is
        /// removed with file versions no kept version still uses.
        /// </summary>
        public override void Delete(int version = -1, DateTime? beforeDate = null, bool keepLatest = false)
        {
            // Map from index version number to that version's Systemstate.xml content.
            Dictionary<int, string> versionsInfo = this.Storage.GetAllFileVersionsContent(this.Plugin.Uid.ToString(), SystemstateXml);

            // If deletion range is greater than range of available versions.
            if ((versionsInfo.Count == 1 && versionsInfo.First().Key == version) || 
                (beforeDate == DateTime.MaxValue && keepLatest == false))
            {
                // Whole-folder removal happens when the only stored version is the one asked for,
                // or when DateTime.MaxValue is given without keepLatest.
                this.RaiseProcessLogging(this.RootNode, LoggingEventType.Information, "Deleting system state folder");
                this.Storage.DeleteFolder(this.Plugin.Uid.ToString());
            }
            else
            {
                // Built before any deletion so each Delete call can compare dates across all
                // versions.
                Dictionary<string, List<DateTime>> mapFileToVersions = this.LoadSystemstateXmlVersionsToMap(versionsInfo);

                this.RaiseProcessLogging(this.RootNode, LoggingEventType.Information, "Collecting data");
                // Either the versions stored before beforeDate or just the given version number.
                IList<int> versionsToDelete = this.GetVersionsToDelete(beforeDate, version);

                if (keepLatest && versionsToDelete.Count > 0)
                {
                    // keepLatest spares the last entry of the list; for [1,2,3] only 1 and 2 stay
                    // marked for deletion.
                    versionsToDelete.Remove(versionsToDelete.Last());
                }

                // If deletion range is greater than range of available versions.
                if (versionsInfo.Count() == versionsToDelete.Count())
                {
                    // When the list covers every stored version the folder is dropped instead of
                    // deleting version by version.
                    this.RaiseProcessLogging(this.RootNode, LoggingEventType.Information, "Deleting system state folder");
                    this.Storage.DeleteFolder(this.Plugin.Uid.ToString());
                }
                else
                {
                    // The list is walked from its end backward, and each call gets the full
                    // versionsToDelete so dates shared only with other deleted versions are freed
                    // too.
                    foreach (int key in versionsToDelete.Reverse())
                    {
                        this.RaiseProcessLogging(this.RootNode, LoggingEventType.Information, string.Format("System state deletion. Processing {0} version", key));
                        this.Delete(mapFileToVersions, key, versionsToDelete);
                    }

                    // The index is reread after the deletions, and DeleteGarbage gets the file map
                    // of the remaining versions.
                    versionsInfo = this.Storage.GetAllFileVersionsContent(this.Plugin.Uid.ToString(), SystemstateXml);
                    mapFileToVersions = this.LoadSystemstateXmlVersionsToMap(versionsInfo);

                    this.RaiseProcessLogging(this.RootNode, LoggingEventType.Information, "System state deletion. Removing garbage");
                    this.Storage.DeleteGarbage(this.Plugin.Uid.ToString(), mapFileToVersions);
                    
                    mapFileToVersions = this.LoadSystemstateXmlVersionsToMap(versionsInfo);

                    // When no remaining version lists any file the plugin folder is removed.
                    if (!mapFileToVersions.Any())
                    {
                        this.Storage.DeleteFolder(this.Plugin.Uid.ToString());
                    }
                }
            }

            this.RaiseProcessLogging(this.RootNode, LoggingEventType.Information, "System state deletion. Removing garbage");
        }

        /// <summary>
        /// Retention reset is always allowed and works on the whole plugin folder.
        /// </summary>
        public override bool CanResetRetention()
        {
            return true;
        }

        public override List<IPluginData> PrepareForResetRetention(string path = null)
        {
            var folderCollection = new List<IPluginData>();
            // The single item is the folder named by the plugin Uid, which holds every stored file
            // and document.
            folderCollection.Add(new FolderPluginData { LocalPath = Plugin.Uid.ToString() });
            return folderCollection;
        }

        /// <summary>
        /// Turns the node tree into a stored selection: the whole-state folder when the root is
        /// selected, otherwise one file resource '\&lt;writer id&gt;' per selected writer plus each
        /// unselected writer it depends on; returns null when nothing is selected.
        /// </summary>
        public override PluginResourceDo GetResourceSelection()
        {
            PluginResourceDo resourceDo = null;

            if (RootNode.IsSelected)
            {
                resourceDo = new PluginResourceDo(this.Plugin.Uid);
                resourceDo.Items.Add(new FolderResource(Path.DirectorySeparatorChar + RootPluginNodeName, RootPluginNodeName));
            }
            else if (RootNode.State == PluginNodeState.Partial)
            {
                resourceDo = new PluginResourceDo(this.Plugin.Uid);

                // Node tags hold the writer metadata, whose id becomes the resource data.
                foreach (IPluginNode node in RootNode.Children)
                {
                    if (node.IsSelected)
                    {
                        resourceDo.Items.Add(new FileResource(Path.DirectorySeparatorChar + ((IVssExamineWriterMetadata)node.Tag).WriterId.ToString(), node.Title));
                        // Dependencies come from UpdateNodeDependencies, so choosing the task
                        // scheduler writer also stores the registry writer when that one is not
                        // selected itself.
                        foreach (IPluginNode dependentNode in node.Dependencies)
                        {
                            if (!dependentNode.IsSelected)
                            {
                                resourceDo.Items.Add(new FileResource(@"\" + ((IVssExamineWriterMetadata)dependentNode.Tag).WriterId, dependentNode.Title));
                            }
                        }
                    }
                }
            }

            return resourceDo;
        }

        /// <summary>
        /// Maps an option from any enum to SystemstatePluginOptions by member name; a name with no
        /// match throws OptionIsMissedException.
        /// </summary>
        public override void SetOption<TOption, TValue>(TOption option, TValue value)
        {
            SystemstatePluginOptions systemstateOption;

            // Parsing goes through the name, so an option of another enum type works when a member
            // of the same name exists here.
            if (Enum.TryParse(option.ToString(), out systemstateOption))
            {
                ((BaseOptions<SystemstatePluginOptions>)this.Options).SetOption(systemstateOption, value);
            }
            else
            {
                throw new OptionIsMissedException(option.GetType(), option.ToString());
            }
        }

        #endregion

        /// <summary>
        /// Builds the writer tree: in backup mode one child per local system writer, in restore
        /// mode one child per writer folder in storage or per writer in the saved selection; the
        /// writer list goes into the root tag for PrepareForBackup.
        /// </summary>
        protected override RootPluginNode BuildRootNode()
        {
            RootPluginNode rootNode = new RootPluginNode(this, RootPluginNodeName, true);

            // Reformatting list of missed writers ids
            if (MissedWriters != null)
            {
                // MissedWriters is emptied on each build so ids from an earlier tree do not
                // remain.
                MissedWriters.Clear();
            }
            else
            {
                MissedWriters = new List<Guid>(0);
            }

            // EnumWriters runs a short VSS metadata session; the result is materialised so it can
            // be searched repeatedly and kept in the tag.
            var writers = new List<IVssExamineWriterMetadata>(EnumWriters());

            if (this.Mode == PluginMode.Backup)
            {
                foreach (IVssExamineWriterMetadata writerItem in writers)
                {
                    // Backup nodes get a title without the ' Writer' suffix and start unselected.
                    IPluginNode pluginNode = new SimplePluginNode(RemoveWriterSuffix(writerItem.WriterName), false, PluginNodeState.Unselected, rootNode);
                    rootNode.Children.Add(pluginNode);
                }
            }
            else
            {
                // Restore nodes live under '<plugin Uid>\' in storage.
                rootNode.RemotePath = Plugin.Uid.ToString() + Path.DirectorySeparatorChar;

                if (this.Selection == null)
                {
                    // Storage folders whose names are not GUIDs are skipped, and GUIDs with no
                    // local writer are recorded in MissedWriters.
                    foreach (var item in Storage.GetDirectories(rootNode.RemotePath))
                    {
                        Guid guid;
                        if (!Guid.TryParse(item, out guid)) continue;

                        // SingleOrDefault throws if two local writers report the same id.
                        IVssExamineWriterMetadata writerMetadata = writers.SingleOrDefault(node => node.WriterId.Equals(guid));

                        if (writerMetadata != null)
                        {
                            IPluginNode pluginNode = new SimplePluginNode(RemoveWriterSuffix(writerMetadata.WriterName), true, PluginNodeState.Unselected, rootNode);
                            pluginNode.Tag = writerMetadata;
                            pluginNode.RemotePath = rootNode.RemotePath + writerMetadata.WriterId + Path.DirectorySeparatorChar;
                            rootNode.Children.Add(pluginNode);
                        }
                        else
                        {
                            MissedWriters.Add(guid);
                        }
                    }

                    // Dependencies are linked only after all children exist, since both writers
                    // must be found among them.
                    UpdateNodeDependencies(rootNode);
                }
                else
                {
                    // Restore UI. Root node is invoked.
                    foreach (BaseResourceDo resource in Selection.Items)
                    {
                        // The whole-state folder resource puts the root node into the selected
                        // state.
                        if (resource is FolderResource && resource.Data.Equals(@"\" + RootPluginNodeName, StringComparison.OrdinalIgnoreCase))
                        {
                            rootNode.ChangeState(PluginNodeState.Selected, true);
                        }
                        else if (resource is FileResource)
                        {
                            Guid guid;
                            // Data has the form '\<writer id>', so the leading separator is
                            // dropped before parsing.
                            if (!Guid.TryParse(resource.Data.Substring(1), out guid)) continue;

                            IVssExamineWriterMetadata writerMetadata = writers.SingleOrDefault(node => node.WriterId.Equals(guid));

                            if (writerMetadata != null)
                            {
                                IPluginNode pluginNode = new SimplePluginNode(RemoveWriterSuffix(writerMetadata.WriterName), true, PluginNodeState.Selected, rootNode);
                                pluginNode.Tag = writerMetadata;
                                pluginNode.RemotePath = rootNode.RemotePath + writerMetadata.WriterId + Path.DirectorySeparatorChar;
                                rootNode.Children.Add(pluginNode);
                            }
                            else
                            {
                                MissedWriters.Add(guid);
                            }
                        }
                    }

                    UpdateNodeDependencies(rootNode);
                }
            }

            // PrepareForBackup reads this list back as the writers to enable.
            rootNode.Tag = writers;

            // A backup with a stored selection selects the whole root, whatever that selection
            // holds.
            if (Selection != null && this.Mode == PluginMode.Backup)
            {
                rootNode.ChangeState(PluginNodeState.Selected, true);
            }

            return rootNode;
        }

        #region Private Methods

        /// <summary>
        /// Rewrites each item's LocalPath with the casing found on disk, except ASR writer items; a
        /// failure leaves the path unchanged and is only logged.
        /// </summary>
        private void PathCorrection(IEnumerable<IPluginData> result)
        {
            foreach (IPluginData item in result)
            {
                if (item.WriterId.ToString().Equals(AsrWriterId, StringComparison.OrdinalIgnoreCase)) continue;

                try
                {
                    item.LocalPath = PathHelper.GetCaseSensitivePath(item.LocalPath);
                }
                catch (Exception)
                {
                    RaiseProcessLogging(null, LoggingEventType.Information, string.Format("Get Exact Path: '{0}', WriterName: '{1}', WriterId: '{2}'", item.LocalPath, item.WriterName, item.WriterId));
                }
            }
        }

        /// <summary>
        /// Makes the task scheduler node depend on the registry node when both are present, so
        /// GetResourceSelection stores the registry writer with it.
        /// </summary>
        private void UpdateNodeDependencies(IPluginNode pluginNode)
        {
            IPluginNode taskSchedulerNode = this.FindNodeById(
                pluginNode.Children, new Guid(TaskSchedulerWriterId));

            if (taskSchedulerNode != null)
            {
                IPluginNode registryNode = this.FindNodeById(pluginNode.Children, new Guid(RegistryWriterId));

                if (registryNode != null)
                {
                    taskSchedulerNode.Dependencies.Add(registryNode);
                }
            }
        }

        /// <summary>
        /// Returns the child whose tagged writer id matches, or null when none does.
        /// </summary>
        private IPluginNode FindNodeById(IEnumerable<IPluginNode> list, Guid id)
        {
            return list.FirstOrDefault(node => ((IVssExamineWriterMetadata)node.Tag).WriterId.Equals(id));
        }

        /// <summary>
        /// Deletes one index version and the stored file copies only it needs: for each file, the
        /// date at position version-1 is deleted when no version outside versionsToDelete has that
        /// date. Example: dates [d1,d1,d2] and deleting version 1 keeps d1 because version 2 still
        /// uses it.
        /// </summary>
        private void Delete(Dictionary<string, List<DateTime>> mapFileToVersions, int version, IList<int> versionsToDelete)
        {
            var datesToDelete = new Dictionary<string, DateTime>();

            foreach (KeyValuePair<string, List<DateTime>> item in mapFileToVersions)
            {
                // Relies on list position version-1 holding that version's date for the file.
                DateTime modDateToDelete = item.Value[version - 1];
                bool versionsExist = item.Value.Where((date, index) => modDateToDelete == date && !versionsToDelete.Contains(index + 1)).Any();
                
                if (!versionsExist)
                {
                    datesToDelete.Add(item.Key, modDateToDelete);
                }
            }

            this.Storage.DeleteFile(this.Plugin.Uid.ToString(), SystemstateXml, version);
            this.Storage.DeleteVersions(datesToDelete);
        }

        /// <summary>
        /// Maps each file's storage path to its modification dates across versions, in the
        /// dictionary order of versions. Keys look like '&lt;plugin Uid&gt;\&lt;writer
        /// id&gt;\C_Root\Windows\x.dat'; writers with an empty id get no writer folder.
        /// </summary>
        private Dictionary<string, List<DateTime>> LoadSystemstateXmlVersionsToMap(Dictionary<int, string> source)
        {
            var result = new Dictionary<string, List<DateTime>>();

            foreach (KeyValuePair<int, string> item in source)
            {
                IList<WriterContext> systemstateFiles = this.LoadSystemstateXml(item.Value);

                foreach (WriterContext writer in systemstateFiles)
                {
                    foreach (WriterContextFileInfo file in writer.Files)
                    {
                        string writerFolder = string.Empty;

                        if (!writer.WriterId.Equals(Guid.Empty))
                        {
                            writerFolder = writer.WriterId.ToString() + Path.DirectorySeparatorChar;
                        }

                        // Drive roots become '<letter>_Root\', the same form FinishRestore uses
                        // when placing files.
                        string filePathKey = this.Plugin.Uid.ToString() + Path.DirectorySeparatorChar + writerFolder + file.Name.Replace(@":\", @"_Root\");

                        if (!result.ContainsKey(filePathKey))
                        {
                            result.Add(filePathKey, new List<DateTime>());
                        }

                        result[filePathKey].Add(file.ModificationDate);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A date selects the versions storage reports before it; otherwise only the given version
        /// is used.
        /// </summary>
        private IList<int> GetVersionsToDelete(DateTime? beforeDate, int specificVersion)
        {
            return beforeDate.HasValue ?
                this.Storage.GetVersionsBeforeDate(this.Plugin.Uid.ToString(), SystemstateXml, beforeDate.Value) :
                new List<int> { specificVersion };
        }

        /// <summary>
        /// Excluded when its path equals an exclusion path, or contains it and the exclusion is
        /// recursive, and the exclusion spec is '*.*' or equals its spec. Example: a recursive
        /// 'C:\Logs' with '*.*' excludes 'C:\Logs\Old' with any spec.
        /// </summary>
        private bool IsFileExcluded(VssWMFileDescriptor file, IList<VssWMFileDescriptor> contentToSkip)
        {
            bool result = false;

            foreach (VssWMFileDescriptor descriptor in contentToSkip)
            {
                // Skip files to exclude 
                if ((file.Path.Contains(descriptor.Path) && descriptor.IsRecursive) || file.Path.Equals(descriptor.Path, StringComparison.OrdinalIgnoreCase))
                {
                    if (descriptor.FileSpecification.Equals("*.*") || file.FileSpecification.Equals(descriptor.FileSpecification,StringComparison.OrdinalIgnoreCase))
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Lists matching files in one folder and, when recursive, in every subfolder, adding one
        /// item per file CanBeSkipped does not drop; each path's first matching volume root is
        /// replaced by the snapshot device path so content is read from the shadow copy.
        /// </summary>
        private void ProcessFiles(string path, string fileSpecification, bool isRecursive, IDictionary<string, string> volumeToSnapshotVolume, Guid writerId, string writerName, List<IPluginData> systemStateLocalDataList)
        {
            IList<string> files = Directory.GetFiles(path, fileSpecification);

            foreach (var file in files)
            {
                var localPath = file;

                foreach (var kvp in volumeToSnapshotVolume)
                {
                    // Example: 'C:\Windows\x.dat' with key 'C:\' and device '<device>' becomes
                    // '<device>\Windows\x.dat'; only the first matching key is applied.
                    var keyIndex = localPath.IndexOf(kvp.Key, StringComparison.OrdinalIgnoreCase);
                    if (keyIndex >= 0)
                    {
                        localPath = localPath.Substring(0, keyIndex) + kvp.Value + Path.DirectorySeparatorChar + localPath.Substring(keyIndex + kvp.Key.Length);
                        break;
                    }
                }

                // Arguments are the live path with any '\\?\' prefix removed, the remote folder
                // '<plugin Uid>\<writer id>' and the snapshot path.
                var systemStateLocalData = new LocalFilePluginData(
                    file.Replace("\\\\?\\", ""),
                    Path.Combine(Plugin.Uid.ToString(), writerId.ToString()),
                    localPath)
                    {
                        WriterId = writerId,
                        WriterName = writerName,
                    };

                if (!CanBeSkipped(systemStateLocalData))
                {
                    systemStateLocalDataList.Add(systemStateLocalData);
                }
            }

            if (isRecursive)
            {
                IList<string> subFolders = Directory.GetDirectories(path);

                foreach (var subFolder in subFolders)
                {
                    // Recursion passes true so every deeper level is walked as well.
                    ProcessFiles(System.IO.Path.Combine(path, subFolder), fileSpecification, true, volumeToSnapshotVolume, writerId, writerName, systemStateLocalDataList);
                }
            }
        }

        /// <summary>
        /// Checks that provided local path is listed in unused map.
        /// </summary>
        private bool CanBeSkipped(LocalFilePluginData systemStateLocalData)
        {
            // Matching is by case-insensitive path ending, so the leading colon in each entry lets
            // any drive letter match.
            bool result = false;

            if (unusedFilesPerWriter.ContainsKey(systemStateLocalData.WriterId) == true)
            {
                foreach (var unusedPath in unusedFilesPerWriter[systemStateLocalData.WriterId])
                {
                    if (systemStateLocalData.LocalPath.ToLower().EndsWith(unusedPath.ToLower()))
                    {
                        result = true;
                        break;
                    }
                }
            }

            // The global list is checked too, including for writers that have no entry of their
            // own.
            foreach (string unusedPath in unusedFiles)
            {
                if (systemStateLocalData.LocalPath.ToLower().EndsWith(unusedPath.ToLower()))
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Opens a separate short VSS session only to read writer metadata and yields writers whose
        /// usage is bootable system state or system service; the session is aborted and disposed
        /// once enumeration runs to its end.
        /// </summary>
        private IEnumerable<IVssExamineWriterMetadata> EnumWriters()
        {
            var vssImplementation = VssUtils.LoadImplementation();

            using (var vssComponents = vssImplementation.CreateVssBackupComponents())
            {
                vssComponents.InitializeForBackup(null);
                vssComponents.GatherWriterMetadata();

                foreach (var writerMetadata in vssComponents.WriterMetadata)
                {
                    if (writerMetadata.Usage == VssUsageType.BootableSystemState || writerMetadata.Usage == VssUsageType.SystemService)
                    {
                        yield return writerMetadata;
                    }
                }

                vssComponents.AbortBackup();
            }
        }

        private IEnumerable<string> EnumFilesNotToBackup()
        {
            // Yields nothing when the key is absent; each value is cast to a string array, so
            // values must be multi-string.
            var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(FilesNotToBackupRegistryKey);
            if (key != null)
            {
                foreach (var valueName in key.GetValueNames())
                {
                    var value = key.GetValue(valueName);

                    if (value == null) continue;

                    var filesToSkip = (string[])value;

                    foreach (var filename in filesToSkip)
                    {
                        yield return filename;
                    }
                }
            }
        }

        private IEnumerable<string> EnumUserProfilesImagePath()
        {
            // Yields each profile's ProfileImagePath as stored, which can still hold environment
            // variables.
            var profileListKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ProfileListRegistryKey);

            if (profileListKey != null)
            {
                foreach (var profileKeyName in profileListKey.GetSubKeyNames())
                {
                    var profileKey = profileListKey.OpenSubKey(profileKeyName);

                    if (profileKey == null) continue;

                    var userImagePath = profileKey.GetValue(ProfileImagePathValueName);

                    if (userImagePath == null) continue;

                    yield return (string)userImagePath;
                }
            }
        }

        /// <summary>
        /// Calls processor for each component of each writer present both in the loaded session and
        /// in WritersUids; a failure on one component is logged as an error and the walk goes on.
        /// </summary>
        private void ProcessComponents(Action<IVssExamineWriterMetadata, IVssComponent> processor)
        {
            foreach (var vssWriterComponent in VssComponents.WriterComponents)
            {
                foreach (var vssExamineWriterMetadata in this.VssComponents.WriterMetadata)
                {
                    if (vssWriterComponent.WriterId != vssExamineWriterMetadata.WriterId || !this.WritersUids.Contains(vssWriterComponent.WriterId)) 
                        continue;

                    foreach (IVssComponent component in vssWriterComponent.Components)
                    {
                        if (processor != null)
                        {
                            try
                            {
                                processor(vssExamineWriterMetadata, component);
                            }
                            catch(Exception ex)
                            {
                                var message = string.Format("ProcessComponents is failed for component '{1}' of writer '{2}'.{0}Exception:{0}{3}", Environment.NewLine, 
                                    component.ComponentName,
                                    vssExamineWriterMetadata.WriterName,
                                    ex);

                                RaiseProcessLogging(null, LoggingEventType.Error, message);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records a backup descriptor under its writer and, when the descriptor's volume root is
        /// new, adds that volume to the snapshot set and stores its snapshot id under the root.
        /// </summary>
        private void AddFileDescriptor(VssWMFileDescriptor file, IVssExamineWriterMetadata writerMetadata, IDictionary<IVssExamineWriterMetadata, List<VssWMFileDescriptor>> contentToBackup, IDictionary<string, Guid> snapshots)
        {
            if (!contentToBackup.Keys.Contains(writerMetadata))
            {
                contentToBackup.Add(writerMetadata, new List<VssWMFileDescriptor>());
            }

            contentToBackup[writerMetadata].Add(file);

            // Example: '%SystemRoot%\System32\config' expands and gives root 'C:\'; drive roots
            // are upper-cased so 'c:\' and 'C:\' share one snapshot.
            string rootPath = Path.GetPathRoot(Environment.ExpandEnvironmentVariables(file.Path));

            // Logical disk root should be upper-cased, except volume path.
            if (!rootPath.StartsWith(String.Format(VolumeNamePrefixTemplate, @"\\?\"), StringComparison.OrdinalIgnoreCase))
            {
                rootPath = rootPath.ToUpper();
            }

            if (!snapshots.ContainsKey(rootPath))
            {
                RaiseProcessLogging(null, LoggingEventType.Information, string.Format("Process volume '{0}'", rootPath));

                var logicalDrives = new List<string>();

                // A volume GUID path is resolved to its mount points, and only those that are
                // whole drive roots are kept.
                if (rootPath.StartsWith(String.Format(VolumeNamePrefixTemplate, @"\\?\"), StringComparison.OrdinalIgnoreCase))
                {
                    IList<string> volumePathNames = Win32Helper.GetVolumePathNames(rootPath);

                    if (volumePathNames.Count > 0)
                    {
                        // Only drive roots are taken, e.g. paths like @"C:\ClusterStorage\Volume1" are filtered out.
                        logicalDrives.AddRange(volumePathNames.Where(path => Path.GetPathRoot(path).Equals(path, StringComparison.OrdinalIgnoreCase)));
                    }
                }

                if (logicalDrives.Count > 0)
                {
                    RaiseProcessLogging(
                        null,
                        LoggingEventType.Information,
                        string.Format("Volume '{1}' assigned as logical drive(s):{0}{2}", Environment.NewLine, rootPath, string.Join(";", logicalDrives)));
                }

                string volumeToAdd = rootPath;
                Guid volumeID = Guid.Empty;

                // If a drive letter of this volume already has a snapshot its id is reused;
                // otherwise the first drive letter is added instead of the GUID path.
                if (logicalDrives.Count > 0)
                {
                    foreach (var drive in logicalDrives)
                    {
                        if (snapshots.Keys.Contains(drive))
                        {
                            volumeID = snapshots[drive];
                            break;
                        }
                    }

                    if (volumeID == Guid.Empty)
                    {
                        volumeToAdd = logicalDrives[0];
                    }
                }

                // On failure the error is logged and the root is not recorded, so a later
                // descriptor on that root tries again and ProcessFiles leaves its paths
                // unrewritten.
                if (volumeID == Guid.Empty)
                {
                    try
                    {
                        volumeID = VssComponents.AddToSnapshotSet(volumeToAdd, CurrentVssProviderId);
                    }
                    catch (Exception exc)
                    {
                        RaiseProcessLogging(
                            null,
                            LoggingEventType.Error,
                            string.Format("Adding volume '{1}' to snapshot set is failed.{0}Exception:{0}{2}", Environment.NewLine, rootPath, exc));

                        return;
                    }
                }

                RaiseProcessLogging(
                    null,
                    LoggingEventType.Information,
                    string.Format("Volume '{0}' added with UID '{1}'", rootPath, volumeID));

                // The key is rootPath even when a drive letter was added, so a GUID-path root maps
                // to the same id as its drive.
                snapshots.Add(rootPath, volumeID);
            }
        }

        /// <summary>
        /// Adds an exclusion unless an equal one, per FileDescriptorComparer, is already in the
        /// list.
        /// </summary>
        private void AddFileDescriptor(VssWMFileDescriptor file, IList<VssWMFileDescriptor> filesList)
        {
            if (!filesList.Contains(file, new FileDescriptorComparer()))
            {
                filesList.Add(file);
            }
        }

        /// <summary>
        /// Turns one FilesNotToBackup entry into descriptors: a trailing '/s' marks it recursive,
        /// %UserProfile% yields one per profile folder, %AllVolumes% one per drive root, and
        /// anything else one after variable expansion. Example: 'C:\Temp\* /s' gives path
        /// 'C:\Temp', spec '*', recursive.
        /// </summary>
        private List<VssWMFileDescriptor> ConvertToFileDescriptors(string registryValue)
        {
            bool isRecursive = registryValue.EndsWith(RegistryValueRecursiveFlag, StringComparison.OrdinalIgnoreCase);

            var fullPath = isRecursive ? registryValue.Replace(RegistryValueRecursiveFlag, string.Empty).TrimEnd() : registryValue;

            var fileDescriptors = new List<VssWMFileDescriptor>();

            if (fullPath.Contains(UserProfileVariableName))
            {
                fileDescriptors.AddRange(EnumUserProfilesImagePath()
                    .Select(item => ConvertToFileDescriptor(Environment.ExpandEnvironmentVariables(fullPath.Replace(UserProfileVariableName, item)), isRecursive)));
            }
            else if (fullPath.Contains(AllVolumesVariableName))
            {
                fileDescriptors.AddRange(
                    System.IO.DriveInfo.GetDrives().Select(item => ConvertToFileDescriptor(fullPath.Replace(AllVolumesVariableName, item.RootDirectory.Name), isRecursive)));
            }
            else
            {
                fileDescriptors.Add(ConvertToFileDescriptor(Environment.ExpandEnvironmentVariables(fullPath), isRecursive));
            }

            return fileDescriptors; 
        }

        /// <summary>
        /// Splits the path into folder and file name; the name becomes the file specification.
        /// </summary>
        private VssWMFileDescriptor ConvertToFileDescriptor(string expandedFullPath, bool isRecursive)
        {
            var path = System.IO.Path.GetDirectoryName(expandedFullPath);
            var fileName = System.IO.Path.GetFileName(expandedFullPath);

            return new VssWMFileDescriptor(null, VssFileSpecificationBackupType.None, fileName, path, isRecursive);
        }

        /// <summary>
        /// Groups items by writer id into WriterContext entries holding LocalPath and UTC
        /// LastWriteTime, then serialises the list as the index.
        /// </summary>
        private string GenerateSystemstateXml(IEnumerable<IPluginData> systemstateFiles)
        { 
            Dictionary<Guid, WriterContext> writers = new Dictionary<Guid, WriterContext>();

            foreach (IPluginData file in systemstateFiles)
            {
                if (!writers.ContainsKey(file.WriterId))
                { 
                    WriterContext writer = new WriterContext(file.WriterId, file.WriterName);
                    writers.Add(file.WriterId, writer);
                }
                
                writers[file.WriterId].Files.Add(new WriterContextFileInfo(file.LocalPath, file.LastWriteTime.ToUniversalTime()));
            }

            var serializer = new DocumentSerializer<List<WriterContext>>();
            return serializer.SerializeObject(writers.Values.ToList());
        }

        /// <summary>
        /// Reads index content back into writer contexts.
        /// </summary>
        private IList<WriterContext> LoadSystemstateXml(string content)
        {
            var serializer = new DocumentSerializer<List<WriterContext>>(null, true);
            return serializer.DeserializeObject(content);
        }

        private string RemoveWriterSuffix(string writerName)
        {
            return Regex.Replace(writerName, WriterSuffix, string.Empty, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Replaces Files with the files of the chosen writers in the given version; -1 is passed
        /// on to storage unchanged.
        /// </summary>
        private void UpdateFilesList(int version = -1)
        {
            if (Files != null)
            {
                if (Files.Count > 0)
                {
                    Files.Clear();
                }
            }

            this.Files = this.GetBackedUpFiles(version);
        }

        /// <summary>
        /// Downloads the index for the version and fills WritersUids: every non-empty writer id
        /// when the selection is the single whole-state folder, otherwise each id parsed from
        /// '\&lt;writer id&gt;' resources. Returns one item per file of those writers with remote
        /// folder '&lt;plugin Uid&gt;\&lt;writer id&gt;' and an empty local path.
        /// </summary>
        private List<IPluginData> GetBackedUpFiles(int version)
        {
            string systemstateFile = this.Storage.DownloadFile(this.Plugin.Uid.ToString(), SystemstateXml, version);
            IList<WriterContext> systemstateFiles = this.LoadSystemstateXml(System.IO.File.ReadAllText(systemstateFile, Encoding.Unicode));

            this.WritersUids = new List<Guid>();

            // Entries with an empty writer id are left out here, so their files are not restored
            // in whole-state mode.
            if (this.Selection.Items.Count == 1 && this.Selection.Items[0] is FolderResource)
            {
                foreach (WriterContext writerContext in systemstateFiles)
                {
                    if (writerContext.WriterId != Guid.Empty)
                    {
                        this.WritersUids.Add(writerContext.WriterId);
                    }
                }
            }
            else
            {
                foreach (var pluginResource in this.Selection.Items)
                {
                    Guid guid;
                    if (Guid.TryParse(pluginResource.Data.Substring(1), out guid))
                    {
                        this.WritersUids.Add(guid);
                    }
                }
            }

            var result = new List<IPluginData>();

            foreach (WriterContext writerContext in systemstateFiles)
            {
                if (!WritersUids.Contains(writerContext.WriterId))
                {
                    continue;
                }

                foreach (WriterContextFileInfo fileData in writerContext.Files)
                {
                    result.Add(
                        new LocalFilePluginData(
                            fileData.Name, 
                            Plugin.Uid + @"\" + writerContext.WriterId,
                            string.Empty) 
                            { 
                                WriterId = writerContext.WriterId, 
                                WriterName = writerContext.WriterName 
                            });
                }
            }

            return result;
        }

        /// <summary>
        /// Version comes from options with -1 as default; a restore-before date, when set, replaces
        /// it with the version storage returns for that date.
        /// </summary>
        private int GetRestoreVersion()
        {
            int version = this.Options.GetOption(SystemstatePluginOptions.Version, -1);

            var beforeDate = this.Options.GetOption(SystemstatePluginOptions.RestoreBeforeDate, DateTime.MinValue);

            if (beforeDate != DateTime.MinValue)
            {
                version = this.Storage.GetVersionBeforeDate(this.Plugin.Uid.ToString(), SystemstateXml, beforeDate);

                // When storage finds no version the failure is raised, but the method still logs
                // and returns -1.
                if (version == -1)
                {
                    var message = $"No version found for file: {SystemstateXml}. Restore before: {beforeDate}";
                    var exception = new ApplicationException(message);
                    this.RaiseProcessItemFailed(this.RootNode, message, exception);
                }
            }

            this.RaiseProcessLogging(this.RootNode, LoggingEventType.Information, $"Version {version} is going to be restored for the file: {SystemstateXml}");

            return version;
        }

        #endregion        
    }
}
