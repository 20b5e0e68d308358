/*
 * Backup item for an ESE storage group that adds an instance, a name, icon data, a native handle,
 * a host and log tracking lists to PluginBackupItem. The log lists and the server log hashtable
 * are created at field declaration, and Databases and Icons are created in the constructor. None
 * of them is null after construction unless a caller assigns null.
 */
using System;
using System.Collections;

namespace GarneVio.ScheduleTask4Fromat.ResourceModel.Exchange
{
	/// <summary>
	/// Summary description for ESEBackupInfo.
	/// </summary>
	[Serializable]
    public class ESEBackupInfo : PluginBackupItem
	{
        #region private

        /// <summary>
        /// Instance and LogFileSize start at zero.
        /// </summary>
        private long instance;
        private string name;
        private int iconIndex;
        private ArrayList databases;
        private ArrayList icons;
        /// <summary>
        /// The log stream, backup log and truncate lists can be replaced as a whole through their
        /// setters, as well as changed in place.
        /// </summary>
        private ArrayList _logStreams = new ArrayList();
        private long _logFileSize;
        /// <summary>
        /// IntPtr.Zero until Handle is set.
        /// </summary>
        private IntPtr handle;
        private ArrayList _backupLogFiles = new ArrayList();
        private ArrayList _truncateFiles = new ArrayList();
        private string exchangeHost;
		
        private string annotation;

        private Hashtable _logFilesOnServer = new Hashtable();

		#endregion

        #region public members

        public long Instance
		{
			get
			{
				return instance;
			}
			set
			{
				instance = value;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public int IconIndex
		{
			get
			{
				return iconIndex;
			}
			set
			{
				iconIndex = value;
			}
		}

		public ArrayList Databases
		{
			get
			{
				return databases;
			}
			set
			{
				databases = value;
			}
		}

		public ArrayList Icons
		{
			get
			{
				return icons;
			}
			set
			{
				icons = value;
			}
		}

        public IntPtr Handle
        {
            get { return handle; }
            set { handle = value; }
        }

        public string ExchangeHost
        {
            get { return exchangeHost; }
            set { exchangeHost = value; }
        }

        public string Annotation
        {
            get { return annotation; }
            set { annotation = value; }
        }

        /// <summary>
        /// Declared without override, so it hides the base property. Through an ESEBackupInfo
        /// reference it is read-only, while through a PluginBackupItem reference the base getter
        /// runs; both return true.
        /// </summary>
        public bool IsBackupable
        {
            get { return true; }
        }

        public ArrayList BackupLogFiles
        {
            get { return _backupLogFiles; }
            set { _backupLogFiles = value; }
        }

        public ArrayList LogStreams
        {
            get { return _logStreams; }
            set { _logStreams = value; }
        }

        public ArrayList TruncateFiles
        {
            get { return _truncateFiles; }
            set { _truncateFiles = value; }
        }

        public long LogFileSize
        {
            get { return _logFileSize; }
            set { _logFileSize = value; }
        }

        public Hashtable LogFilesOnServer
        {
            get { return _logFilesOnServer; }
            set { _logFilesOnServer = value; }
        }
		#endregion

		public ESEBackupInfo()
		{
			Databases = new ArrayList();
            Icons = new ArrayList();
		}
	}
}
