/*
 * Models a backed-up file on the server as a Resource, with its size, version list and retention.
 * The computer, directory and local path are parsed from its backslash-separated Name. Versions
 * are fetched from the server on first use when none were given. Delete asks the server for a
 * retention delete but holds back Exchange items when the server is too old. Files built from a
 * MAPI node carry a MAPI_INFO, which loads the node's Catalog.xml, trims it to the branch leading
 * to that node, and gathers the folder, message and attachment file names beneath it.
 */
using System;
using System.ComponentModel;
using System.IO;

using GarneVio.Client.Shared.SystemCore;
using GarneVio.Client.Shared.Text;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.KnownObjects;
using GarneVio.Logging;
using GarneVio.Resources;
using GarneVio.Service.Communication;
using GarneVio.Business.Common;
using GarneVio.Plugins.MAPI;
using System.Xml;
using GarneVio.Common.XML;
using GarneVio.Business.Backuper;
using GarneVio.Business.Backuper.Plugins.MAPI;
using GarneVio.Business.Backuper.Service;
using GarneVio.Entities.Settings;

namespace GarneVio.Business.ResourceModel
{
    /// <summary>
    /// Name starts with the computer and continues with the server-side path, for example
    /// "PC1\Data\a.txt". Computer, Directory and FileName all parse it.
    /// </summary>
    [Serializable]
    public class ServerFile : Resource
    {
        #region private members

        private Int64 size;
        /// <summary>
        /// Set only through the NumberOfVersions property or Clone; both constructors leave it at
        /// 0.
        /// </summary>
        private Int64 numberOfVersions;
        /// <summary>
        /// Null until a constructor supplies it or the Versions getter fetches it.
        /// </summary>
        private FileVersion[] versions;
        private bool isLastVersionPending;

        /// <summary>
        /// True only for files built from a MAPIBaseNode. It makes FileName return Name unchanged.
        /// </summary>
        private bool forMAPI = false;
        MAPI_INFO mapiInfo;
        
        #endregion

        #region public members

        /// <summary>
        /// Describes one Exchange mailbox or public-folder node for restore: which computer and
        /// store folders hold it, and which folder, message and attachment files belong under it
        /// according to that version's Catalog.xml. Call LoadResourceInfoFromFile or
        /// DownloadResourceInfo, directly or through CatalogXmlDoc, before reading the file-name
        /// arrays.
        /// </summary>
        [Serializable]
        public class MAPI_INFO
        {
            /// <summary>
            /// The 1-based version that CatalogXmlDoc uses when it downloads on demand; it stays 0
            /// until set.
            /// </summary>
            private UInt32 _versionNumber;
            /// <summary>
            /// An empty InnerXml on this document means no catalog has been loaded yet.
            /// </summary>
            private PlainXmlDocument _catalogXmlDoc = new PlainXmlDocument();
            /// <summary>
            /// Scratch lists that each CollectFileNames call rebuilds and then copies into the
            /// string arrays below.
            /// </summary>
            private System.Collections.ArrayList _attachmentFiles;
            private System.Collections.ArrayList _messageFiles;
            private System.Collections.ArrayList _folderFiles;

            private MAPIBaseNodeStruct _mbn;
            private string _computerName;

            private bool _forMailboxes;
            private string _storeFolderName;
            private string _mailboxFolderName;
            private string _publicFolderFolderName;

            /// <summary>
            /// These are null after the parameterless constructor and empty arrays after the
            /// MAPIBaseNode constructor. Each one is replaced only when a collection pass finds at
            /// least one name of its kind.
            /// </summary>
            private string[] _attachmentFileNames;
            private string[] _messageFileNames;
            private string[] _folderFileNames;

