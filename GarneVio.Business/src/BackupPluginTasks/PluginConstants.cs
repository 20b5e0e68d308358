/*
 * Keys for plug-in task properties, each equal to its constant's name. NtSystemStatePluginTask
 * matches Set and Get on the literal "NtSystemstates", which has the same text as NtSystemstates
 * here. Changing that constant alone would therefore not change what the task accepts.
 */
namespace GarneVio.Business.BackupPluginTasks
{
	public class PluginPropertyConstants
	{
		public const string ExceptFilesFilter       = "ExceptFilesFilter";
		public const string ShowHiddenFiles         = "ShowHiddenFiles";
		public const string FilterType              = "FilterType";
		public const string OnlyFilesFilter         = "OnlyFilesFilter";
        public const string Filter					= "Filter";
        public const string Files					= "Files";
        public const string Folders                 = "Folders";
		public const string ExchangeEseStores       = "ExchangeEseStores";
		public const string ExchangeVssStores       = "ExchangeVssStores";
		public const string SqlDatabases            = "SqlDatabases";
		public const string NtSystemstates          = "NtSystemstates";
		/// <summary>
		/// Systemstates and NtSystemstates are distinct keys, and the system state task answers
		/// only to NtSystemstates.
		/// </summary>
		public const string Systemstates            = "Systemstates";
		public const string MAPIResources           = "MAPIResources";
		public const string MAPIResourceString      = "MAPIResourceString";
		public const string UsnJournalData          = "UsnJournalData";
		public const string ForceFullBackupMethod	= "ForceFullBackupMethod";
		public const string ExchangeTruncateLogs    = "ExchangeTruncateLogs";
        public const string VssEnabled              = "VssEnabled";
        public const string VssMappings             = "VssMappings";
		public const string DoVssSupported			= "DoVssSupported";
        public const string FailedMapDriveIndex     = "FailedMapDriveIndex";
        public const string MappedDrives            = "MappedDrives";
    }
}
