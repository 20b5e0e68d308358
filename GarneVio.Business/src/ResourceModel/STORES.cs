using System;
using System.Collections;
using System.Xml;
using GarneVio.Common.XML;

namespace GarneVio.Business.ResourceModel
{
    /// <summary>
    /// MAILBOX struct encapsulates the following informations of a specific mailbox being deleted on client side:
    /// 1, Name
    /// 2, Folder Name
    /// 3, ID
    /// 4, path of the catalog XML file of the server side backup version
    /// </summary>
    [Serializable]
    public class MAILBOX
    {
        #region Fields

        private String _name;
        private String _folderName;
        private String _id;
        private String _catalogFilePath;
        private PlainXmlDocument _catalogXmlDoc = new PlainXmlDocument();

        #endregion

        #region Constructors

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="folderName">Folder Name</param>
        /// <param name="name">Name</param>
        /// <param name="id">ID</param>
        /// <param name="catalogFilePath">the path points to the catalog XML file</param>
        public MAILBOX(string folderName, string name, string id, string catalogFilePath)
        {
            _folderName = folderName;
            _name = name;
            _id = id;
            _catalogFilePath = catalogFilePath;
        }

        #endregion

        #region Properties

        /// <summary>
        /// the Name
        /// </summary>
        public String Name
        {
            get { return _name; }
        }

        /// <summary>
        /// the Folder Name
        /// </summary>
        public String FolderName
        {
            get { return _folderName; }
        }

        /// <summary>
        /// the ID
        /// </summary>
        public String ID
        {
            get { return _id; }
        }

        /// <summary>
        /// the XML document loaded from the catalog file.
        /// </summary>
        public XmlDocument CatalogXmlDoc
        {
            get
            {
                if (String.IsNullOrEmpty(_catalogXmlDoc.Document.InnerXml))
                {
                    _catalogXmlDoc.Document.Load(_catalogFilePath);
                }
                
                return _catalogXmlDoc.Document;
            }
        }

        #endregion
    }

    #region MAILBOXES struct

    /// <summary>
    /// MAILBOXES struct is a list of MAILBOX struct objects
    /// </summary>
    [Serializable]
    public class MAILBOXES:IEnumerable
    {
        #region Fields

        private ArrayList _list;
        private STORE _owner;

        #endregion

        #region Constructors

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="owner">
        /// the STORE struct object contains this MAILBOXES list. 
        /// This function ensures that a MAILBOXES list can only be instantiated 
        /// by a STORE struct object.
        /// </param>
        public MAILBOXES(STORE owner)
        {
            _owner = owner;
            _list = new ArrayList();
        }

        #endregion

        #region Properties

        /// <summary>
        /// count of MAILBOX struct object inside the MAILBOXES struct
        /// </summary>
        public uint Count
        {
            get { return (uint)_list.Count; }
        }

        /// <summary>
        /// the indexer of MAILBOXES so that MAILBOX struct object could be retrieved by index.
        /// </summary>
        public MAILBOX this[uint index]
        {
            get { return (MAILBOX)_list[(int)index]; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// add a MAILBOX struct object into MAILBOXES struct.
        /// </summary>
        /// <param name="folderName">folder name of MAILBOX object to be added</param>
        /// <param name="catalogXmlFilePath">catalog file path</param>
        public void Add(string folderName, string catalogXmlFilePath)
        {
            XmlNode node = _owner.MailboxesXmlDoc.SelectSingleNode(
                string.Format("//{0}/{1}[@FolderName='{2}']",
                "store", 
                "mailbox",
                folderName));

            string name = node.Attributes["Name"].Value;
            string id = node.Attributes["ID"].Value;

            MAILBOX mailbox = new MAILBOX(folderName, name, id, catalogXmlFilePath);
            _list.Add(mailbox);
        }

        /// <summary>
        /// return an enumerator so that this struct can be enumerated.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            MAILBOX[] mailboxArray = new MAILBOX[_list.Count];
            for (int i = 0; i < _list.Count; i++)
            {
                mailboxArray[i] = (MAILBOX)_list[i];
            }
            return mailboxArray.GetEnumerator();
        }

        #endregion
    }

    #endregion

    #region PUBLIC_FOLDER struct

    /// <summary>
    /// PUBLIC_FOLDER struct encapsulates the following informations of a specific public folder being deleted on client side:
    /// 1, Name
    /// 2, Folder Name
    /// 3, ID
    /// 4, path of the catalog XML file of the server side backup version
    /// </summary>
    [Serializable]
    public class PUBLIC_FOLDER
    {
        #region Fields