            public MAPI_INFO()
            {
            }
            /// <summary>
            /// Keeps only the node's name, ID and versions, through MAPIBaseNodeStruct.
            /// </summary>
            public MAPI_INFO(MAPIBaseNode mbn)
            {
                this._mbn = new MAPIBaseNodeStruct(mbn);
                this._attachmentFileNames = new string[0];
                this._messageFileNames = new string[0];
                this._folderFileNames = new string[0];
            }
            /// <summary>
            /// Walks the catalog depth-first from node. A mailbox descends into its folders. A
            /// folder adds its messages and subfolders and then its own FileName, so nested names
            /// come before their parent's name. A message adds the file name from its Path and then
            /// its attachments, and an attachment adds the file name from its Path. Children are
            /// selected only by these names, so other child elements are skipped, but a start node
            /// with any other tag throws.
            /// </summary>
            private void CollectFiles(XmlNode node)
            {
                switch (node.Name)
                {
                    case "mailbox":
                        foreach (XmlNode folderNode in node.SelectNodes("folder"))
                        {
                            CollectFiles(folderNode);
                        }
                        break;

                    case "folder":
                        foreach (XmlNode messageNode in node.SelectNodes("message"))
                        {
                            CollectFiles(messageNode);
                        }
                        foreach (XmlNode subFolderNode in node.SelectNodes("folder"))
                        {
                            CollectFiles(subFolderNode);
                        }

                        string folderFileName = node.Attributes["FileName"].Value;
                        this._folderFiles.Add(folderFileName);
                        break;

                    case "message":
                        string messagePath = node.Attributes["Path"].Value;
                        // Only the file-name part of Path is kept, so "x\y\m1.msg" gives "m1.msg".
                        string messageFileName = System.IO.Path.GetFileName(messagePath);
                        this._messageFiles.Add(messageFileName);

                        foreach (XmlNode attachmentNode in node.SelectNodes("attachment"))
                        {
                            CollectFiles(attachmentNode);
                        }
                        break;

                    case "attachment":
                        string attachmentPath = node.Attributes["Path"].Value;
                        string attachmentFileName = System.IO.Path.GetFileName(attachmentPath);
                        this._attachmentFiles.Add(attachmentFileName);
                        break;

                    default:
                        throw new Exception(string.Format("Unsupported node tag: {0}", node.Name));
                }
            }
            /// <summary>
            /// Trims the catalog upward from node. At each level it sets Checked to "False" and
            /// removes every same-named sibling with a different ID, then repeats on the parent
            /// until it has handled a mailbox element. For a message in folder A of mailbox M, this
            /// removes the other messages in A, the folders beside A and the mailboxes beside M,
            /// while A's subfolders stay.
            /// </summary>
            private void RemoveSiblings(XmlNode node)
            {
                node.Attributes["Checked"].Value = false.ToString();
                
                // Siblings are gathered into a separate list before any removal, so the tree is
                // not changed while the SelectNodes result is still being enumerated.
                System.Collections.ArrayList siblings = new System.Collections.ArrayList();
                foreach (XmlNode sibling in node.ParentNode.SelectNodes(node.Name))
                {
                    siblings.Add(sibling);
                }
                foreach (XmlNode child in siblings)
                {
                    // The node itself is kept by comparing ID attributes; any sibling that shares
                    // its ID stays as well.
                    if (child.Attributes["ID"].Value != node.Attributes["ID"].Value)
                    {
                        node.ParentNode.RemoveChild(child);
                    }
                }

                if (node.Name != "mailbox")
                {
                    this.RemoveSiblings(node.ParentNode);
                }
            }
            /// <summary>
            /// Finds the element, anywhere in the document, whose tag is the node name and whose ID
            /// attribute matches, and throws if there is none. A mailbox is returned untouched. Any
            /// other node has its branch trimmed and is then marked Checked "True"; that assignment
            /// must come after RemoveSiblings, which sets it to "False".
            /// </summary>
            private XmlNode TrimCatalog(XmlDocument catalogXmlDoc)
            {
                XmlNode node = catalogXmlDoc.SelectSingleNode(string.Format("//{0}[@ID='{1}']", this._mbn.NodeName, this._mbn.ID));
                if (node == null)
                {
                    throw new Exception(string.Format("Failed to find XmlNode with ID '{0}'", this._mbn.ID));
                }
                if (node.Name != "mailbox")
                {
                    RemoveSiblings(node);
                    node.Attributes["Checked"].Value = true.ToString();
                }

                return node;
            }
            /// <summary>
            /// Copies the fields of the node's first version entry into a new VERSION.
            /// </summary>
            public VERSION VersionFromMbn
            {
                get
                {
                    return new VERSION()
                    {
                        ComputerName = this._mbn.Versions[0].ComputerName,
                        Created = this._mbn.Versions[0].Created,
                        ForMailboxes = this._mbn.Versions[0].ForMailboxes,
                        MailboxFolderName = this._mbn.Versions[0].MailboxFolderName,
                        Modified = this._mbn.Versions[0].Modified,
                        Number = this._mbn.Versions[0].Number,
                        PublicFolderFolderName = this._mbn.Versions[0].PublicFolderFolderName,
                        Size = this._mbn.Versions[0].Size,
                        StoreFolderName = this._mbn.Versions[0].StoreFolderName
                    };
                }
            }
            /// <summary>
            /// Resets the three lists, collects names from node, then copies each non-empty list
            /// into its array.
            /// </summary>
            private void CollectFileNames(XmlNode node)
            {
                this._attachmentFiles = new System.Collections.ArrayList();
                this._messageFiles = new System.Collections.ArrayList();
                this._folderFiles = new System.Collections.ArrayList();
                CollectFiles(node);

                if (this._folderFiles.Count > 0)
                {
                    this._folderFileNames = new string[this._folderFiles.Count];
                    this._folderFiles.CopyTo(this._folderFileNames);
                }
                if (this._messageFiles.Count > 0)
                {
                    this._messageFileNames = new string[this._messageFiles.Count];
                    this._messageFiles.CopyTo(this._messageFileNames);
                }
                if (this._attachmentFiles.Count > 0)
                {
                    this._attachmentFileNames = new string[this._attachmentFiles.Count];
                    this._attachmentFiles.CopyTo(this._attachmentFileNames);
                }
            }
            /// <summary>
            /// versionNumber is 1-based, so 1 reads Versions[0]. Takes the location fields from
            /// that version, keeping the mailbox folder name or the public folder name according to
            /// ForMailboxes. It then loads the catalog from a local file, which is left in place,
            /// trims it and collects the names.
            /// </summary>
            public void LoadResourceInfoFromFile(UInt32 versionNumber, string catalogXmlFilePath)
            {
                VERSION version = this._mbn.Versions[versionNumber - 1];

                this._computerName = version.ComputerName;
                this._storeFolderName = version.StoreFolderName;

                this._forMailboxes = version.ForMailboxes;
                if (this._forMailboxes)
                {
                    this._mailboxFolderName = version.MailboxFolderName;
                }
                else
                {
                    this._publicFolderFolderName = version.PublicFolderFolderName;
                }

                this._catalogXmlDoc.Document.Load(catalogXmlFilePath);
                XmlNode node = TrimCatalog(this._catalogXmlDoc.Document);

                CollectFileNames(node);
            }
            /// <summary>
            /// Follows the same steps as LoadResourceInfoFromFile, but first fetches Catalog.xml
            /// from the server into the MAPI backend's temporary directory. That directory is
            /// deleted and recreated before the download so that no older file is picked up. The
            /// downloaded file is deleted once loaded, and the finally block removes the directory
            /// even when a step throws.
            /// </summary>
            public void DownloadResourceInfo(UInt32 versionNumber)
            {
                MAPIBackend mapiBackend = PluginConstants.MapiBackend;

                try
                {
                    VERSION version = this._mbn.Versions[versionNumber - 1];

                    this._computerName = version.ComputerName;
                    this._storeFolderName = version.StoreFolderName;

                    this._forMailboxes = version.ForMailboxes;
                    if (this._forMailboxes)
                    {
                        this._mailboxFolderName = version.MailboxFolderName;
                    }
                    else
                    {
                        this._publicFolderFolderName = version.PublicFolderFolderName;
                    }

                    if (System.IO.Directory.Exists(mapiBackend.MAPITempDirectory))
                    {
                        System.IO.Directory.Delete(mapiBackend.MAPITempDirectory, true);
                    }
                    System.IO.Directory.CreateDirectory(mapiBackend.MAPITempDirectory);

                    string resourceDirectory;

                    // The resource's server directory depends on whether it is a mailbox or a
                    // public folder.
                    if (this._forMailboxes)
                    {
                        resourceDirectory = MAPIHelper.Server_GetMailboxDirectory(this._storeFolderName, this._mailboxFolderName);
                    }
                    else
                    {
                        resourceDirectory = MAPIHelper.Server_GetPublicFolderDirectory(this._storeFolderName, this._publicFolderFolderName);
                    }
                    MapiLoader mapiLoader = new MapiLoader(BackupService.Instance, ServiceSettingsEngine.Instance.Settings);
                    string catalogXmlFilePath = mapiLoader.DownloadMapiFile(resourceDirectory, "Catalog.xml", mapiBackend.MAPITempDirectory, this._computerName, null);
                    this._catalogXmlDoc.Document.Load(catalogXmlFilePath);
                    File.Delete(catalogXmlFilePath);

                    XmlNode node = TrimCatalog(this._catalogXmlDoc.Document);

                    CollectFileNames(node);
                }
                finally
                {
                    if (mapiBackend.MAPITempDirectory != null)
                    {
                        if (System.IO.Directory.Exists(mapiBackend.MAPITempDirectory))
                        {
                            System.IO.Directory.Delete(mapiBackend.MAPITempDirectory, true);
                        }
                    }
                }
            }

