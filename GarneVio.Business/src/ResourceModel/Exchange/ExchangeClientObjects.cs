/*
 * Groups Exchange database backup entries for sending from the client, all marked serializable:
 * ClientExchangeServer takes each ClientExchangeDatabaseElement and files it under a
 * ClientExchangeStoreElement keyed by the name of the element's parent ESEBackupInfo, creating
 * that group on first use. Each store element, when constructed, asks the remote service for the
 * file listing of its group's log folder, retrying with longer timeouts, and keeps the names in a
 * Hashtable. Every database element added to the group is then given a reference to that same
 * Hashtable. ClientExchangeVssStores adds stores by name, returning an existing store instead of
 * creating a duplicate.
 */
using System;
using System.Collections;
using System.Xml;

//3rd party lib (xceed)
using Xceed.Zip;
using Xceed.FileSystem;

//commom utilities
using GarneVio.Diagnostics;

//garnevio objects
using GarneVio.Plugins;
using GarneVio.Plugins.Enums;
using GarneVio.Plugins.ExchangeServer;
using GarneVio.Resources;
using GarneVio.Common.XML;
using GarneVio.Business.Backuper;
using GarneVio.Business.Common;
using GarneVio.DomainObjects;

namespace GarneVio.Business.ResourceModel.Exchange
{
	#region ExchangeDatabaseElement (Spec element: ExchangeVdb)
	//ExchangeDatabaseElement's info is sent across TCP channel, so set its visbility to public

	/// <summary>
	/// This is a Portable object which encapsulate information about ESE database (embeded in 
	/// an xml dom). It's been sent across from client side to server side by tcp channel. On the
	/// server side, it will construct an instance of ExchangeDatabaseElement by its dom
	/// </summary>
	[Serializable]
	public class ClientExchangeDatabaseElement : Resource
	{
		#region Fields
		/// <summary>
		/// Replaced in the constructor by the result of an "as" cast, so it can end up null;
		/// BackupMethod and BackupInfo check for null before using it.
		/// </summary>
		private ESEDatabaseBackupInfo _databaseBackupInfo = new ESEDatabaseBackupInfo();
		/// <summary>
		/// FullBackupInfo reads and writes this wrapper's Document rather than holding an
		/// XmlDocument directly.
		/// </summary>
		private PlainXmlDocument _fullBackupInfo = new PlainXmlDocument();
		private string _zipFile = string.Empty;
		private string _firstLogFile = string.Empty;
		private string _lastLogFile = string.Empty;
        private bool _truncateLogs = true;
		#endregion

		#region Properties
		public XmlDocument FullBackupInfo
		{
			get
			{
				return _fullBackupInfo.Document;
			}
			set
			{
				_fullBackupInfo.Document = value;
			}
		}

		public string ZipFile
		{
			get
			{
				return _zipFile;
			}
			set
			{
				_zipFile = value;
			}
		}

		/// <summary>
		/// client side only
		/// </summary>
		public PluginBackupMethod BackupMethod
		{
			get
			{
				// With no backup info, the getter returns the enum's default value instead of
				// throwing.
				if (_databaseBackupInfo != null)
					return _databaseBackupInfo.BackupMethod;
				else
					return default(PluginBackupMethod);
			}
			set
			{
				// With no backup info, the setter discards the value without error.
				if (_databaseBackupInfo != null)
				{
					// Translates the plugin-level method into the Exchange backend's method, e.g.
					// Continuous becomes INCREMENTAL and Log becomes LogDifferential; any other
					// value leaves Method as it was, though BackupMethod is still stored below.
					switch (value)
					{
						case PluginBackupMethod.FULL:
							_databaseBackupInfo.Method = Plugins.ExchangeServer.BackupMethod.FULL;
							break;
						case PluginBackupMethod.Continuous:
							_databaseBackupInfo.Method = Plugins.ExchangeServer.BackupMethod.INCREMENTAL;
							break;
						case PluginBackupMethod.DIFFERENTIAL:
							_databaseBackupInfo.Method = Plugins.ExchangeServer.BackupMethod.DIFFERENTIAL;
							break;
                        case PluginBackupMethod.Log:
                            _databaseBackupInfo.Method = Plugins.ExchangeServer.BackupMethod.LogDifferential;
                            break;
					}
					_databaseBackupInfo.BackupMethod = value;	
				}
			}
		}

        public ESEBackupInfo BackupInfo
        { 
            // Returns the storage-group level info that owns this database; AddExchangeElement
            // skips the element when this is null.
            get{ return _databaseBackupInfo != null ? _databaseBackupInfo.Parent : null;} 
        }


        public string FirstLogFile
        {
            get
            {
                return _firstLogFile;
            }
            set
            {
                _firstLogFile = value;
            }
        }

        public string LastLogFile
        {
            get
            {
                return _lastLogFile;
            }
            set
            {
                _lastLogFile = value;
            }
        }

