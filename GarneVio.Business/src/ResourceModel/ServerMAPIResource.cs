using System;
using System.Xml;
using GarneVio.Common.XML;
using GarneVio.Plugins;
using GarneVio.Plugins.MAPI;

namespace GarneVio.Business.ResourceModel
{
    /// <summary>
    /// ServerMAPIResource encapsulates some informations including versions of all the resouces for MAPI backup in server side.
    /// </summary>
    [Serializable]
    public class ServerMAPIResource : Resource 
    {
        #region Fields

        private String _computerName;
        private String _storeFolderName;
        private Boolean _forMailboxes;
        private String _mailboxFolderName;
        private String _publicFolderFolderName;
        private string[] _folderFileNames;
        private uint _versionNumber;
        private ServerFile _file;

        #endregion

        #region Methods

        private void ClassInitialize(ServerFile file)
        {
            _file = file;
        }

        #endregion

        #region Constructors

        public ServerMAPIResource(ServerFile file)
            : base(file.FileName)
        {
            ClassInitialize(file);
        }

        #endregion

        #region Properties

        /// <summary>
        /// the version number of the item
        /// </summary>
        public uint VersionNumber
        {
            get { return _versionNumber; }
        }

        /// <summary>
        /// the computer name
        /// </summary>
        public String ComputerName
        {
            get { return _computerName; }
        }

        /// <summary>
        /// the store folder name which is saved on server
        /// </summary>
        public String StoreFolderName
        {
            get { return _storeFolderName; }
        }

        /// <summary>
        /// indicates that it's mailbox or public folder
        /// </summary>
        public Boolean ForMailboxes
        {
            get { return _forMailboxes; }
        }

        /// <summary>
        /// the public folder's folder name which is saved on server
        /// </summary>
        public String PublicFolderFolderName
        {
            get { return _publicFolderFolderName; }
        }

        /// <summary>
        /// the mailbox folder's folder name which is saved on server
        /// </summary>
        public String MailboxFolderName
        {
            get { return _mailboxFolderName; }
        }

        /// <summary>
        /// the XML document loaded from the catalog file.
        /// </summary>
        public XmlDocument CatalogXmlDoc
        {
            get 
            {
                #region if ever MAPI CatalogXmlDoc was never instantiated from local hard drive
                if (String.IsNullOrEmpty(_file.MAPI.CatalogXmlDoc.InnerXml)) 
                {
                    DownloadResourceInfo();
                }
                #endregion

                return _file.MAPI.CatalogXmlDoc; 
            }
        }

        /// <summary>
        /// contains the file names of all the files inside the folder, which may be a store folder or mailbox folder 
        /// or public folder folder. The files are catalog file, index txt file and mailbox (public folder) mbn file.
        /// </summary>
        public string[] FolderFileNames
        {
            get { return _folderFileNames; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// load the information inside the XML catalog file
        /// </summary>
        /// <param name="catalogXmlFilePath">the XML catalog file path</param>
        public void LoadResourceInfoFromFile(string catalogXmlFilePath)
        {
            _file.MAPI.LoadResourceInfoFromFile(_versionNumber, catalogXmlFilePath);
            Initialize();
        }

        /// <summary>
        /// download all the related files from the server and reserve them in the specific local path.
        /// and then load the contents of the catalog file
        /// </summary>
        public void DownloadResourceInfo()
        {
            if (String.IsNullOrEmpty(_file.MAPI.CatalogXmlDoc.InnerXml))
                _file.MAPI.DownloadResourceInfo(_versionNumber);
            Initialize();
        }

        public void InitializeFromMbn()
        {
            #region get related informations
            VERSION MAPIVersion = _file.MAPI.VersionFromMbn;
            _computerName = MAPIVersion.ComputerName;
            _storeFolderName = MAPIVersion.StoreFolderName;
            _versionNumber = MAPIVersion.Number;
            _forMailboxes = MAPIVersion.ForMailboxes;
            if (_forMailboxes)
                _mailboxFolderName = MAPIVersion.MailboxFolderName;
            else
                _publicFolderFolderName = MAPIVersion.PublicFolderFolderName;
            #endregion

        }

        /// <summary>
        /// initialize this object
        /// </summary>
        public void Initialize()
        {
            #region get related informations
            _computerName = _file.MAPI.ComputerName;
            _storeFolderName = _file.MAPI.StoreFolderName;
            _versionNumber = _file.MAPI.VersionNumber;
            _forMailboxes = _file.MAPI.ForMailboxes;
            if (_forMailboxes)
                _mailboxFolderName = _file.MAPI.MailboxFolderName;
            else
                _publicFolderFolderName = _file.MAPI.PublicFolderFolderName;
            _folderFileNames = _file.MAPI.FolderFileNames;
            #endregion

        }

        #endregion
    }
}
