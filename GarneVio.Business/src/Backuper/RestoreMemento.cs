using System.Collections;
using GarneVio.Business.Common;
using GarneVio.Business.Scheduler;
using GarneVio.GarneVioWebService.GarneVioServiceReference;

namespace GarneVio.Business.Backuper
{
	/// <summary>
	/// Keeps restore information.
	/// </summary>
	public sealed class RestoreMemento : BackupRestoreMemento
	{
		public long TotalRestoreSize;
		public long TotalRestoreFiles;

		public RestoreMemento(string rootResource)
			: base(rootResource)
		{
			GlobalExchangeRestoreLogsList = new Hashtable();
		}

		public OverwriteState Overwrite { get; set; }

		/// <summary>
		/// The version to restore when the user chose one; null restores by date.
		/// </summary>
		public FileVersion SpecificVersion { get; set; }

		public bool MostRecent { get; set; }

		public bool NullProgressOnNewFile { get; set; }

		/// <summary>
		/// Set while files or folders (not plug-in data) are restored.
		/// </summary>
		public ResourceType? PluginType { get; set; }

		public bool IsVssPlugin { get; set; }

		public string ExchangeMachineName { get; set; }

		public string ExchangeStoreGroupServerPath { get; set; }

		public string ExchangeRestoreLocalDirectory { get; set; }

		public Hashtable GlobalExchangeRestoreLogsList { get; private set; }
	}
}