		public ESEDatabaseBackupInfo BackupDatabaseInfo
		{
			get { return _databaseBackupInfo; }
            set
            {
                // A null assignment is ignored, so the previous info, which may itself be null
                // from the constructor, is kept.
                if (value != null)
                    _databaseBackupInfo = value;
            }
		}

        public bool TruncateLogs
        {
            get { return _truncateLogs; }
            set { _truncateLogs = value; }
        }
		#endregion

        #region Constructor
        public ClientExchangeDatabaseElement(string name)
        {
            ExchangeServerBackend exchangeServer = PluginConstants.ExchServBackend;
            this.Name = name;
            // Looks the item up through the plugin backend by this element's name; if the returned
            // item is not an ESEDatabaseBackupInfo, the field becomes null.
            _databaseBackupInfo = exchangeServer.GetItemFromPath(this.Name) as ESEDatabaseBackupInfo;
        }
        #endregion
	}
	#endregion

	#region ClientExchangeServer  (Spec element: ExchangeVdb)

	//ClientExchangeServer serves as a holder for client side Exchange Server's info, its type
	//sent across server side by TCP channel, so set its on scope to public

	/// <summary>
	/// this class is mainly used to
	/// construct clientexchangeserver which is sent across by TCP channel
	/// for server to construct ServerExchangeServer
	/// It behaves like a collection for wrapping several storage group elements.
	/// 1 server : n stroage groups
	/// </summary>
	[Serializable]
	public class ClientExchangeServer: Resource
	{
		#region Fields
		/// <summary>
		/// Holds ClientExchangeStoreElement objects, one per distinct storage group name, filled
		/// only through AddExchangeElement.
		/// </summary>
		private ArrayList _storeelements = new ArrayList();
		private ArrayList _backupFiles = new ArrayList();
        private bool _truncateLogs = true;
        /// <summary>
        /// Defaults to Always until a caller sets ForeBackupMethod.
        /// </summary>
        private ForceFullBackupType _foreBackupType = ForceFullBackupType.Always;
		private long _exchangeServerSize;
		#endregion

		#region Properties
		public ForceFullBackupType ForeBackupMethod
		{
			get
			{
				return _foreBackupType;
			}
			set
			{
				_foreBackupType = value;
			}

		}

		public ArrayList BackupFiles
		{
			get
			{
				return _backupFiles;
			}
			set
			{
				_backupFiles = value;
			}
		}

		public ArrayList ExchangeStoreElement
		{
			get
			{
				return _storeelements;
			}
		}

		public long ExchangeBackupSize
		{
			get
			{
				return _exchangeServerSize;
			}
			set
			{
				_exchangeServerSize = value;
			}
		}

        public bool TruncateLogs
        {
            get { return _truncateLogs; }
            set { _truncateLogs = value; }
        }
		#endregion

		#region Mthods
		/// <summary>
		/// add a exchange database element into a storegroup
		/// </summary>
		/// <param name="databaseelement"></param>
		public void AddExchangeElement(ClientExchangeDatabaseElement databaseelement)
		{
            // Elements without a parent storage group are dropped silently rather than grouped.
            if (null == databaseelement.BackupInfo)
                return;

            // Find-or-create: two databases under a group named SG1 produce one store element SG1,
            // created for the first and reused for the second.
            ClientExchangeStoreElement exisitingElement = FindExchangeStoreGroup(databaseelement);

            if (null == exisitingElement)
            {
                exisitingElement = new ClientExchangeStoreElement(databaseelement.BackupInfo.Name, databaseelement.BackupInfo);
                _storeelements.Add(exisitingElement);
            }
            exisitingElement.AddExchangeDatbaseElement(databaseelement);
		}

        private ClientExchangeStoreElement FindExchangeStoreGroup(ClientExchangeDatabaseElement serverelement)
        {
            ClientExchangeStoreElement foundElement = null;
            // The scan does not stop at a match, so the last matching group wins;
            // AddExchangeElement never adds a second group with the same name, so at most one
            // matches.
            foreach (ClientExchangeStoreElement element in this._storeelements)
            {
                if (element.Name == serverelement.BackupInfo.Name)
                {
                    foundElement = element;
                }
            }
            return foundElement;
        }
		#endregion
	}
    #endregion

    #region Client Exchange Store Element
    [Serializable]
    public class ClientExchangeStoreElement
    {
        #region Fields
        private ArrayList _databseelements     = new ArrayList();
        private ArrayList _logfiles            = new ArrayList();
        /// <summary>
        /// Filled once in the constructor and shared by reference with every database element added
        /// to this group.
        /// </summary>
        private Hashtable _logFilesOnServer    = new Hashtable();
        private string    _name                = string.Empty;
        private string    _logsZipName         = string.Empty;
        private string    _zipFile             = string.Empty;
        private ESEBackupInfo _storeageGroupInfo;
        #endregion