        private String _name;
        private String _folderName;
        private String _id;
        private String _catalogFilePath;
        private PlainXmlDocument _catalogXmlDoc = new PlainXmlDocument();

        #endregion

        #region Constructors

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="folderName">Folder Name</param>
        /// <param name="name">Name</param>
        /// <param name="id">ID</param>
        /// <param name="catalogFilePath">the path points to the catalog XML file</param>
        public PUBLIC_FOLDER(string folderName, string name, string id, string catalogFilePath)
        {
            _folderName = folderName;
            _name = name;
            _id = id;
            _catalogFilePath = catalogFilePath;
        }

        #endregion

        #region Properties

        /// <summary>
        /// the Name
        /// </summary>
        public String Name
        {
            get { return _name; }
        }

        /// <summary>
        /// the Folder Name
        /// </summary>
        public String FolderName
        {
            get { return _folderName; }
        }

        /// <summary>
        /// the ID
        /// </summary>
        public String ID
        {
            get { return _id; }
        }

        /// <summary>
        /// the XML document loaded from the catalog file.
        /// </summary>
        public XmlDocument CatalogXmlDoc
        {
            get
            {
                if (String.IsNullOrEmpty(_catalogXmlDoc.Document.InnerXml))
                {
                    _catalogXmlDoc.Document.Load(_catalogFilePath);
                }
                
                return _catalogXmlDoc.Document;
            }
        }

        #endregion
    }

    #endregion

    #region PUBLIC_FOLDERS struct

    /// <summary>
    /// PUBLIC_FOLDERS struct is a list of PUBLIC_FOLDER struct objects
    /// </summary>
    [Serializable]
    public class PUBLIC_FOLDERS : IEnumerable
    {
        #region Fields

        private ArrayList _list;
        private STORE _owner;

        #endregion

        #region Constructors

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="owner">
        /// the STORE struct object contains this PUBLIC_FOLDERS list. 
        /// This function ensures that a PUBLIC_FOLDERS list can only be instantiated 
        /// by a STORE struct object.
        /// </param>
        public PUBLIC_FOLDERS(STORE owner)
        {
            _owner = owner;
            _list = new ArrayList();
        }

        #endregion

        #region Properties

        /// <summary>
        /// count of PUBLIC_FOLDER struct object inside the PUBLIC_FOLDERS struct
        /// </summary>
        public uint Count
        {
            get { return (uint)_list.Count; }
        }

        /// <summary>
        /// the indexer of PUBLIC_FOLDERS so that PUBLIC_FOLDER struct object could be retrieved by index.
        /// </summary>
        public PUBLIC_FOLDER this[uint index]
        {
            get { return (PUBLIC_FOLDER)_list[(int)index]; }
        }

        /// <summary>
        /// the indexer of PUBLIC_FOLDERS by name; lookup by name is not supported.
        /// </summary>
        /// <param name="name">the name of PUBLIC_FOLDER object to be retrieved</param>
        /// <returns>always null.</returns>
        public PUBLIC_FOLDER this[string name]
        {
            get
            {
                return null;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// add a PUBLIC_FOLDER struct object into PUBLIC_FOLDERS struct.
        /// </summary>
        /// <param name="folderName">folder name of PUBLIC_FOLDER object to be added</param>
        /// <param name="catalogXmlFilePath">catalog file path</param>
        public void Add(string folderName, string catalogXmlFilePath)
        {
            XmlNode node = _owner.PublicFoldersXmlDoc.SelectSingleNode(
                string.Format("//{0}/{1}[@FolderName='{2}']",
                "store", 
                "public_folder",
                folderName));

            string name = node.Attributes["Name"].Value;
            string id = node.Attributes["ID"].Value;

            PUBLIC_FOLDER publicFolder = new PUBLIC_FOLDER(folderName, name, id, catalogXmlFilePath);
            _list.Add(publicFolder);
        }

        /// <summary>
        /// return an enumerator so that this struct can be enumerated.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            PUBLIC_FOLDER[] publicFolderArray = new PUBLIC_FOLDER[_list.Count];
            for (int i = 0; i < _list.Count; i++)
            {
                publicFolderArray[i] = (PUBLIC_FOLDER)_list[i];
            }
            return publicFolderArray.GetEnumerator();
        }

        #endregion
    }

    #endregion

    #region STORE struct

    /// <summary>
    /// STORE struct contains the following properties of a specified Exchange store:
    /// 1, ForMailboxes
    /// 2, folder name
    /// 3, name
    /// 4, id
    /// 5, sub MAILBOX struct list
    /// 6, sub PUBLIC_FOLDER struct list
    /// </summary>
    [Serializable]
    public class STORE
    {
        #region Fields