            public UInt32 VersionNumber
            {
                get { return this._versionNumber; }
                set { this._versionNumber = value; }
            }
            public string ComputerName
            {
                get { return this._computerName; }
            }
            public string StoreFolderName
            {
                get { return this._storeFolderName; }
            }
            public string PublicFolderFolderName
            {
                get { return this._publicFolderFolderName; }
            }
            public string MailboxFolderName
            {
                get { return this._mailboxFolderName; }
            }
            public bool ForMailboxes
            {
                get { return this._forMailboxes; }
            }
            /// <summary>
            /// Loads lazily: when nothing has been loaded yet, it downloads the catalog for
            /// VersionNumber. VersionNumber therefore needs a valid 1-based value before the first
            /// read.
            /// </summary>
            public XmlDocument CatalogXmlDoc
            {
                get
                {
                    if (string.IsNullOrEmpty(this._catalogXmlDoc.Document.InnerXml))
                    {
                        DownloadResourceInfo(this._versionNumber);
                    }
                    return this._catalogXmlDoc.Document;
                }
            }
            public string[] AttachmentFileNames
            {
                get { return this._attachmentFileNames; }
            }
            public string[] MessageFileNames
            {
                get { return this._messageFileNames; }
            }
            public string[] FolderFileNames
            {
                get { return this._folderFileNames; }
            }
        }