        #region Constructor
        public ClientExchangeStoreElement(string name, ESEBackupInfo storeageGroupInfo)
        {
            this._name = name;
            // E.g. a group named SG1 gets the logs zip name SG1-Logs.
            this._logsZipName = _name + "-Logs";
            this._storeageGroupInfo = storeageGroupInfo;

            GarneVio.GarneVioWebService.GarneVioServiceReference.RemoteMap map = null;
            // The timeout override is disposed once the retry loop ends, whatever the outcome.
            using (GarneVio.GarneVioWebService.TimeoutOverrideExtension.ITimeoutOverride
                        pluginDownloadTimeout = GarneVio.GarneVioWebService.TimeoutOverrideExtension.TimeoutOverride(Service.Communication.CommunicationService.Service))
            {
                // Up to three attempts with ks = 2, 3, 4; after each WebException the timeout is
                // raised to 30000 × ks, giving 60000, then 90000, then 120000. Any other exception
                // type escapes the constructor.
                for (int ks = 2; ks < 5; ks++)
                {
                    try
                    {
                        // The remote folder path is MSExchange\<host>\<group name>\log, requested
                        // for this machine's name.
                        map = Service.Communication.RetryProcessHelper.GetFolderObject(@"MSExchange\" + this._storeageGroupInfo.ExchangeHost + @"\" + this._storeageGroupInfo.Name + @"\log", System.Environment.MachineName);
                        break;
                    }
                    catch (System.Net.WebException)
                    {
                        pluginDownloadTimeout.Value = (30000) * ks;
                    }
                }
            }

            // If every attempt failed, map is still null and the log file table stays empty.
            if (map != null)
            {
                foreach (GarneVio.GarneVioWebService.GarneVioServiceReference.RemoteMapFile file in map.objFolderFiles)
                {
                    // Hashtable.Add throws ArgumentException on a repeated key, so the listing
                    // must not contain the same file name twice.
                    this._logFilesOnServer.Add(file.fileName, file.fileName);
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// add a exchange database element into a storegroup
        /// </summary>
        /// <param name="databaseelement"></param>
        public void AddExchangeDatbaseElement(ClientExchangeDatabaseElement databaseElement)
        {
            ClientExchangeDatabaseElement exisitingElement = FindExchangeStorageGroup(databaseElement);
            // Elements whose Name is already present are ignored, so a database is never listed
            // twice in one group.
            if (null == exisitingElement)
            {
                // Assigns the group's table itself, not a copy, so all databases in the group see
                // the same server log names.
                databaseElement.BackupDatabaseInfo.LogFilesOnServer = _logFilesOnServer;
                this._databseelements.Add(databaseElement);
            }
        }

        private ClientExchangeDatabaseElement FindExchangeStorageGroup(ClientExchangeDatabaseElement serverelement)
        {
            ClientExchangeDatabaseElement foundElement = null;
            // As in FindExchangeStoreGroup, the last name match wins; duplicates are prevented on
            // add.
            foreach (ClientExchangeDatabaseElement element in this._databseelements)
            {
                if (element.Name == serverelement.Name)
                {
                    foundElement = element;
                }
            }
            return foundElement;
        }       
        #endregion

        #region Properties
        public string Name
        {
            get { return _name; }
        }

        public string LogsZipName
        {
            get { return _logsZipName; }
        }

        public string ZipFile
        {
            get
            {
                return _zipFile;
            }
            set
            {
                _zipFile = value;
            }
        }

        public ArrayList ExchangeDatabaseElement
        {
            get { return _databseelements; }
        }

        public ESEBackupInfo StoreageGroupInfo
        {
            get { return _storeageGroupInfo; }
        }

        public ArrayList StoreageGroupLogFiles
        {
            get
            {
                return _logfiles;
            }
            set
            {
                _logfiles = value;
            }
        }

        public Hashtable StorageGroupLogFileOnServer
        {
            get
            {
                return this._logFilesOnServer;
            }
        }
        #endregion
    }
    #endregion


	#region ClientExchangeVssStores Call from Client
	/// <summary>
	/// Exchange stores retrieved by VSS
	/// </summary>
	[Serializable]
	public class ClientExchangeVssStores : ClientExchangeStores
	{ 
		#region Constructors
		public ClientExchangeVssStores()
		{
		}
		#endregion

        #region Indexers
		/// <summary>
		/// Gets the list item at specified index
		/// </summary>
		public new ClientExchangeStore this[int index]
		{
			get 
			{ 
				return base[index]; 
			}
		}
		/// <summary>
		/// Gets the list item by name
		/// </summary>
		public new ClientExchangeStore  this[string name]
		{
			get 
			{ 
				return base[name];
			}
		}
		#endregion

		#region Methods
		public override ClientExchangeStore Add(string storeName)
		{
			ClientExchangeStore existingStore = FindExchangeStore(storeName);
			if (existingStore == null)
			{
				// Only created when no store of that name exists, so repeated Add calls with one
				// name return the same instance.
				existingStore = new ClientExchangeStore(storeName, true);
				Add(existingStore);
			}

			return existingStore;
		}
		#endregion

	}
	#endregion
}
