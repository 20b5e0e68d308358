/*
 * Exchange server resource that collects store elements, backup files, a total backup size and log
 * handling options.
 */
using System;
using System.Collections;
using GarneVio.ScheduleTask4Fromat.Code;

namespace GarneVio.ScheduleTask4Fromat.ResourceModel.Exchange
{
	/// <summary>
	/// Summary description for ClientExchangeServer.
	/// </summary>
	[Serializable]
	public class ClientExchangeServer : Resource
	{
		#region private fields

		/// <summary>
		/// Read-only and exposed without a setter, so the store list can only be changed in place
		/// through ExchangeStoreElement.
		/// </summary>
		private readonly ArrayList _storeelements = new ArrayList();
		private ArrayList _backupFiles = new ArrayList();
		/// <summary>
		/// Logs are truncated unless a caller sets TruncateLogs to false.
		/// </summary>
		private bool _truncateLogs = true;
		/// <summary>
		/// Defaults to ForceFullBackupType.Auto. Unlike the store list, BackupFiles can be replaced
		/// as a whole.
		/// </summary>
		private ForceFullBackupType _foreBackupType = ForceFullBackupType.Auto;
		private long _exchangeServerSize = 0;

		#endregion

		public ClientExchangeServer()
		{
		}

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
			get
			{
				return _truncateLogs;
			}
			set
			{
				_truncateLogs = value;
			}
		}
	}
}