        public Boolean ForMAPI { get { return this.forMAPI; } }
        public MAPI_INFO MAPI { get { return this.mapiInfo; } }
        
        public ServerFile(String name, Int64 size, FileVersion[] versions) : base(name)
        {
            this.size = size;
            this.versions = versions;
        }
        /// <summary>
        /// Builds a MAPI file named after the node's text; size is left at 0.
        /// </summary>
        public ServerFile(MAPIBaseNode mbn, FileVersion[] versions)
            : base(mbn.Text)
        {
            this.forMAPI = true; ;
            this.mapiInfo = new MAPI_INFO(mbn);
            this.versions = versions;
        }

        public bool IsLastVersionPending
        {
            get { return isLastVersionPending; }
            set { isLastVersionPending = value; }
        }

        public Int64 NumberOfVersions
        {
            get { return numberOfVersions; }
            set { numberOfVersions = value; }
        }

        public Int64 Size
        {
            get { return size; }
            set { size = value; }
        }

        /// <summary>
        /// A non-MAPI name gives its last segment, so "PC1\Data\a.txt" gives "a.txt". A MAPI name
        /// is returned whole.
        /// </summary>
        public String FileName
        {
            get
            {
                if (!this.ForMAPI)
                {
                    return System.IO.Path.GetFileName(Name);
                }
                else
                {
                    return this.Name;
                }
            }
        }

