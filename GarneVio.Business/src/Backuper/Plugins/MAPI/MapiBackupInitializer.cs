/*
 * Prepares and runs a MAPI backup for one resource. It resets the backend's local working
 * directory, pulls the server's store catalogs and per-store template files into a matching local
 * tree, then lets the backend run its backup while a progress handler adds results to the
 * BackupMemento. PrepareForBackup calls DownloadStoresXml, then CreateStoreStructure, before it
 * subscribes MonitorMapiBackupProgress and starts backend.Backup. Files come through the
 * MapiLoader built in the constructor, and each download takes the last entry of the version list
 * returned by RetryProcessHelper.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Xml;

using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Backuper.Stategies;
using GarneVio.Business.Common;
using GarneVio.Business.ResourceModel;
using GarneVio.Client.Shared.Common;
using GarneVio.Client.Shared.IO;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Entities.Logging.Groups;
using GarneVio.Entities.Settings;
using GarneVio.Plugins.MAPI;
using GarneVio.Service.Communication;

namespace GarneVio.Business.Backuper.Plugins.MAPI
{
    using File = System.IO.File;
    internal class MapiBackupInitializer
    {
        /// <summary>
        /// settings is not null-checked, yet it is read below for TempDirectoryPath and handed to
        /// MapiLoader, so callers must pass a real instance.
        /// </summary>
        public MapiBackupInitializer(DiagnosticsService diagnosticsService, IBackupService backupService, ServiceSettings settings)
        {
            if (diagnosticsService == null)
                throw new ArgumentNullException("diagnosticsService");
            if (backupService == null)
                throw new ArgumentNullException("backupService");
            this.DiagnosticsService = diagnosticsService;
            this.BackupService = backupService;
            // The strategy shares the backup service's subject, process state and skip collector;
            // its BackupInformation.mapiFileNames receives each object reported as backed up in
            // MonitorMapiBackupProgress.
            this.BackupStrategy = new BackupStrategyBase(this.BackupService.Subject, this.BackupService.ProcessState, this.BackupService.SkipResouresCollector);
            this.MapiLoader = new MapiLoader(this.BackupService, settings);
            this.TempDirectoryPath = settings.TempDirectoryPath;
        }

        protected DiagnosticsService DiagnosticsService
        {
            get;
            set;
        }

        internal IBackupService BackupService
        {
            get;
            set;
        }

        private BackupStrategyBase BackupStrategy { get; set; }

        private MapiLoader MapiLoader { get; set; }

        private String TempDirectoryPath { get; set; }

        /// <summary>
        /// Order matters: the working directory is wiped and refilled with catalogs before
        /// backend.Backup runs, and the progress handler is attached only around the Backup call.
        /// information.ForMAPI is true just for the duration and is reset in the finally block even
        /// when a step throws.
        /// </summary>
        public void PrepareForBackup(ClientMAPIResource resource, BackupMemento information)
        {
            this.DiagnosticsService.ReportDiagnosticsInfo(DiagnosticLevel.Extended, new object[] { 
                    resource,
                    information
                }, Thread.CurrentThread.Name);

            MAPIBackend backend = PluginConstants.MapiBackend;

            try
            {
                backend.TaskID = information.MAPI.TaskID;
                information.ForMAPI = true;

                information.MAPI.ComputerName = backend.ServerName;

                // Recursive delete clears what a previous run left, so stale catalogs or templates
                // cannot mix with the ones downloaded now.
                FileSystemHelper.DeleteDirectory(backend.MAPITempDirectory, true);

                // The trailing backslash matters because later paths are built by plain
                // concatenation; e.g. a temp directory of "C:\Temp\MAPI\" gives
                // "C:\Temp\MAPI\Stores\".
                string o_dir = String.Format("{0}{1}\\", backend.MAPITempDirectory, "Stores");

                Directory.CreateDirectory(o_dir);

                this.DownloadStoresXml(backend, o_dir);

                this.CreateStoreStructure(backend, o_dir);

                this.BackupService.Subject.Notify("counting-file", information.CurrentFileBeingProcessed.Name);
                backend.ObjectSignaled += new MAPIBackend.MAPI_EventHandler(this.MonitorMapiBackupProgress);

                int skip_count = backend.Backup(this.BackupService.Subject);

                // Skipped items turn a SuccessfullyCompleted status into Completed, so a run with
                // skips is not reported as fully successful; any other status is left as it is.
                if (skip_count > 0)
                {
                    information.SkippedFileProcessedFiles += skip_count;

                    if (this.BackupService.ProcessState.Status == BackuperStateStatus.SuccessfullyCompleted)
                        this.BackupService.ProcessState.Status = BackuperStateStatus.Completed;
                }
            }
            finally
            {
                // Removing a new delegate instance works because delegates with the same target
                // and method compare equal; without this, a later call on the same backend object
                // would add a second handler and every event would be counted twice.
                backend.ObjectSignaled -= new MAPIBackend.MAPI_EventHandler(this.MonitorMapiBackupProgress);
                information.ForMAPI = false;
            }
        }

        /// <summary>
        /// Fetches the newest server version of Stores.xml into outputDir and copies that version's
        /// change and creation times onto the local file. If the server has no versions, nothing is
        /// downloaded and no error is raised.
        /// </summary>
        private void DownloadStoresXml(MAPIBackend backend, string outputDir)
        {
            FileInformation info = new FileInformation();
            info.Name = "Stores.xml";
            info.Path = MAPIHelper.Server_GetStoresDirectory();

            FileVersion[] versions =RetryProcessHelper.GetFileObject(info, backend.ServerName);
            if (versions.Length > 0)
            {
                FileVersion version = versions[versions.Length - 1];
                string file_name=MapiLoader.DownloadMapiFile(info.Path, outputDir, version, null);
                File.SetLastWriteTime(file_name, version.dateChanged);
                File.SetCreationTime(file_name, version.dateCreated);
            }
        }

        /// <summary>
        /// Builds the local catalog tree the backend works from. For each XML_FILE the backend
        /// lists, the newest catalog goes to its LocalDirectory, and a catalog with no versions
        /// aborts preparation. Then, for each selected node in backend.Selection, the matching
        /// entry's Catalog.xml is downloaded into a subfolder named by its FolderName attribute,
        /// followed by the template files that selection needs.
        /// </summary>
        private void CreateStoreStructure(MAPIBackend backend, string storesDirectory)
        {
            ArrayList files = backend.BackupDirectoryCreate(storesDirectory);

            foreach (XML_FILE file in files)
            {
                FileInformation catalog_info = new FileInformation();
                catalog_info.Name = file.FileName;
                catalog_info.Path = MAPIHelper.GetPathForServer(this.TempDirectoryPath, file.LocalDirectory);

                FileVersion[] versions = RetryProcessHelper.GetFileObject(catalog_info, backend.ServerName);
                if (versions.Length == 0)
                    throw new Exception(String.Format("No {0} versions available", file.ForMailboxes ? "mailbox" : "public folder"));

                FileVersion catalog_version = versions[versions.Length - 1];

                FileSystemHelper.CreateDirectory(file.LocalDirectory);
                string catalog_filepath = this.MapiLoader.DownloadMapiFile(catalog_info.Path, file.LocalDirectory, catalog_version, null);
                File.SetLastWriteTime(catalog_filepath, catalog_version.dateChanged);
                File.SetCreationTime(catalog_filepath, catalog_version.dateCreated);

                XmlDocument catalog_document = new XmlDocument();

                catalog_document.Load(catalog_filepath);

                string xml_data_name = Helper.IIf<String>(file.ForMailboxes, "mailbox", "public_folder");

                // Example: server "SRV1", store ID "7" and a mailbox file give
                // "//root/server[@Name='SRV1']/store[@ID='7']/mailbox". Despite its name, store is
                // one of those mailbox or public_folder nodes.
                foreach (XmlNode store in backend.Selection.SelectNodes(string.Format("//{0}/{1}[@Name='{2}']/{3}[@ID='{4}']/{5}", new object[] { "root", "server", backend.ServerName, "store", file.StoreID, xml_data_name })))
                {
                    // Looks up the catalog entry with the same ID, e.g.
                    // "//store/mailbox[@ID='42']"; entries missing from the downloaded catalog are
                    // skipped without error.
                    XmlNode node = catalog_document.SelectSingleNode(string.Format("//{0}/{1}[@ID='{2}']", "store", xml_data_name, store.Attributes["ID"].Value));
                    if (null == node)
                        continue;

                    FileInformation templates_info = new FileInformation();
                    templates_info.Name = "Catalog.xml";
                    string catalog_path = String.Format("{0}{1}\\", file.LocalDirectory, node.Attributes["FolderName"].Value);
                    templates_info.Path = MAPIHelper.GetPathForServer(this.TempDirectoryPath, catalog_path);

                    FileVersion[] catalog_versions = RetryProcessHelper.GetFileObject(templates_info, backend.ServerName);
                    if (catalog_versions.Length > 0)
                    {
                        FileVersion version = catalog_versions[catalog_versions.Length - 1];

                        FileSystemHelper.CreateDirectory(catalog_path);
                        catalog_filepath = this.MapiLoader.DownloadMapiFile(templates_info.Path, catalog_path, version, null);
                        File.SetLastWriteTime(catalog_filepath, version.dateChanged);
                        File.SetCreationTime(catalog_filepath, version.dateCreated);

                        string templates_dir = String.Format("{0}{1}\\", catalog_path, "Templates");
                        Directory.CreateDirectory(templates_dir);
                        string remote_template_path=MAPIHelper.GetPathForServer(this.TempDirectoryPath, templates_dir);

                        ArrayList templates_array = new ArrayList();

                        // When Checked is false, the selection lists individual folders, so only
                        // the template files those folders reference in Catalog.xml are collected.
                        // When it is true, every file in the remote Templates folder is taken. The
                        // attribute must parse as a boolean, or bool.Parse throws.
                        if (!bool.Parse(store.Attributes["Checked"].Value))
                        {
                            XmlDocument document = new XmlDocument();
                            document.Load(catalog_filepath);

                            foreach (XmlNode n in store.SelectNodes("folder"))
                            {
                                XmlNode folderNode = document.SelectSingleNode(string.Format("//{0}[@ID='{1}']/{2}[@ID='{3}']", new object[] { xml_data_name, node.Attributes["ID"].Value, "folder", n.Attributes["ID"].Value }));
                                if (null != folderNode)
                                    templates_array.Add(folderNode.Attributes["FileName"].Value);
                            }
                        }
                        else
                        {
                            var folder_info=RetryProcessHelper.GetFolderObject(remote_template_path, backend.ServerName);
                            if (null == folder_info)
                                throw new Exception(String.Format("GetFolderObject failed for '{0}'", remote_template_path));
                            foreach (RemoteMapFile file_info in folder_info.objFolderFiles)
                                templates_array.Add(file_info.fileName);
                        }

                        if (templates_array.Count > 0)
                        {
                            templates_array.Sort();

                            for (var file_index = 0; file_index < templates_array.Count; file_index++)
                            {
                                String template_file_name = (String)templates_array[file_index];
                                catalog_info = new FileInformation();
                                catalog_info.Name = template_file_name;
                                catalog_info.Path = remote_template_path;

                                FileVersion[] template_versions = RetryProcessHelper.GetFileObject(catalog_info, backend.ServerName);
                                // Each template file must have exactly one stored version; zero or
                                // several aborts preparation with the path in the message.
                                if (template_versions.Length != 1)
                                    throw new Exception(String.Format("Versions found: {0}, expected: exactly 1('{1}{2}')", template_versions.Length, catalog_info.Path, catalog_info.Name));

                                catalog_filepath = this.MapiLoader.DownloadMapiFile(catalog_info.Path, templates_dir, template_versions[0], null);
                                File.SetLastWriteTimeUtc(catalog_filepath, template_versions[0].dateChanged);
                                File.SetCreationTimeUtc(catalog_filepath, template_versions[0].dateCreated);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on each backend event during backend.Backup. ProcessState.ProcessInformation must
        /// be a BackupMemento or the cast throws. Only NOTIFIED, NOT_FOUND and BACKED_UP are
        /// handled; any other action type throws out of the handler.
        /// </summary>
        private void MonitorMapiBackupProgress(object sender, MAPIEventArgs e)
        {
            BackupMemento information = (BackupMemento)this.BackupService.ProcessState.ProcessInformation;
            switch (e.ActionType)
            {
                case MAPI_ACTION_TYPE.NOTIFIED:
                    this.BackupService.Subject.Notify("counting-file", string.Format("'{0}'", e.FullDisplayPath));
                    break;
                case MAPI_ACTION_TYPE.NOT_FOUND:
                    {
                        // Each missing object counts as a skipped file. The item-specific
                        // notification can be suppressed through SkipProgressNotifications, but
                        // the backup-warning with a NotExists SkipInfo is sent every time.
                        information.SkippedFileProcessedFiles++;

                        if (!information.SkipProgressNotifications)
                            this.BackupService.Subject.Notify("mapi-item-not-found", e.Info);

                        this.BackupService.Subject.Notify("backup-warning", new GarneVio.Entities.Logging.SkipInfo(e.Info, typeof(ClientMAPIResource), SkipGroup.NotExists));

                        break;
                    }
                case MAPI_ACTION_TYPE.BACKED_UP:
                    // Maps the object's file path to its display path, then adds one file and its
                    // size to the totals and raises a counting-phase progress update.
                    this.BackupStrategy.BackupInformation.mapiFileNames.Add(e.ObjectFilePath, e.FullDisplayPath);
                    information.TotalFiles += 1L;
                    information.TotalBytes += e.ObjectFileSize;
                    this.BackupService.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, true, Service.BackupService.ProcessType.Counting));
                    break;
                default:
                    throw new Exception(String.Format("Unhandled MAPI_ACTION_TYPE: {0}", e.ActionType));
            }
        }
    }
}
