/*
 * Holds the parts of one Exchange store element: database entries, log file lists, a zip file name
 * and storage group info.
 */
using System;
using System.Collections;

namespace GarneVio.ScheduleTask4Fromat.ResourceModel.Exchange
{
	/// <summary>
	/// Summary description for ClientExchangeStoreElement.
	/// </summary>
	[Serializable]
	public class ClientExchangeStoreElement
	{		
		#region private fields

		private ArrayList _databseelements = new ArrayList();
		private ArrayList _logfiles = new ArrayList();
        /// <summary>
        /// Hashtable shared by reference through StorageGroupLogFileOnServer, which has no setter.
        /// </summary>
        private Hashtable _logFilesOnServer = new Hashtable();
		/// <summary>
		/// Name and LogsZipName start empty and StoreageGroupInfo starts null. This class gives
		/// them no setters, so only ZipFile and StoreageGroupLogFiles can be assigned from outside.
		/// </summary>
		private string _name = "";
		private string _logsZipName = "";
		private string _zipFile = "";
		private ESEBackupInfo _storeageGroupInfo = null;

		#endregion
		
		public string Name
		{
			get
			{
				return _name;
			}
		}

		public string LogsZipName
		{
			get
			{
				return _logsZipName;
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

		public ArrayList ExchangeDatabaseElement
		{
			get
			{
				return _databseelements;
			}
		}

		public ESEBackupInfo StoreageGroupInfo
		{
			get
			{
				return _storeageGroupInfo;
			}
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
				return _logFilesOnServer;
			}
		}
	}
}