        public String Extension
        {
            get { return System.IO.Path.GetExtension(Name); }
        }

        /// <summary>
        /// Returns the text between the first and last separator, including the leading one. In
        /// "PC1\Data\Docs\a.txt" the separators sit at 3 and 13, so Substring(3, 10) gives
        /// "\Data\Docs". With one separator or none, the result is empty.
        /// </summary>
        public String Directory
        {
            get
            {
                Int32 fileDelimiterPosition = Name.IndexOf(System.IO.Path.DirectorySeparatorChar);
                Int32 lastFileDelimiterPosition = Name.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                String directory = string.Empty;
                if (fileDelimiterPosition != lastFileDelimiterPosition)
                {
                    directory = Name.Substring(fileDelimiterPosition, lastFileDelimiterPosition - fileDelimiterPosition);
                }
                return directory;
            }
        }

        /// <summary>
        /// Returns the text before the first separator, "PC1" in the example above. It throws
        /// ArgumentOutOfRangeException when Name has no separator.
        /// </summary>
        public String Computer
        {
            get { return Name.Substring(0, Name.IndexOf(System.IO.Path.DirectorySeparatorChar)); }
        }

        public FileVersion[] Versions
        {
            // Fetches on first read. A null result from GetVersions is stored as null, so the next
            // read asks the server again.
            get { return versions ?? (versions = GetVersions()); }
        }

        /// <summary>
        /// Returns the last entry of Versions, or null when there are none; this read may trigger
        /// the lazy fetch.
        /// </summary>
        public FileVersion LatestVersion
        {
            get
            {
                if (Versions == null || Versions.Length <= 0) return null;
                return Versions[Versions.Length - 1];
            }
        }

        public int RetentionValue { get; set; }

        /// <summary>
        /// Defaults to <see langword="false"/>
        /// </summary>
        [DefaultValue(false)]
        public bool UseDelayCopy { get; set; }

        [DefaultValue(null)]
        public string PluginPrefix { get; set; }

        /// <summary>
        /// Without a PluginPrefix this is just FileName. Otherwise every "_Root" becomes ":" and
        /// "Computer\PluginPrefix" is removed. With prefix "Plug", "PC1\Plug\C_Root\Data\a.txt"
        /// becomes "PC1\Plug\C:\Data\a.txt", then "\C:\Data\a.txt", and finally "C:\Data\a.txt"
        /// once the leading separator is trimmed.
        /// </summary>
        public string LocalFullPath
        {
            get
            {
                if (string.IsNullOrEmpty(PluginPrefix))
                {
                    return FileName;
                }

                return Name
                  .Replace("_Root", ":")
                  .Replace(System.IO.Path.Combine(Computer, PluginPrefix), string.Empty)
                  .TrimStart(System.IO.Path.DirectorySeparatorChar);
            }
        }

        #endregion

        public override string ToString()
        {
            return FileName + "   ID: " + ID;
        }

        /// <summary>
        /// Asks the server for this file's versions by FileName and Directory on Computer. Any
        /// failure is logged to client and server and gives null.
        /// </summary>
        protected FileVersion[] GetVersions()
        {
            try
            {
                return RetryProcessHelper.GetFileObject(new FileInformation { Name = FileName, Path = Directory }, Computer);
            }
            catch (Exception exception)
            {
                EventLogWriter.WriteError(MessageFormat.DoFormat(ResourceStrings.GetString("VERSION_DOWNLOAD_FAILED"), Name),
                                exception, LogAction.RestoringFiles, LogType.LogToClientAndServer);
            }

            return null;
        }