        private Boolean _forMailboxes;
        private String _folderName;
        private String _name;
        private String _id;
        public MAILBOXES Mailboxes;
        public PUBLIC_FOLDERS PublicFolders;
        private PlainXmlDocument _mailboxesXmlDoc = new PlainXmlDocument();
        private PlainXmlDocument _publicFoldersXmlDoc = new PlainXmlDocument();

        #endregion

        #region Constructors

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="folderName">folder name of this store</param>
        /// <param name="owner">
        /// the STORES struct object contains this STORE list. 
        /// This function ensures that a STORE list can only be instantiated 
        /// by a STORES struct object.
        /// </param>
        public STORE(string folderName, STORES owner)
        {
            _folderName = folderName;
            Mailboxes = new MAILBOXES(this);
            PublicFolders = new PUBLIC_FOLDERS(this);
            XmlNode node = owner.StoresXmlDoc.SelectSingleNode(
                string.Format("//{0}/{1}[@FolderName='{2}']",
                "root",
                "store",
                folderName));

            _forMailboxes = Boolean.Parse(node.Attributes["ForMailboxes"].Value);
            _name = node.Attributes["Name"].Value;
            _id = node.Attributes["ID"].Value;
        }

        #endregion

        #region Properties

        /// <summary>
        /// the XML document instance read from the public folder XML file to be loaded.
        /// </summary>
        public XmlDocument PublicFoldersXmlDoc
        {
            get { return _publicFoldersXmlDoc.Document; }
        }

        /// <summary>
        /// the XML document instance read from the mailbox XML file to be loaded.
        /// </summary>
        public XmlDocument MailboxesXmlDoc
        {
            get { return _mailboxesXmlDoc.Document; }
        }

        /// <summary>
        /// the ID
        /// </summary>
        public String ID
        {
            get { return _id; }
        }

        /// <summary>
        /// the folder Name
        /// </summary>
        public String FolderName
        {
            get { return _folderName; }
        }

        /// <summary>
        /// the name
        /// </summary>
        public String Name
        {
            get { return _name; }
        }

        /// <summary>
        /// indicate that it's a mailbox store or a public folder store.
        /// </summary>
        public Boolean ForMailboxes
        {
            get { return _forMailboxes; }
        }

        /// <summary>
        /// the path to be read to access the public folder XML file.
        /// </summary>
        public string PublicFoldersXmlFilePath
        {
            set{ _publicFoldersXmlDoc.Document.Load(value);}
        }

        /// <summary>
        /// the path to be read to access the mailbox XML file.
        /// </summary>
        public string MailboxesXmlFilePath
        {
            set { _mailboxesXmlDoc.Document.Load(value); }
        }

        #endregion
    }

    #endregion

    #region STORES struct

    /// <summary>
    /// STORES struct is a list of STORE struct objects
    /// </summary>
    [Serializable]
    public class STORES
    {
        #region Fields

        private ArrayList _list;
        private PlainXmlDocument _storesXmlDoc = new PlainXmlDocument();

        #endregion

        #region Constructors

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="storesXmlFilePath">the path to be read to access the Stores XML file.</param>
        public STORES(string storesXmlFilePath)
        {
            _list = new ArrayList();
            _storesXmlDoc.Document.Load(storesXmlFilePath);
        }

        #endregion

        #region Properties

        /// <summary>
        /// the Stores XML file to be loaded.
        /// </summary>
        public XmlDocument StoresXmlDoc
        {
            get { return _storesXmlDoc.Document; }    
        }

        /// <summary>
        /// The indexer for STORES struct to retrieve STORE single objects by the indexes.
        /// </summary>
        public STORE this[int index]
        {
            get { return (STORE)_list[index]; }
        }

        /// <summary>
        /// count of STORE struct object in the list
        /// </summary>
        public int Count
        {
            get{ return _list.Count; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// return an enumerator so that this struct can be enumerated.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            STORE[] listArray = new STORE[_list.Count];
            for (int i = 0; i < _list.Count; i++)
            {
                listArray[i] = (STORE)_list[i];
            }
            return listArray.GetEnumerator();
        }

        /// <summary>
        /// add a STORE struct object into STORES struct.
        /// </summary>
        /// <param name="folderName">the store folder name to be added</param>
        /// <returns>the STORE struct object with input store folder name</returns>
        public STORE Add(string folderName)
        {
            STORE store = new STORE(folderName,this);
            _list.Add(store);
            return store;
        }

        #endregion
    }

    #endregion
}
