/*
 * Exposes an Exchange server's mail items to the backup client as a browsable tree, a backup job
 * and a restore job, always working through short-lived Mapi33Wrapper sessions. Browsing starts at
 * GetBackupItems and grows one level at a time through the Nodes_Add methods. Each of those opens
 * its own session, initializes it, logs on, queries and uninitializes it. A backup run needs calls
 * in this order: setting TaskID turns the scheduled task's resources into a selection document and
 * a server name, then BackupDirectoryCreate records stores in Stores.xml and fixes the execution
 * directory, then GetItemsTotalCount counts the work, then Backup hands the selection to the
 * wrapper. During backup and restore, wrapper events are filtered and raised again as
 * ObjectSignaled, and restore trees are rebuilt from a saved explorer XML document.
 */
namespace GarneVio.Plugins.MAPI
{
    using System;
    using System.Windows.Forms;
    using System.Collections;
    using System.Data;
    using System.IO;
    using System.Xml;

    using GarneVio.Common;
    using GarneVio.Common.XML;
    using GarneVio.Client.Shared.Common;
    using Microsoft.Win32;

    using MAPIPlugin;
    using MAPIPlugin.Helpers;
    using MAPIPlugin.Wrapper;

    using GarneVio.Plugins.Interfaces;
    using GarneVio.Plugins.Enums;
    using GarneVio.Entities.Settings;
    using GarneVio.KnownObjects.Framework;
    using GarneVio.Resources;
    using GarneVio.Diagnostics.Interfaces;

    /// <summary>
    /// ClassName: MAPIBackend
    /// MAPIBackend is a plugin wrapper class to enable the folder level backup for MS Exchange Server using the 
    /// Extended MAPI.</summary>
    [Serializable]
    public class MAPIBackend : PluginBackupItem, IBackendPlugin, IDisposable
    {
        #region Private Fields and Definitions
        /// <summary>
        /// Represents the registry's key path.
        /// </summary>
        private const string REGISTRY_KEY_PATH = @"SOFTWARE\OnlineBackupClient\MAPI";
        /// <summary>
        /// Represents the name that identifies a node in the xml treeview file.
        /// </summary>
        private const string XML_TAG_NAME = "node";
        /// <summary>
        /// Represents the name that identifies a mailbox node in the xml treeview file.
        /// </summary>
        private const string MAILBOX_TYPE = "MAILBOX";
        /// <summary>
        /// Represents the name that identifies a public node in the xml treeview file.
        /// </summary>
        private const string PUBLIC_FOLDER_TYPE = "PUBLIC FOLDER STORE";
        /// <summary>
        /// Represents the name format masked to store the names of stores of execution's backup directories.
        /// </summary>
        private const string NAME_FORMAT = "000-000-000";

        /// <summary>
        /// Tracing mode.
        /// </summary>
        private TRACE_MODE _traceMode;
        /// <summary>
        /// Represents the path of the log file, if the trace mode is active.
        /// </summary>
        private string _logFilePath;
        /// <summary>
        /// Represents the functions to trace separated by ';', if the trace mode is active.
        /// </summary>
        private string _functionsToTrace;

        /// <summary>
        /// Represents the past schedule XmlFile
        /// </summary>
        private string _scheduleXmlFilePath;
        /// <summary>
        /// Represents the current taskID.
        /// </summary>
        private string _taskID;

        /// <summary>
        /// Represents the name of the selected server.
        /// </summary>
        private string _serverName;
        /// <summary>
        /// Represents the Xml document with the backup selection.
        /// </summary>
        private PlainXmlDocument _selection = new PlainXmlDocument();
        /// <summary>
        /// Represents the name of the execution's backup directory.
        /// </summary>
        private string _backupDirectory;
        /// <summary>
        /// Batch size for advanced level folder processing.
        /// </summary>
        private int _folderLevelMailBatchSize = 200;

        /// <summary>
        /// Represents the local name of the server if backup or restore operation is remote.
        /// </summary>
        private string _exchangeServer;

        /// <summary>
        /// Represents the directory where the last backup was performed.
        /// </summary>
        private string _lastBackupDirectory;

        /// <summary>
        /// Represents the admin mailbox account name.
        /// </summary>
        private string _exchange2007AdminAccount;

        /// <summary>
        /// Flag to indicate whether the 2007 backup is being served remotely
        /// </summary>
        private bool _remote = false;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="folderLevelMailBatchSize">Maximum message retrieval batch size in the backup search.</param>
        /// <param name="exchange2007AdminAccount">Windows account that has the Exchange admin permission.</param>
        /// <param name="scheduleXmlFilePath">Represents the past schedule XmlFile.</param>
        /// <param name="applicationTempDirectory">Directory to use as temporary storage.</param>
        /// <param name="remote">Flag to indicate whether the backup is local or remote.</param>
        /// <param name="exchangeServer">The the exchange server for a remote MAPI backup.</param>
        public MAPIBackend(int folderLevelMailBatchSize, string exchange2007AdminAccount, string scheduleXmlFilePath,
             string applicationTempDirectory, bool remote, string exchangeServer) {
             // Like every entry point below, the constructor first reports its arguments to the
             // diagnostics service at VERBOSE level, tagged with the current thread's name.
             DiagnosticsService ds = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
             ds.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] { scheduleXmlFilePath, applicationTempDirectory},
                  System.Threading.Thread.CurrentThread.Name);
             _scheduleXmlFilePath = scheduleXmlFilePath;
             _exchange2007AdminAccount = exchange2007AdminAccount;
             // The batch size passed here always replaces the field's initial 200. It is handed to
             // every Mapi33Wrapper this instance creates, so it applies to browsing, counting,
             // backup and restore alike.
             _folderLevelMailBatchSize = folderLevelMailBatchSize;

             // _exchangeServer and _remote are only ever passed on to Mapi33Wrapper.Initialize,
             // and they stay fixed for the lifetime of the instance.
             _exchangeServer = exchangeServer;
             _remote = remote;