        public override void Delete(DeleteCriteria criteria)
        {
            try
            {
                // On this branch nothing is deleted; the user only sees the error dialog.
                if (IsExchangeItem && !IsExchangeDeleteImplemented)
                {
                    MessageDialogs.ShowErrorMessage(
                        string.Format("{0} {1}", ResourceStrings.GetString("EXCHANGE_STOREVERSION_NOT_DELETED"),
                                      ResourceStrings.GetString("FUNCTIONALITY_NOT_PRESENT_SERVER_TOO_OLD")),
                        ResellerResources.Instance.Title);
                }
                else
                {
                    // Every other file is sent to the server as a retention delete.
                    CommunicationService.Service.RetentionDeleteFile(new FileInformation { Name = FileName, Path = Directory }, Computer, criteria);
                }
            }
            catch (Exception exception_)
            {
                // A message containing this code, matched ordinally and ignoring case, produces
                // the CANNOT_DELETE_SOURCEFILE notice instead of an error log entry.
                if (exception_.Message.IndexOf("BAWS009004", System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    MessageDialogs.ShowInformationMessage(ResourceStrings.GetString("CANNOT_DELETE_SOURCEFILE"));
                }
                else
                {
                    EventLogWriter.WriteError(MessageFormat.DoFormat(ResourceStrings.GetString("DELETE_SERVER_FILE_FAILED"), Name), exception_,
                                  LogAction.RestoringFiles, LogType.LogToClientAndEventLog);
                }
            }
        }

        /// <summary>
        /// Copies name, size, versions, MAPI state, prefix, retention and version count. Reading
        /// Versions here may fetch from the server. The clone shares the same MAPI_INFO instance,
        /// so a catalog loaded through one is seen by the other. IsLastVersionPending and
        /// UseDelayCopy keep their defaults.
        /// </summary>
        public override Resource Clone()
        {
            ServerFile clone = new ServerFile(Name, Size, Versions);
            clone.forMAPI = this.forMAPI;
            clone.mapiInfo = this.mapiInfo;
            clone.PluginPrefix = this.PluginPrefix;
            clone.RetentionValue = this.RetentionValue;
            clone.numberOfVersions = this.numberOfVersions;
            return clone;
        }

        /// <summary>
        /// True for a name with exactly five backslash-separated parts whose second part is
        /// "MSExchange", for example "PC1\MSExchange\a\b\c".
        /// </summary>
        private bool IsExchangeItem
        {
            get
            {
                string[] fileParts = Name.Split('\\');
                return (fileParts.Length == 5 && fileParts[1] == "MSExchange");
            }
        }

        private static bool IsExchangeDeleteImplemented
        {
            get
            {
                try
                {
                    return CommunicationService.IsServerAbove(new[] { 3, 9, 2, 0 });
                }
                catch (Exception)
                {
                    //No worries, present a nice front instead of letting the user see this issue
                    return false;
                }
            }
        }

        /// <summary>
        /// Produces the same FileName and Directory pair that GetVersions and Delete send to the
        /// server.
        /// </summary>
        public static explicit operator FileInformation(ServerFile serverFile)
        {
            return new FileInformation { Name = serverFile.FileName, Path = serverFile.Directory };
        }
    }

    /// <summary>
    /// A serializable snapshot of a MAPIBaseNode's tag name, ID and versions. MAPI_INFO uses
    /// NodeName and ID to find the node in the catalog, and Versions for location and version
    /// details.
    /// </summary>
    [Serializable]
    public struct MAPIBaseNodeStruct
    {
        public string NodeName;
        public string ID;
        public VERSIONS Versions;

        public MAPIBaseNodeStruct(MAPIBaseNode mbn)
        {
            NodeName = mbn.NodeName;
            ID = mbn.ID;
            Versions = mbn.Versions;
        }
    }
}
