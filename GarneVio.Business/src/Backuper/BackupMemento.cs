/*
 * Carries the mutable state of one backup run: byte and file counters, the server start time, the
 * run mode, MAPI plugin details, locations and the zip archive in use. The constructor fixes the
 * incremental flag and resets the MAPI and Exchange settings to defaults after the base class has
 * taken the root resource.
 */
#region Imports

using GarneVio.DomainObjects.Filters;
using GarneVio.Plugins.Enums;
using Xceed.Zip;
using GarneVio.Business.Common;

#endregion

namespace GarneVio.Business.Backuper
{
	/// <summary>
	/// Keeps backup information.
	/// </summary>
	public sealed class BackupMemento : BackupRestoreMemento
	{
		#region Fields

		/// <summary>
		/// The counters are plain public fields, so they start at zero and callers update them
		/// directly.
		/// </summary>
		public long PatchFileProcessedBytes;
		public long PatchFileProcessedFiles;
		public long PatchFileSendBytes;
		public long NoNeedFileProcessedBytes;
		public long NoNeedFileProcessedFiles;
		public System.DateTime ServerBackupStartTime;
		/// <summary>
		/// Readonly and set only in the constructor, so a memento stays full or incremental for its
		/// whole life.
		/// </summary>
		public readonly bool Incremental;
		public PluginBackupMethod currentPluginMethod;
		public SkipStatus SkipNonExistentResources;
		public bool IsLocalBackup = false;
		public Xceed.Zip.ZipArchive zip = null;

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="BackupMemento"/> class.
		/// </summary>
		public BackupMemento(bool incremental, string rootResource)
			: base(rootResource)
		{
			// The private setter keeps this the only MAPI instance; callers fill its fields
			// instead of replacing it.
			MAPI = new MAPI_INFO();
			ForcePatchingForMAPIFile = false;
			IsExchangeStoreXMLFile = false;
			UseOriginalSize = false;
			Incremental = incremental;
			// Built from mapiFileNames and ForMAPI on the base class, whose constructor has
			// already run with rootResource.
			CurrentFileBeingUploaded = new FileProgressInfo(mapiFileNames, ForMAPI);
			IsExchangeBackup = false;
		}

		#region Nested type: MAPI_INFO

		// keeps information about MAPI plugin
		public class MAPI_INFO
		{
			#region Fields

			public string TaskID;
			public string ComputerName;

			#endregion
		}

		#endregion

		#region Properties

		public MAPI_INFO MAPI { get; private set; }

		/// <summary>
		/// Both locations start empty rather than null.
		/// </summary>
		public string LocalBackupLocation = string.Empty;
		public string ServerFileLocation = string.Empty;

		public bool ForcePatchingForMAPIFile { get; set; }
		public bool UseOriginalSize { get; set; }
		public bool IsExchangeStoreXMLFile { get; set; }

		public FileProgressInfo CurrentFileBeingUploaded { get; set; }
		public bool IsExchangeBackup { get; set; }
		#endregion
	}
}