             // Tracing settings are read once, here, from the MAPI registry key. GetTraceMode and
             // GetFunctionsToTrace catch every exception and fall back to NONE and an empty
             // string, so a missing or unreadable key does not stop construction.
             _traceMode = GetTraceMode();
             _functionsToTrace = GetFunctionsToTrace();
             // The log file path is read only in LOG_FILE mode, and GetLogFilePath has no
             // exception handling, so in that mode a registry failure propagates out of the
             // constructor. In every other mode _logFilePath stays null.
             if (_traceMode == TRACE_MODE.LOG_FILE) {
                  _logFilePath = GetLogFilePath();
             }
        }
        #endregion

        #region Destructors
        /// <summary>
        /// Destructor.
        /// </summary>
        ~MAPIBackend() {
            this.Dispose();
        }

        /// <summary>
        ///     Clean up any unmanaged objects here
        ///     Avoid calling the destructor if possible
        /// </summary>
        public void Dispose() {
        }
        #endregion

        #region Events
        /// <summary>
        /// Delegate controlling 'onObjectSignaled' event handling.
        /// </summary>
        public delegate void MAPI_EventHandler(object sender, MAPIEventArgs e);

        /// <summary>
        /// Event executed when events are triggered.
        /// </summary>
        public event MAPI_EventHandler ObjectSignaled;
        #endregion

        /// <summary>
        /// Tracing modes.
        /// </summary>
        private enum TRACE_MODE : uint {
            NONE = 0,
            OUTPUT_WINDOW = 1,
            LOG_FILE = 2,
            EVENT_VIEWER_LOG = 3,
            /// <summary>
            /// GetTraceMode never yields this value: a registry TraceMode of 4, or any value above
            /// 3, is coerced to NONE.
            /// </summary>
            DELEGATE_EVENT = 4
        }

        #region Properties

        /// <summary>
        /// Represents the directory where the last backup was performed.
        /// </summary>
        public string LastBackupDirectory {
            // Set only by Backup, from the wrapper's result. It is null before the first backup
            // and returns to null after a run whose wrapper reported no directory.
            get { return _lastBackupDirectory; }
        }

        /// <summary>
        /// XmlDocument that represents the backup selection.
        /// </summary>
        public XmlDocument Selection {
            // Holds a task selection only after TaskID has been set. BackupDirectoryCreate,
            // GetItemsTotalCount and Backup all read this same document.
            get { return _selection.Document; }
        }

        /// <summary>
        /// Temp directory for MAPI.
        /// </summary>
        public string MAPITempDirectory {
            // Recomputed on every get from the service settings' TempDirectoryPath through
            // MAPIHelper, so it follows the current settings rather than a value captured at
            // construction.
            get { return MAPIHelper.GetTempMAPIDirectory(SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.TempDirectoryPath); }
        }

        /// <summary>
        /// Name of the selected server.
        /// </summary>
        public string ServerName {
            // Taken from the Name attribute of the selection's server element when TaskID is set.
            // GetItemsTotalCount and Backup log on to this server.
            get { return _serverName; }
        }

        /// <summary>
        /// Sets the backup TaskID
        /// </summary>
        public string TaskID {
            // Setting the task ID is the step that loads state for a backup run. It must come
            // before BackupDirectoryCreate, GetItemsTotalCount and Backup, which all read the
            // selection and server name it produces.
            set {
                _taskID = value;
                // MakeSelectionXmlDocument filters the schedule file by _taskID, so _taskID must
                // be assigned first. If the file is missing or a resource has the wrong number of
                // name parts, the exception leaves _selection and _serverName as they were,
                // although _taskID has already changed.
                _selection.Document = this.MakeSelectionXmlDocument();
                // The selection has at most one server element. When the task matches no resources
                // there is no server element, SelectSingleNode returns null and the Attributes
                // access throws, so a task needs at least one selected item.
                _serverName = _selection.Document.SelectSingleNode(
                     string.Format("//{0}/{1}", "root", "server")).Attributes["Name"].Value;
            }
        }
        #endregion // Properties
        /// <summary>
        /// The plugin always reports a full backup method to the host.
        /// </summary>
        public override PluginBackupMethod BackupMethod {
            get { return PluginBackupMethod.FULL; }
        }
        #region Auxiliar methods
        /// <summary>
        /// Certain messages to register.
        /// </summary>
        /// <param name="text">Message text.</param>
        /// <param name="function">Function management.</param>
        private void PrintLine(string text, string function) {
            switch (_traceMode) {
                case TRACE_MODE.NONE:
                    return;
                case TRACE_MODE.OUTPUT_WINDOW:
                case TRACE_MODE.LOG_FILE:
                case TRACE_MODE.EVENT_VIEWER_LOG:
                case TRACE_MODE.DELEGATE_EVENT:
                    if (Helper.IsFilled(_functionsToTrace) &&
                         _functionsToTrace.IndexOf(string.Format("{0};", function)) == -1) { return; }

                    string line = string.Format("{0} | {1,30} | {2}", Helper.GetFormattedDateTime(true),
                         Helper.Truncate(function, 30), text);

                    switch (_traceMode) {
                        case TRACE_MODE.OUTPUT_WINDOW:
                            System.Diagnostics.Trace.WriteLine(line);
                            break;
                        case TRACE_MODE.LOG_FILE:
                            line += "\r\n";
                            byte[] lineBytes = Helper.StringToByteArray(line);
                            using (FileStream fs = new FileStream(_logFilePath, FileMode.Append, FileAccess.Write)) {
                                fs.Write(lineBytes, 0, lineBytes.Length);
                            }
                            break;
                        case TRACE_MODE.EVENT_VIEWER_LOG:
                            System.Diagnostics.EventLog.WriteEntry(GarneVio.Resources.ResellerResources.Instance.Title, line,
                                 System.Diagnostics.EventLogEntryType.Information);
                            break;
                        default:
                            throw new MapiException(MapiErrorCodes.INVALIDARGUMENT,
                                 String.Format("Unknown TRACE_MODE type: {0}", _traceMode));
                    }
                    break;
                default:
                    throw new MapiException(MapiErrorCodes.INVALIDARGUMENT,
                         String.Format("Unknown TRACE_MODE type: {0}", _traceMode));
            }
        }
        /// <summary>
        /// Make the selection xmldocument.
        /// </summary>
        /// <returns>Xmldocument with the selection.</returns>
        private XmlDocument MakeSelectionXmlDocument() {
            DiagnosticsService ds = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
            ds.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] {},
                 System.Threading.Thread.CurrentThread.Name);
            // The schedule file is required: if it is absent, a plain Exception is raised instead
            // of returning an empty selection.
            if (!File.Exists(_scheduleXmlFilePath)) {
                throw new Exception(String.Format("Required file does not exist: '{0}'", _scheduleXmlFilePath));
            }

            XmlDocument scheduleSelection = new XmlDataDocument();
            scheduleSelection.Load(_scheduleXmlFilePath);

            // The selection is built fresh on every call as root, server, store, mailbox and an
            // optional folder. Root, server and store are always unchecked, and the Checked flag
            // sits on the deepest selected level, which is where NodeGetItemsCount stops
            // descending.
            XmlDocument executionSelection = new XmlDataDocument();
            XmlNode newRoot = executionSelection.CreateElement("root");
            executionSelection.AppendChild(newRoot);
            Global.CreateAttribute(newRoot, "Checked", false);

            XmlNode executionServer = null;
            XmlNode executionStore = null;
            String dataName;
            String dataPath;
            String separator;
            string[] dataNameParts;
            string[] dataPathParts;

            foreach (XmlNode data in scheduleSelection.SelectNodes(
                string.Format("//SchedulePluginTask[Id='{0}']//PluginTask//MapiResources//MapiResourceDo", _taskID)))
            {
                // Name and Path describe the same hierarchy in parallel. Name is split on the
                // separator Helper.GetGUIDSeparator picks for it, and Path is split on
                // backslashes. Name parts 1 to 4 give the server, store, mailbox and folder names,
                // and Path parts 2 to 4 give the store, mailbox and folder IDs. The earlier parts
                // are not read, and a Path with too few parts throws when indexed.
                dataName = data.Attributes["Name"].Value;
                separator = Helper.GetGUIDSeparator(dataName);
                dataPath = data.Attributes["Path"].Value;
                dataNameParts = Helper.Split(dataName, separator);
                dataPathParts = Helper.Split(dataPath, @"\");

                // A name with 4 parts selects a whole mailbox and one with 5 parts selects a
                // single folder. Any other count aborts the whole build, discarding items that
                // were already processed.
                switch (dataNameParts.Length) {
                    case 4:    // Mailbox > Message
                    case 5:    // Mailbox > Folder > Message
                        break;
                    default:
                        throw new Exception(string.Format("Parts count is : {0}, expected: 4 or 5", dataNameParts.Length));
                }

                // The server and store elements are created from the first resource only. Every
                // later resource's mailbox is therefore placed under that first store, whatever
                // its own server and store parts say.
                if (executionServer == null) {
                    executionServer = executionSelection.CreateElement("server");
                    newRoot.AppendChild(executionServer);
                    Global.CreateAttribute(executionServer, "Name", dataNameParts[1]);
                    Global.CreateAttribute(executionServer, "Checked", false);

                    executionStore = executionSelection.CreateElement("store");
                    executionServer.AppendChild(executionStore);
                    // The store ID comes from Path while its name comes from Name. ForMailboxes is
                    // always true here, so task selections never contain public folder stores.
                    Global.CreateAttribute(executionStore, "ID", dataPathParts[2]);
                    Global.CreateAttribute(executionStore, "Name", dataNameParts[2]);
                    Global.CreateAttribute(executionStore, "ForMailboxes", true);
                    Global.CreateAttribute(executionStore, "Checked", false);
                }

                // A new mailbox element is created for every resource, even when an earlier
                // resource named the same mailbox. Two folders of one mailbox therefore produce
                // two sibling mailbox elements, each holding one folder.
                XmlNode itemBox = executionSelection.CreateElement("mailbox");
                executionStore.AppendChild(itemBox);
                Global.CreateAttribute(itemBox, "ID", dataPathParts[3]);
                Global.CreateAttribute(itemBox, "Name", dataNameParts[3]);
                // Example: a 4-part name gives a checked mailbox with no children. A 5-part name
                // gives an unchecked mailbox holding one folder, built from name part 4 and path
                // part 4.
                Global.CreateAttribute(itemBox, "Checked", Helper.IIf(dataNameParts.Length == 4, true, false));

                if (dataNameParts.Length > 4) {
                    XmlNode itemFolder = executionSelection.CreateElement("folder");
                    itemBox.AppendChild(itemFolder);
                    // The switch above limits the length to 4 or 5, so inside this branch it is
                    // always 5 and the folder is always checked.
                    Global.CreateAttribute(itemFolder, "Checked", Helper.IIf(dataNameParts.Length == 5, true, false));
                    Global.CreateAttribute(itemFolder, "Name", dataNameParts[4]);
                    Global.CreateAttribute(itemFolder, "ID", dataPathParts[4]);
                }
            }
            return executionSelection;
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// It is responsible for deleting the directory of the execution's backup.
        /// </summary>
        public void BackupDirectoryDelete() {
            DiagnosticsService ds = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
            ds.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] {},
                 System.Threading.Thread.CurrentThread.Name);

            // Does nothing unless BackupDirectoryCreate has set a directory since the last delete.
            // Repeated calls only act once, because the field is cleared at the end.
            if (_backupDirectory == null) { return; }
            if (Directory.Exists(_backupDirectory)) {
                try {
                    // Removes the whole execution directory tree recursively, including
                    // Stores.xml. After an IOException the error is reported and the delete is
                    // tried once more. A second failure propagates and leaves _backupDirectory
                    // set.
                    Directory.Delete(_backupDirectory, true);
                } catch (IOException ioex) {
                    DiagnosticsService ds2 = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
                    ds2.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] {},
                         System.Threading.Thread.CurrentThread.Name, ioex.Message, ioex.StackTrace);
                    Directory.Delete(_backupDirectory, true);
                }
            }
            _backupDirectory = null;
        }

        /// <summary>
        /// It is responsible for creating the directory of the execution's backup and the Xml file with the stores information.
        /// </summary>
        /// <param name="storesDirectory">Directory that will contain the Xml file Stores.xml.</param>
        /// <returns>List with the XML_FILE structs necessary to perform the backup of the current execution.</returns>
        public ArrayList BackupDirectoryCreate(string storesDirectory) {
            DiagnosticsService ds = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
            ds.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] {storesDirectory},
                 System.Threading.Thread.CurrentThread.Name);

            ArrayList xmlFiles = new ArrayList();
            // storesDirectory is concatenated without adding a separator, both here and in
            // LocalDirectory below, so it must already end with a backslash. For example, C:\Exec\
            // gives C:\Exec\Stores.xml.
            string fileName = string.Format("{0}{1}", storesDirectory, "Stores.xml");

            XmlDocument storesFile = new XmlDocument();
            bool existFile = File.Exists(fileName);
            XmlNode root;

            // Stores.xml persists between runs. An existing file is loaded and extended; otherwise
            // a new root is created carrying the current server name. The existing root is taken
            // as the document's first child, and its ServerName is never rewritten.
            if (existFile) {
                storesFile.Load(fileName);
                root = storesFile.FirstChild;
            } else {
                root = storesFile.CreateElement("root");
                storesFile.AppendChild(root);
                Global.CreateAttribute(root, "ServerName", _serverName);
            }

            // Iterates the store elements under the selection's single server. The loop also
            // writes FolderName onto these nodes, so the selection document itself is changed by
            // this method.
            XmlNodeList selection = _selection.Document.SelectSingleNode(
                 string.Format("//{0}/{1}", "root", "server")).ChildNodes;

            bool update = false;
            XmlNode store;
            bool forMailboxes;
            for (int i = 0; i < selection.Count; i++) {
                store = selection.Item(i);
                forMailboxes = bool.Parse(store.Attributes["ForMailboxes"].Value);
                string storeName = store.Attributes["Name"].Value;
                string storeID = store.Attributes["ID"].Value;

                if (existFile) {
                    // The lookup matches on ID and ForMailboxes together, so a mailbox store and a
                    // public folder store sharing one ID get separate folders. The bool is
                    // formatted as True or False inside the XPath, so the stored attribute must
                    // use that same spelling to match.
                    XmlNode exStore = root.SelectSingleNode(
                         string.Format("//{0}[@{1}='{2}' and @{3}='{4}']", "store", "ForMailboxes", forMailboxes,
                              "ID", storeID));

                    if (exStore != null) {
                        string storeFolder = exStore.Attributes["FolderName"].Value;
                        // Only stores already recorded in Stores.xml produce an XML_FILE entry.
                        // The entry points at the stores directory plus the numbered folder plus
                        // Mailboxes with Mailboxes.xml, or Public Folders with PublicFolders.xml.
                        // For example, folder 000-000-002 under C:\Exec\ gives
                        // C:\Exec\000-000-002\Mailboxes\.
                        XML_FILE xmlFile = new XML_FILE();
                        xmlFile.StoreID = storeID;
                        xmlFile.ForMailboxes = forMailboxes;
                        xmlFile.LocalDirectory = string.Format("{0}{1}\\{2}\\", storesDirectory, storeFolder,
                             Helper.IIf(forMailboxes, "Mailboxes", "Public Folders"));
                        xmlFile.FileName = Helper.IIf(forMailboxes, "Mailboxes.xml", "PublicFolders.xml");
                        xmlFiles.Add(xmlFile);
                        // The known store's folder name is copied onto the selection's store
                        // element, so the selection carries the same numbered folder that
                        // Stores.xml records.
                        Global.CreateAttribute(store, "FolderName", storeFolder);
                        continue;
                    }
                }

                // A store not yet in Stores.xml is appended and given a new numbered folder, but
                // this call returns no XML_FILE entry for it.
                XmlNode nStore = storesFile.CreateElement("store");
                root.AppendChild(nStore);
                Global.CreateAttribute(nStore, "ID", storeID);
                Global.CreateAttribute(nStore, "Name", storeName);
                Global.CreateAttribute(nStore, "ForMailboxes", forMailboxes);

                // The folder number is the root's child count after the append, formatted with
                // NAME_FORMAT, whose zeros are digit placeholders. The first store becomes
                // 000-000-001 and the third 000-000-003; a count of 1234 gives 000-001-234.
                // Numbers stay unique only while no store element is removed from the file.
                string folderName = string.Format("{0:" + NAME_FORMAT + "}", root.ChildNodes.Count);
                Global.CreateAttribute(nStore, "FolderName", folderName);
                update = true;

                Global.CreateAttribute(store, "FolderName", folderName);
            }

            // The file is rewritten only when a store was added. Runs that only reuse known stores
            // leave it untouched.
            if (update) {
                storesFile.Save(fileName);
            }

            // Recorded only after the file work succeeds, so an exception above leaves the
            // previous execution directory in place. Backup writes into this directory and
            // BackupDirectoryDelete removes it.
            _backupDirectory = storesDirectory;
            return xmlFiles;
        }

        /// <summary>
        /// It is responsible for creating the child nodes in the nodes of the Explorer's tree when loading the servers branch.
        /// </summary>
        /// <param name="serverTn">Server node. Parent of the nodes to add.</param>
        public void Nodes_AddStoreNodes(TreeNode serverTn) {
            DiagnosticsService ds = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
            ds.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] {serverTn},
                 System.Threading.Thread.CurrentThread.Name);

            // The Tag must be a MAPIServerNode or the cast throws. Its Name is the server this
            // session logs on to.
            MAPIServerNode serverNode = (MAPIServerNode) serverTn.Tag;
            // Each tree expansion opens its own wrapper session with the admin account and batch
            // size, initializes it for local or remote access, logs on, and uninitializes it
            // before the using block disposes it.
            using (Mapi33Wrapper m33w = new Mapi33Wrapper(_exchange2007AdminAccount, _folderLevelMailBatchSize)) {
                m33w.Initialize(_remote, _exchangeServer);
                m33w.Logon(serverNode.Name);
                // A server contributes exactly one mailbox store node, described by
                // MailboxStoreQuery on the server just logged on to.
                MAILBOX_STORE_INFO msi = m33w.MailboxStoreQuery();
                
                MAPIMailboxStoreNode node = new MAPIMailboxStoreNode(msi);
                TreeNode newTreeNode = node.AddNode(serverTn, true);

                // A placeholder MAPIDummyNode is added only under a mounted container store. A
                // tree node with a child shows as expandable, so stores without one appear as
                // leaves.
                if (msi.IsMounted && msi.IsContainer) {
                    node.MailboxesCount = msi.MailboxesCount;
                    MAPIDummyNode dummyNode = new MAPIDummyNode();
                    dummyNode.AddNode(newTreeNode, true);
                }
                
                m33w.Uninitialize();
            }
        }

        /// <summary>
        /// It is responsible for creating the child nodes in the nodes of the Explorer's tree when loading the folders branch.
        /// </summary>
        /// <param name="parentFolderTn">Folder parent node. Parent of the nodes to add.</param>
        public void Nodes_AddFolderNodes(TreeNode parentFolderTn) {
            DiagnosticsService ds = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
            ds.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] {parentFolderTn},
                 System.Threading.Thread.CurrentThread.Name);

            // Any MAPIBaseNode is accepted, so this method expands folders at any depth. The
            // node's ServerName, StoreID and ID locate the folder to enumerate.
            MAPIBaseNode parentNode = (MAPIBaseNode) parentFolderTn.Tag;

            using (Mapi33Wrapper m33w = new Mapi33Wrapper(_exchange2007AdminAccount, _folderLevelMailBatchSize)) {
                m33w.Initialize(_remote, _exchangeServer);
                m33w.Logon(parentNode.ServerName);

                FOLDER folder = m33w.FoldersEnumerate(parentNode.StoreID, parentNode.ID, true);
                foreach (FOLDER subfolder in folder.Folders) {
                    MAPIFolderNode node = new MAPIFolderNode(subfolder);
                    TreeNode newTreeNode = node.AddNode(parentFolderTn, true);

                    FOLDER_INFO folderInfo = m33w.FolderQuery(node.ID, node.StoreID);
                    // Counts are filled in, and a placeholder child added, only for container
                    // folders. Each subfolder costs one extra FolderQuery round trip.
                    if (folderInfo.IsContainer) {
                        node.SubfoldersCount = folderInfo.SubfoldersCount;
                        node.MessagesCount = folderInfo.MessagesCount;
                        node.TotalItemsCount = folderInfo.TotalItemsCount;

                        MAPIDummyNode dummyNode = new MAPIDummyNode();
                        dummyNode.AddNode(newTreeNode, true);
                    }
                }
                // Messages stored directly in the expanded folder are appended after all its
                // subfolder nodes, under the same parent.
                if (folder.HasMessages) { AddMessageNodes(folder.Messages, parentFolderTn); }

                m33w.Uninitialize();
            }
        }

        /// <summary>
        /// It is responsible for creating the child nodes in the nodes of the Explorer's tree when loading the mailbox branch.
        /// </summary>
        /// <param name="mailboxTn">Mailbox node. Parent of the nodes to add.</param>
        public void Nodes_AddMailboxFolderNodes(TreeNode mailboxTn) {
            DiagnosticsService ds = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
            ds.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] {mailboxTn},
                 System.Threading.Thread.CurrentThread.Name);

            MAPIMailboxNode mailboxNode = (MAPIMailboxNode) mailboxTn.Tag;

            using (Mapi33Wrapper m33w = new Mapi33Wrapper(_exchange2007AdminAccount, _folderLevelMailBatchSize)) {
                m33w.Initialize(_remote, _exchangeServer);
                m33w.Logon(mailboxNode.ServerName);
                // Unlike the other expansions, Uninitialize here sits in a finally block, so the
                // session is closed even when an accessibility or enumeration call throws.
                try {
                    // Accessibility is checked again on every expansion and written back to the
                    // node only when it changed.
                    bool isAccessible = m33w.MailboxIsAccessible(mailboxNode.ID);
                    if (isAccessible != mailboxNode.IsAccessible) { mailboxNode.IsAccessible = isAccessible; }

                    if (isAccessible) {
                        // An accessible mailbox is enumerated only when it is linked to a user.
                        // Otherwise no children are added, and any existing ones are left as they
                        // are.
                        bool isLinkedToUser = m33w.MailboxIsLinkedToUser(mailboxNode.ID);
                        if (isLinkedToUser) {
                            MAILBOX box = m33w.MailboxFoldersEnumerate(mailboxNode.ID);

                            foreach (FOLDER folder in box.Folders) {
                                MAPIFolderNode node = new MAPIFolderNode(folder);
                                // Mailbox folders are added with false as AddNode's second
                                // argument and get no placeholder child. Container folders still
                                // receive their counts.
                                node.AddNode(mailboxTn, false);

                                FOLDER_INFO folderInfo = m33w.FolderQuery(node.ID, node.StoreID);
                                if (folderInfo.IsContainer) {
                                    node.SubfoldersCount = folderInfo.SubfoldersCount;
                                    node.MessagesCount = folderInfo.MessagesCount;
                                    node.TotalItemsCount = folderInfo.TotalItemsCount;
                                }
                            }
                            // Messages kept directly in the mailbox are appended after its
                            // folders.
                            if (box.HasMessages) { AddMessageNodes(box.Messages, mailboxTn); }
                        }
                    } else {
                        ((MAPIBaseNode) mailboxTn.Tag).ChildCollection.Clear();
                    }
                } finally {
                    m33w.Uninitialize();
                }
            }
        }
        /// <summary>
        /// It is responsible for creating the child nodes in the nodes of the Explorer's tree when loading the public store branch.
        /// </summary>
        /// <param name="publicFolderStoreTn">Public store folder node. Parent of the nodes to add.</param>
        public void Nodes_AddPublicFolderNodes(TreeNode publicFolderStoreTn)
        {
            DiagnosticsService ds = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
            ds.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] {publicFolderStoreTn},
                 System.Threading.Thread.CurrentThread.Name);

            MAPIPublicFolderStoreNode storeNode = (MAPIPublicFolderStoreNode) publicFolderStoreTn.Tag;

            using (Mapi33Wrapper m33w = new Mapi33Wrapper(_exchange2007AdminAccount, _folderLevelMailBatchSize)) {
                m33w.Initialize(_remote, _exchangeServer);
                m33w.Logon(storeNode.ServerName);
                // The live mount state is written back to the store node only when it changed. An
                // unmounted store gets no children.
                bool isMounted = m33w.PublicFolderStoreIsMounted();
                if (isMounted != storeNode.IsMounted) { storeNode.IsMounted = isMounted; }

                if (isMounted) {
                    // Top-level public folders become MAPIPublicFolderNode entries, with counts
                    // and a placeholder child for containers. Messages kept directly in the store
                    // follow them.
                    PUBLIC_FOLDER_STORE pfStore = m33w.PublicFolderStoreGet();
                    foreach (FOLDER folder in pfStore.Folders) {
                        MAPIPublicFolderNode node = new MAPIPublicFolderNode(folder);
                        TreeNode newTreeNode = node.AddNode(publicFolderStoreTn, true);

                        FOLDER_INFO folderInfo = m33w.FolderQuery(node.ID, node.StoreID);
                        if (folderInfo.IsContainer) {
                            node.SubfoldersCount = folderInfo.SubfoldersCount;
                            node.MessagesCount = folderInfo.MessagesCount;
                            node.TotalItemsCount = folderInfo.TotalItemsCount;

                            MAPIDummyNode dummyNode = new MAPIDummyNode();
                            dummyNode.AddNode(newTreeNode, true);
                        }
                    }
                    if (pfStore.HasMessages) { AddMessageNodes(pfStore.Messages, publicFolderStoreTn); }
                }

                m33w.Uninitialize();
            }
        }

        /// <summary>
        /// It is responsible for creating the child nodes in the nodes of the Explorer's tree when loading the mailbox store branch.
        /// </summary>
        /// <param name="mailboxStoreTn">Mailbox store node. Parent of the nodes to add.</param>
        public void Nodes_AddMailboxNodes(TreeNode mailboxStoreTn)
        {
            DiagnosticsService ds = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
            ds.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] {mailboxStoreTn},
                 System.Threading.Thread.CurrentThread.Name);

            MAPIMailboxStoreNode storeNode = (MAPIMailboxStoreNode) mailboxStoreTn.Tag;

            using (Mapi33Wrapper m33w = new Mapi33Wrapper(_exchange2007AdminAccount, _folderLevelMailBatchSize)) {
                m33w.Initialize(_remote, _exchangeServer);
                m33w.Logon(storeNode.ServerName);
                // Mirrors the public store check: the mount state is refreshed on the node, and
                // nothing is enumerated for an unmounted store.
                bool isMounted = m33w.MailboxStoreIsMounted();
                if (isMounted != storeNode.IsMounted) { storeNode.IsMounted = isMounted; }

                if (isMounted) {
                    // Every mailbox in the store gets a node. Counts are fetched with MailboxQuery
                    // only for mailboxes the node reports as backupable that are also containers,
                    // and mailbox nodes get no placeholder child here.
                    MAILBOX[] mailboxes = m33w.MailboxesEnumerate();
                    foreach (MAILBOX mailbox in mailboxes) {
                        MAPIMailboxNode node = new MAPIMailboxNode(mailbox);
                        node.AddNode(mailboxStoreTn, true);

                        if (node.IsBackupable) {
                            MAILBOX_INFO mailboxInfo = m33w.MailboxQuery(node.ID);
                            if (mailboxInfo.IsContainer) {
                                node.FoldersCount = mailboxInfo.FoldersCount;
                                node.MessagesCount = mailboxInfo.MessagesCount;
                                node.TotalItemsCount = mailboxInfo.TotalItemsCount;
                            }
                        }
                    }
                }
                m33w.Uninitialize();
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// It is responsible for obtaining the ID of the parent node of the specified node.
        /// </summary>
        /// <param name="node">Node.</param>
        /// <returns>Folder/Mailbox ID.</returns>
        private string GetParentFolderID(XmlNode node) {
            DiagnosticsService ds = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
            ds.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] {node},
                 System.Threading.Thread.CurrentThread.Name);

            XmlNode parentNode = node.ParentNode;
            string id = null;

            switch (parentNode.Name) {
                case "mailbox":
                    break;
                case "folder":
                case "public_folder":
                    id = parentNode.Attributes["ID"].Value;
                    break;
                default:
                    throw new Exception(string.Format("Unexpected object type: '{0}'", parentNode.Name));
            }
            return id;
        }

        /// <summary>
        /// It is responsible for obtaining the ID of the store where is the specified node.
        /// </summary>
        /// <param name="node">Node.</param>
        /// <returns>ID of store.</returns>
        private string GetStoreID(XmlNode node) {
            DiagnosticsService ds = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
            ds.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] {node},
                 System.Threading.Thread.CurrentThread.Name);

            XmlNode parentNode = node.ParentNode;
            string id = null;
            do {
                switch (parentNode.Name) {
                    case "mailbox":
                        id = parentNode.Attributes["ID"].Value;
                        break;
                    case "folder":
                    case "public_folder":
                        parentNode = parentNode.ParentNode;
                        break;
                    default:
                        throw new Exception(string.Format("Unexpected object type: '{0}'", parentNode.Name));
                }
            } while (id == null);
            return id;
        }

        /// <summary>
        /// It is responsible for obtaining the number of elements to process in the specified node (top level).
        /// </summary>
        /// <param name="node">Node.</param>
        /// <returns>Folder/Mailbox ID.</returns>
        private long NodeGetItemsCount(XmlNode node, Mapi33Wrapper m33w) {
            DiagnosticsService ds = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
            ds.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] {node, m33w},
                 System.Threading.Thread.CurrentThread.Name);

            // Counts work units, not messages. A checked mailbox counts its folders plus one more
            // when it holds any messages of its own, a checked folder counts 1, and an unchecked
            // node sums its children recursively.
            long count = 0;
            // Every node reached must carry a Checked attribute. The selection built by
            // MakeSelectionXmlDocument sets it on root, server, store, mailbox and folder.
            if (bool.Parse(node.Attributes["Checked"].Value)) {
                MAILBOX_INFO mInfo;

                switch (node.Name) {
                    case "mailbox":
                        mInfo = m33w.MailboxQuery(node.Attributes["ID"].Value);
                        // Example: a checked mailbox with FoldersCount 12 and MessagesCount 3
                        // counts 12 + 1 = 13. With MessagesCount 0 it counts 12.
                        count = mInfo.FoldersCount + Helper.IIf(mInfo.MessagesCount > 0, (long) 1, (long) 0);
                        break;
                    case "folder":
                    case "public_folder":
                        count = 1;
                        break;
                    // Message nodes are never expected in the selection, and a checked server or
                    // store falls into the default case. Both throw instead of counting zero.
                    case "message":
                        throw new MapiException(MapiErrorCodes.INVALIDARGUMENT,
                             string.Format("Argument 'node' defined an unexpected object type: '{0}'", node.Name));
                    default:
                        throw new MapiException(MapiErrorCodes.INVALIDARGUMENT,
                             string.Format("Argument 'node' defined an unhandled object type: '{0}'", node.Name));
                }
            } else {
                // Unchecked nodes contribute only through their children. An unchecked mailbox
                // holding one checked folder counts 1, and an unchecked node without children
                // counts 0.
                foreach (XmlNode child in node.ChildNodes) { count = count + NodeGetItemsCount(child, m33w); }
            }
            return count;
        }

        /// <summary>
        /// It is responsible for obtaining the number of items to backup, based on the defined selection.
        /// </summary>
        /// <returns>Elements to process.</returns>
        public long GetItemsTotalCount()
        {
            DiagnosticsService ds = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
            ds.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] {},
                 System.Threading.Thread.CurrentThread.Name);

            long count = 0;

            // One session logged on to _serverName serves the whole count, so TaskID must be set
            // first. Example: a whole mailbox with 12 folders and its own messages, plus one
            // folder of another mailbox, totals 13 + 1 = 14.
            using (Mapi33Wrapper m33w = new Mapi33Wrapper(_exchange2007AdminAccount, _folderLevelMailBatchSize)) {
                m33w.Initialize(_remote, _exchangeServer);
                m33w.Logon(_serverName);
                // Starts at the server elements, which are always unchecked, so the recursion
                // descends through the store down to the mailboxes and folders.
                foreach (XmlNode node in _selection.Document.SelectNodes(
                     string.Format("//{0}/{1}", "root", "server"))) {
                    count = count + NodeGetItemsCount(node, m33w);
                }
                m33w.Uninitialize();
            }
            return count;
        }
        #endregion //Private Methods

        #region Events Methods
        /// <summary>
        /// It is responsible for delegating the "onObjectSignaled" event received in the wrapper. 
        /// It set event data and raise the output event for success and warning objects.
        /// </summary>
        /// <param name="sender">Event receiver.</param>
        /// <param name="e">Mapi event data.</param>
        private void m33w_ObjectSignaled(object sender, ObjectEventArgs e) {

            DiagnosticsService ds = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
            ds.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] { sender, e },
                 System.Threading.Thread.CurrentThread.Name);

            // Only events of the backed-up items (PST folders) are forwarded. Events for mailboxes
            // and other objects are dropped before any action check.
            if (e.ObjectType != OBJECT_TYPE.MAPI_PST_FOLDER) { return; }

            switch (e.ActionType) {
                case ACTION_TYPE.BACKED_UP:
                case ACTION_TYPE.RESTORED:
                case ACTION_TYPE.NOT_FOUND:
                case ACTION_TYPE.NOTIFIED:
                    // BACKED_UP events are forwarded only when the event is marked IsBackup, while
                    // RESTORED, NOT_FOUND and NOTIFIED always are. Nothing is raised when no listener
                    // is attached.
                    if (e.ActionType == ACTION_TYPE.BACKED_UP && !e.IsBackup) { return; }
                    if (ObjectSignaled == null) { return; }

                    MAPIEventArgs mea = new MAPIEventArgs(e);
                    // A listener's exception is reported and swallowed, so it does not propagate
                    // back into the wrapper that raised the event.
                    try {
                        ObjectSignaled(this, mea);
                    } catch (Exception ex) {
                        DiagnosticsService ds2 = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
                        ds2.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] {},
                             System.Threading.Thread.CurrentThread.Name, ex.Message, ex.StackTrace);
                    }
                    break;
                // Any other action type on a message throws, and that exception does propagate
                // into the wrapper's event raise.
                default:
                    throw new Exception(string.Format("Unhandled ACTION_TYPE for object type '{0}': {1}",
                         e.ObjectType, e.ActionType));
            }
        }
        #endregion

        #region IBackendPlugin Members

        /// <summary>It is responsible for initiaizing the backup process and performing it.</summary>
        /// <param name="subject">
        /// Notifier for the backup progress.
        /// </param>
        /// <returns>Error code defining the execution result:
        /// <para>SUCCESS_RETURN_CODE: Successful execution</para>
        /// <para>NONE_ITEM_RETURN_CODE: Not performed in any item in the selection</para>
        /// <para>WARNING_RETURN_CODE: End due to an error in an itm selected</para>
        /// <para>SOME_ITEMS_RETURN_CODE: End due to an error on the input validation</para>
        /// </returns>
        public int Backup(GarneVio.Interfaces.INotifier subject)
        {
            DiagnosticsService ds = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
            ds.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] {},
                 System.Threading.Thread.CurrentThread.Name);

            // Requires TaskID and BackupDirectoryCreate first, because the wrapper logs on to
            // _serverName and writes into _backupDirectory. This wrapper is built with an extra
            // false argument that the browsing sessions do not pass.
            int result = 0;
            using (Mapi33Wrapper m33w = new Mapi33Wrapper(_exchange2007AdminAccount, false, _folderLevelMailBatchSize)) {
                m33w.Initialize(_remote, _exchangeServer);
                m33w.Logon(_serverName);

                // The handler is attached only for the duration of the wrapper call. Detaching
                // with a new delegate works because delegates with the same target and method
                // compare equal.
                m33w.ObjectSuccess += new Mapi33Wrapper.Object_EventHandler(m33w_ObjectSignaled);
                m33w.ObjectNotify += new Mapi33Wrapper.Object_EventHandler(m33w_ObjectSignaled);
                m33w.ObjectWarning += new Mapi33Wrapper.Object_EventHandler(m33w_ObjectSignaled);

                // The wrapper's integer result is returned unchanged as the plugin's return code.
                result = m33w.Backup(_backupDirectory, _selection.Document, subject);

                m33w.ObjectSuccess -= new Mapi33Wrapper.Object_EventHandler(m33w_ObjectSignaled);
                m33w.ObjectNotify -= new Mapi33Wrapper.Object_EventHandler(m33w_ObjectSignaled);
                m33w.ObjectWarning -= new Mapi33Wrapper.Object_EventHandler(m33w_ObjectSignaled);

                // If the wrapper reports no LastBackupDirectory, the whole execution directory is
                // deleted recursively and _backupDirectory is cleared. Otherwise the directory is
                // kept and exposed through LastBackupDirectory.
                _lastBackupDirectory = m33w.LastBackupDirectory;
                if (_lastBackupDirectory == null) { BackupDirectoryDelete(); }

                m33w.Uninitialize();
            }
            return result;
        }

        /// <summary>
        /// Root element for restore tree
        /// </summary>
        /// <returns></returns>
        public TreeNode GetRestoreRootItem() {
            DiagnosticsService ds = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
            ds.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] { },
                 System.Threading.Thread.CurrentThread.Name);

            TreeNode root;
            MAPIBaseNode node = null;
            try {
                // The root is normally built with a null exception. On failure the error is logged
                // and a root built from the exception is returned instead, so callers always get a
                // node.
                node = new MAPIRootNode(null);
                root = node.AddNode(null, true);
            } catch (Exception ex) {
                DiagnosticsService ds2 = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
                ds2.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] { },
                     System.Threading.Thread.CurrentThread.Name, ex.Message, ex.StackTrace);
                Logging.EventLogWriter.WriteError("Error getting root item for MS Exchange folder level items", ex,
                     KnownObjects.LogAction.Restore, KnownObjects.LogType.Exchange);
                node = new MAPIRootNode(ex);
                root = node.AddNode(null, true);
            }
            return root;
        }

        /// <summary>
        /// Gets Restorabe nodes for exchange mapi restore tree
        /// </summary>
        /// <param name="explorerTree"></param>
        /// <returns></returns>
        public TreeNode GetRestoreItems(XmlDocument explorerTree) {
            DiagnosticsService ds = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
            ds.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] {explorerTree},
                 System.Threading.Thread.CurrentThread.Name);

            TreeNode root = null;
            try {
                // Restore trees are rebuilt from the saved explorer XML without contacting any
                // server, as root, store, mailbox, folder and message.
                MAPIRootNode mrn = new MAPIRootNode(null);
                root = mrn.AddNode(null, true);
                foreach (XmlNode store in explorerTree.SelectNodes(
                     string.Format("//{0}/{1}", "root", "store"))) {
                    // Only stores whose ForMailboxes is true are shown; every other store element
                    // is skipped with all its contents.
                    if (bool.Parse(store.Attributes["ForMailboxes"].Value)) {
                        MAPIMailboxStoreNode msn = new MAPIMailboxStoreNode(store);
                        TreeNode storeNode = msn.AddNode(root, true);
                        // Every child of a mailbox store is treated as a mailbox. Inside a
                        // mailbox, only folder and message elements are picked, by name.
                        foreach (XmlNode mailbox in store.ChildNodes) {
                            MAPIMailboxNode mn = new MAPIMailboxNode(mailbox);
                            TreeNode mailboxNode = mn.AddNode(storeNode, true);

                            foreach (XmlNode folder in mailbox.SelectNodes("folder")) {
                                MAPIFolderNode fn = new MAPIFolderNode(folder);
                                TreeNode folderNode = fn.AddNode(mailboxNode, false);

                                // Deeper folders are walked by the XmlNode overload of
                                // AddFolderNodes, which adds subfolders before messages at every
                                // level, matching this loop.
                                if (fn.HasSubfolders) { AddFolderNodes(folder, folderNode); }
                                if (fn.HasMessages) { AddMessageNodes(folder.SelectNodes("message"), folderNode); }
                            }
                            if (mn.HasMessages) { AddMessageNodes(mailbox.SelectNodes("message"), mailboxNode); }
                        }
                    }
                }
            } catch (Exception ex) {
                // Any failure discards the partly built tree. The error is written to the event
                // log with the Restore action, and an error root built from the exception replaces
                // the tree.
                DiagnosticsService ds2 = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
                ds2.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] {},
                     System.Threading.Thread.CurrentThread.Name, ex.Message, ex.StackTrace);
                Logging.EventLogWriter.WriteError("Error retrieving root items for MS Exchange folder level items", ex,
                     KnownObjects.LogAction.Restore, KnownObjects.LogType.Exchange);
                MAPIRootNode node = new MAPIRootNode(ex);
                root = node.AddNode(null, true);
            }
            return root;
        }

        /// <summary>
        /// Perform an Exchange Restore
        /// </summary>
        /// <param name="backupDirectory"></param>
        /// <param name="serverName"></param>
        /// <param name="clearMailbox"></param>
        /// <param name="overwrite"></param>
        /// <param name="subject"></param>
        /// <param name="restoreDirectory"></param>
        /// <returns></returns>
        public bool Restore(string backupDirectory, string serverName, bool clearMailbox, bool overwrite, GarneVio.Interfaces.INotifier subject, string restoreDirectory) {
            DiagnosticsService ds = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
            ds.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] {backupDirectory, serverName, clearMailbox,
                overwrite, restoreDirectory}, System.Threading.Thread.CurrentThread.Name);

            bool result = false;

            // Restore logs on to the serverName argument rather than the task's server, so it
            // needs neither TaskID nor BackupDirectoryCreate.
            using (Mapi33Wrapper m33w = new Mapi33Wrapper(_exchange2007AdminAccount, _folderLevelMailBatchSize)) {
                m33w.Initialize(_remote, _exchangeServer);

                m33w.Logon(serverName);
                m33w.ObjectSuccess += new Mapi33Wrapper.Object_EventHandler(m33w_ObjectSignaled);
                m33w.ObjectNotify += new Mapi33Wrapper.Object_EventHandler(m33w_ObjectSignaled);
                m33w.ObjectWarning += new Mapi33Wrapper.Object_EventHandler(m33w_ObjectSignaled);

                // The result is true only when the wrapper returns exactly 0.
                result = m33w.Restore(backupDirectory, clearMailbox, overwrite, subject, restoreDirectory) == 0;

                m33w.ObjectSuccess -= new Mapi33Wrapper.Object_EventHandler(m33w_ObjectSignaled);
                m33w.ObjectNotify -= new Mapi33Wrapper.Object_EventHandler(m33w_ObjectSignaled);
                m33w.ObjectWarning -= new Mapi33Wrapper.Object_EventHandler(m33w_ObjectSignaled);
                m33w.Uninitialize();
            }
            return result;
        }

        /// <summary>
        /// It is responsible for obtaining the tracing mode defined in the AgentReports registry.
        /// </summary>
        /// <returns>Tracing mode.</returns>
        private TRACE_MODE GetTraceMode() {
            // Defaults to NONE. When the key exists but has no TraceMode value, NONE (0) is
            // written to it. When the key itself is absent, nothing is written.
            TRACE_MODE mode = TRACE_MODE.NONE;
            try {
                using (OwnRegistryKey key = new OwnRegistryKey(Registry.LocalMachine, REGISTRY_KEY_PATH, true)) {
                    if (key.Exists) {
                        if (key.HasValue("TraceMode")) {
                            // The registry value is cast to uint and then to the enum. Only 0 to 3
                            // are kept; anything else becomes NONE.
                            mode = (TRACE_MODE) (uint) key.GetData("TraceMode", 1);

                            switch (mode) {
                                case TRACE_MODE.NONE:
                                case TRACE_MODE.OUTPUT_WINDOW:
                                case TRACE_MODE.LOG_FILE:
                                case TRACE_MODE.EVENT_VIEWER_LOG:
                                    break;
                                default:
                                    mode = TRACE_MODE.NONE;
                                    break;
                            }
                        } else {
                            key.AddValue("TraceMode", (int) (uint) mode);
                        }
                    }
                }
                return mode;
            } catch (Exception) {
                // Any exception while reading or writing the registry disables tracing instead of
                // propagating.
                return TRACE_MODE.NONE;
            }
        }

        /// <summary>
        /// It is responsible for obtaining the tracing functions defined in the AgentReports registry.
        /// </summary>
        /// <returns>Tracing functions.</returns>
        private string GetFunctionsToTrace() {
            // Follows the same pattern as GetTraceMode: an existing key without FunctionsToTrace
            // is seeded with an empty string, and any exception returns an empty string.
            string functions = string.Empty;
            try {
                using (OwnRegistryKey key = new OwnRegistryKey(Registry.LocalMachine, REGISTRY_KEY_PATH, true)) {
                    if (key.Exists) {
                        if (key.HasValue("FunctionsToTrace")) {
                            functions = key.GetData("FunctionsToTrace", functions);
                        } else {
                            key.AddValue("FunctionsToTrace", functions);
                        }
                    }
                }
                return functions;
            } catch (Exception) {
                return string.Empty;
            }
        }

        /// <summary>
        /// It is responsible for obtaining the tracing file defined in the AgentReports registry.
        /// </summary>
        /// <returns>Tracing file.</returns>
        private string GetLogFilePath() {
            // The default is Helper.GetParentPath of the executable path followed by _MAPI.log. An
            // existing LogFilePath value overrides it, and a missing value is written with this
            // default.
            string path = string.Format("{0}_MAPI.log", Helper.GetParentPath((Application.ExecutablePath)));

            using (OwnRegistryKey key = new OwnRegistryKey(Registry.LocalMachine, REGISTRY_KEY_PATH, true)) {
                if (key.Exists) {
                    if (key.HasValue("LogFilePath")) {
                        path = key.GetData("LogFilePath", path);
                    } else {
                        key.AddValue("LogFilePath", path);
                    }
                }
            }
            return path;
        }

        /// <summary>
        /// It is responsible for creating child nodes of the mail folder element in the selection tree.
        /// </summary>
        /// <param name="folder">Folder.</param>
        /// <param name="parent">Parent node.</param>
        private void AddFolderNodes(FOLDER folder, TreeNode parent) {
            DiagnosticsService ds = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
            ds.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] {folder, parent},
                 System.Threading.Thread.CurrentThread.Name);

            foreach (FOLDER fo in folder.Folders) {
                MAPIBaseNode node = new MAPIFolderNode(fo);
                TreeNode nodetree = node.AddNode(parent, true);
                if (fo.HasSubfolders) { AddFolderNodes(fo, nodetree); }
                if (fo.HasMessages) { AddMessageNodes(fo.Messages, nodetree); }
            }
        }

        /// <summary>
        /// It is responsible for creating child nodes of the mail folder element in the selection tree.
        /// </summary>
        /// <param name="folder">Folder.</param>
        /// <param name="parent">Parent node.</param>
        private void AddFolderNodes(XmlNode folder, TreeNode parent) {
            DiagnosticsService ds = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
            ds.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] {folder, parent},
                 System.Threading.Thread.CurrentThread.Name);

            // Only direct folder children are selected, so each call handles one level and
            // recursion handles the rest. HasSubfolders and HasMessages come from the node built
            // for that element.
            foreach (XmlNode fo in folder.SelectNodes("folder")) {
                MAPIFolderNode node = new MAPIFolderNode(fo);
                TreeNode nodetree = node.AddNode(parent, true);
                if (node.HasSubfolders) { AddFolderNodes(fo, nodetree); }
                if (node.HasMessages) { AddMessageNodes(fo.SelectNodes("message"), nodetree); }
            }
        }

        /// <summary>
        /// It is responsible for creating child nodes of the message element in the selection tree.
        /// </summary>
        /// <param name="messages">Messages.</param>
        /// <param name="parent">Parent node.</param>
        private void AddMessageNodes(MESSAGE[] messages, TreeNode parent) {
            DiagnosticsService ds = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
            ds.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] {messages, parent},
                 System.Threading.Thread.CurrentThread.Name);

            // Each message becomes a MAPIMessageNode appended in array order, so an empty array
            // adds nothing.
            foreach (MESSAGE msg in messages) {
                MAPIBaseNode node = new MAPIMessageNode(msg);
                node.AddNode(parent, true);
            }
        }

        /// <summary>
        /// It is responsible for creating child nodes of the message element in the selection tree.
        /// </summary>
        /// <param name="messages">Messages.</param>
        /// <param name="parent">Parent node.</param>
        private void AddMessageNodes(XmlNodeList messages, TreeNode parent) {
            DiagnosticsService ds = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
            ds.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] {messages, parent},
                 System.Threading.Thread.CurrentThread.Name);

            // Message elements are appended in document order, and an empty list adds nothing.
            foreach (XmlNode message in messages) {
                MAPIMessageNode node = new MAPIMessageNode(message);
                node.AddNode(parent, true);
            }
        }

        #region OBSOLETE
        /// <summary>
        /// Loads backup configuration based on path parameters in <paramref name="serializedfile"></paramref>.
        /// </summary>
        /// <param name="serializedfile">Serialized file path with plugin data</param>
        /// <param name="reset">Indicates if the restore state must be reset before loading config.</param>
        /// <param name="useTempDirFromSerializedFile">To indicate if the temp directory from serialized file has to be used.</param>
        /// <returns>True on success, false otherwise.</returns>
        private bool LoadRestoreConfig(string serializedfile, bool reset, bool useTempDirFromSerializedFile) {
            return false;
        }
        #endregion // OBSOLETE
        /// <summary>
        /// The plugin always reports itself as backupable.
        /// </summary>
        public override bool IsBackupable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Make the root TreeNode with all the needed selection.
        /// </summary>
        /// <returns>TreeNode with the backup's tree selection.</returns>
        public TreeNode GetBackupItems()
        {
            DiagnosticsService ds = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
            ds.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] { },
                 System.Threading.Thread.CurrentThread.Name);

            TreeNode root = null;
            MAPIRootNode node = null;

            try {
                MAPIServerNode serverNode;
                MAPIDummyNode dummyNode;
                SERVER[] servers;
                SERVER_INFO si;

                using (Mapi33Wrapper m33w = new Mapi33Wrapper(_exchange2007AdminAccount, _folderLevelMailBatchSize)) {
                    m33w.Initialize(_remote, _exchangeServer);
                    // The root is created only after the wrapper initializes. If Initialize
                    // throws, the catch builds an error root instead.
                    node = new MAPIRootNode(null);
                    root = node.AddNode(null, true);

                    servers = m33w.ServersEnumerate();
                    // One session serves all servers by logging on to each in turn before
                    // ServerQuery. A server gets a store count and a placeholder child only when
                    // it is a container.
                    foreach (SERVER server in servers) {
                        m33w.Logon(server.Name);
                        serverNode = new MAPIServerNode(server);
                        TreeNode serverTreeNode = serverNode.AddNode(root, true);
                        si = m33w.ServerQuery();
                        if (si.IsContainer) {
                            serverNode.StoresCount = si.StoresCount;
                            dummyNode = new MAPIDummyNode();
                            dummyNode.AddNode(serverTreeNode, true);
                        }
                    }
                    m33w.Uninitialize();
                }
            } catch (Exception ex) {
                DiagnosticsService ds2 = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
                ds2.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] {},
                     System.Threading.Thread.CurrentThread.Name, ex.Message, ex.StackTrace);
                // Any failure replaces the whole tree with an error root, even after some servers
                // were added. The failure is logged with the Prebackup action.
                Logging.EventLogWriter.WriteError("Error getting MS Exchange folder level items that can be backed up",
                     ex, KnownObjects.LogAction.Prebackup, KnownObjects.LogType.Exchange);
                node = new MAPIRootNode(ex);
                root = node.AddNode(null, true);
            }

            return root;
        }

        /// <summary>
        /// Fill the given root TreeNode with all the needed selection.
        /// </summary>
        /// <param name="root">Root node of the backup's tree selection.</param>
        public void GetBackupItems(ref TreeNode root)
        {
            DiagnosticsService ds = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
            ds.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] { },
                 System.Threading.Thread.CurrentThread.Name);

            try {
                // Fills the caller's root in place after clearing its existing children, using the
                // same per-server steps as the overload above.
                root.Nodes.Clear();

                MAPIServerNode serverNode;
                MAPIDummyNode dummyNode;
                SERVER[] servers;
                SERVER_INFO si;

                using (Mapi33Wrapper m33w = new Mapi33Wrapper(_exchange2007AdminAccount, _folderLevelMailBatchSize)) {
                    m33w.Initialize(_remote, _exchangeServer);
                    servers = m33w.ServersEnumerate();
                    foreach (SERVER server in servers) {
                        m33w.Logon(server.Name);
                        serverNode = new MAPIServerNode(server);
                        TreeNode serverTreeNode = serverNode.AddNode(root, true);
                        si = m33w.ServerQuery();
                        if (si.IsContainer) {
                            serverNode.StoresCount = si.StoresCount;
                            dummyNode = new MAPIDummyNode();
                            dummyNode.AddNode(serverTreeNode, true);
                        }
                    }
                    m33w.Uninitialize();
                }
            } catch (Exception ex) {
                DiagnosticsService ds2 = GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance;
                ds2.ReportDiagnosticsInfo(DiagnosticLevel.VERBOSE, new object[] {},
                     System.Threading.Thread.CurrentThread.Name, ex.Message, ex.StackTrace);
                Logging.EventLogWriter.WriteError("Error getting MS Exchange folder level items that can be backed up",
                     ex, KnownObjects.LogAction.Prebackup, KnownObjects.LogType.Exchange);
                // On failure the caller's reference is replaced with a new error root. The
                // original root keeps whatever server nodes were added before the exception.
                MAPIRootNode node = new MAPIRootNode(ex);
                root = node.AddNode(null, true);
            }
        }

        public ArrayList Backup(string fullpath)
        {
            throw new Exception("Function with prototype 'public ArrayList Backup(string fullpath)' is not used");
        }

        public ArrayList Backup(object item)
        {
            throw new Exception("Function with prototype 'public ArrayList Backup(object item)' is not used");
        }
        #region obsolete
        public ArrayList GetValidPaths(string fullpath)
        {
            throw new Exception("Function with prototype 'public ArrayList GetValidPaths(string fullpath)' is not used");
        }

        public bool LoadConfig(PluginConfig cfg)
        {
            return false;
        }

        public PluginConfig GetConfig()
        {
            return null;
        }

        public bool Initialize()
        {
            return false;
        }
        public bool Initialize(PluginConfig config)
        {
            return false;
        }

        public TreeNode GetRestoreItems()
        {
            return null;
        }

        public bool LoadRestoreConfig(string serializedfile)
        {
            return LoadRestoreConfig(serializedfile, true, false);
        }
        #endregion // obsolete
        /// <summary>
        /// Loads backup configuration based on path parameters in <paramref name="serializedFile"></paramref>.
        /// </summary>
        /// <param name="serializedFile">Serialized file path with plugin data</param>
        /// <param name="reset">Indicates if the restore state must be reset before loading config after it has already been loaded.</param>
        /// <returns></returns>
        public bool LoadRestoreConfig(string serializedFile, bool reset)
        {
            return LoadRestoreConfig(serializedFile, reset, false);
        }

        /// <summary>
        /// Helps perform the actual restore functionality
        /// </summary>
        /// <returns>True on success, false otherwise.</returns>
        public bool DoRestore()
        {
            return false;
        }
        #endregion //Public Methods
    }
}
