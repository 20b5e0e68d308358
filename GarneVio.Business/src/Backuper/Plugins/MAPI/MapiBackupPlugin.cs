/*
 * Backs up the MAPI export tree found in the backend's MAPITempDirectory. It either uploads that
 * tree piece by piece or hands the whole directory to the local folder backup. PrepareForBackup
 * stamps the scheduler's current task id on the memento and delegates to the initializer. The
 * online walk descends into Stores, then into each store's Mailboxes, then into each mailbox's
 * Templates and Folders trees, and backs up the XML index at each level before its children. Large
 * and PST files go through the backuper one at a time, while small files are gathered by the batch
 * processor and flushed after each mailbox subtree.
 */
using System;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.Common;
using GarneVio.Business.Backuper.Plugins.File;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Common;
using GarneVio.Business.ResourceModel;
using GarneVio.Business.Scheduler;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.DomainObjects.Filters;
using GarneVio.Entities.Filtering;
using GarneVio.Entities.Settings;
using GarneVio.KnownObjects.Framework;
using GarneVio.Logging;
using GarneVio.Plugins.MAPI;
using GarneVio.Resources;
using System.Collections.Generic;
using System.Threading;

namespace GarneVio.Business.Backuper.Plugins.MAPI
{
	class MapiBackupPlugin : IBackupPlugin
	{
		#region	Properties				

		protected DiagnosticsService DiagnosticsService { get; set; }
		internal IBackupService BackupService { get; set; }
		private LocalBackupPlugin LocalBackupPlugin { get; set; }
		private IBackuper Backuper { get; set; }
		private MapiBackupInitializer Initializer { get; set; }
		/// <summary>
		/// Collects small files across one Templates or Folders subtree; BackupMapiMailboxFolder
		/// uploads and resets it after each subtree.
		/// </summary>
		private BatchProcessor BatchProcessor { get; set; }
		/// <summary>
		/// Applied with TempDirectoryPath to every index XML and every data file just before that
		/// file is backed up.
		/// </summary>
		private AlterManager AlterManager { get; set; }
		private string TempDirectoryPath { get; set; }
		#endregion

		#region	Constructors			

		/// <summary>
		/// Throws ArgumentNullException for a null diagnostics service, backup service or backuper.
		/// Settings feeds the local plugin and the initializer and supplies the temp path used by
		/// every AlterMapi call.
		/// </summary>
		public MapiBackupPlugin(DiagnosticsService diagnosticsService, IBackupService backupService, IBackuper backuper, ServiceSettings settings)
		{
			if (diagnosticsService == null)
				throw new ArgumentNullException("diagnosticsService");
			if (backupService == null)
				throw new ArgumentNullException("backupService");
			if (backuper == null)
				throw new ArgumentNullException("backuper");

			DiagnosticsService = diagnosticsService;
			BackupService = backupService;
			Backuper = backuper;
			LocalBackupPlugin = new LocalBackupPlugin(DiagnosticsService, BackupService, settings);

			BatchProcessor = new BatchProcessor(BackupService);
			Initializer = new MapiBackupInitializer(DiagnosticsService, BackupService, settings);
			AlterManager = new AlterManager(BackupService);

			TempDirectoryPath = settings.TempDirectoryPath;
		}

		#endregion

		#region	Methods													

		public void PrepareForBackup(object resource, BackupMemento information, AbstractSchedulePluginTask task, bool incremental, BackuperStateStatus originalStatus, BackupType backupType)
		{
			var res = (ClientMAPIResource)resource;

			// The id comes from the scheduler's current task, not from the task argument, so it
			// reflects whichever task the scheduler is running at this moment.
			information.MAPI.TaskID = Singleton<SchedulerService>.Instance.CurrentTask.Id;

			Initializer.PrepareForBackup(res, information);
		}

		#region Online

		public bool Backup(object resource, BackupMemento information, AbstractSchedulePluginTask task, bool incremental, BackuperStateStatus originalStatus, BackupType backupType)
		{
			var result = false;
			var res = (ClientMAPIResource)resource;

			// If neither IsOnline nor IsLocal is set, no backup runs and false is returned.
			if (backupType.IsOnline)
			{
				result = BackupPluginMapi(res, information, task);
			}
			else if (backupType.IsLocal)
			{
				information.MAPI.TaskID = Singleton<SchedulerService>.Instance.CurrentTask.Id;
				result = BackupPluginMapiLocally(res, information, task);
			}

			return result;
		}

		public bool BackupPluginMapi(ClientMAPIResource resource, BackupMemento information, AbstractSchedulePluginTask task)
		{
			var result = false;

			// Log trace information
			DiagnosticsService.ReportDiagnosticsInfo(DiagnosticLevel.High, new object[] { resource, information }, Thread.CurrentThread.Name);

			// Local variables
			var mapiBackend = PluginConstants.MapiBackend;
			// Binds the batch processor to this run's memento before the walk starts adding files
			// to it.
			BatchProcessor.SetBackupMemento(information);

			// A null LastBackupDirectory means no changes, so nothing is backed up and false is
			// returned. Otherwise IsLocalBackup, which BackupPluginMapiLocally sets, chooses
			// between the piecewise upload and a whole-directory local copy.
			try
			{
				// Notify MAPI-related batch file tasks
				information.ForMAPI = true;

				// Check for changes
				if (mapiBackend.LastBackupDirectory == null)
				{
					// No backup needed for MAPI stores
					LoggerService.LogInformation("MAPI backup action completed successfully: no changes detected");
				}
				// If ONLINE - Perform an online backup
				else if (!information.IsLocalBackup)
				{
					UploadMapiDirectory(mapiBackend.MAPITempDirectory, information);
				}
				// If LOCAL - Perform a local backup
				else
				{
					// Copies every file with no filter items; in this method only the local branch
					// assigns result from an outcome.
					result = LocalBackupPlugin.BackupFolderLocally(new CustomDirectoryInfo(mapiBackend.MAPITempDirectory), task, information, DataFilterType.AllFiles, new List<FilterItem>(), false);
				}
			}
			catch (Exception ex)
			{
				// Log trace information
				DiagnosticsService.ReportDiagnosticsInfo(DiagnosticLevel.High, new object[0], Thread.CurrentThread.Name, ex.Message, ex.StackTrace);

				// Log the error and rethrow
				LoggerService.LogError(ResourceStrings.GetString("PLUGIN_BACKUP_ERROR_MAPI"), ex);
				// Rethrows with the original stack trace after logging; the finally block still
				// clears ForMAPI.
				throw;
			}
			finally
			{
				// Cleared on success and on failure, so the flag never outlives this call on the
				// shared memento.
				information.ForMAPI = false;
			}

			return result;
		}

		public bool BackupPluginMapiLocally(ClientMAPIResource resource, BackupMemento information, AbstractSchedulePluginTask task)
		{
			// The flag stays set on the memento after return, and it is what routes
			// BackupPluginMapi into its local branch.
			information.IsLocalBackup = true;
			return BackupPluginMapi(resource, information, task);
		}

		#endregion // Online

		#region Mapi Stores Folder

		private void UploadMapiDirectory(string directory, BackupMemento information)
		{
			// Log trace information
			DiagnosticsService.ReportDiagnosticsInfo(DiagnosticLevel.High, new object[] { directory, information }, Thread.CurrentThread.Name);

			var currentDirectory = new CustomDirectoryInfo(directory);
			// Child names are appended with no separator, so this and every later concatenation
			// form a child path only when FullName already ends in one.
			BackupMapiStoresFolder(currentDirectory.FullName + "Stores", information);
		}

		private void BackupMapiStoresFolder(string directory, BackupMemento information)
		{
			var storesFolder = new CustomDirectoryInfo(directory);
			var storesXml = new CustomFileInfo(storesFolder.FullName + "Stores.xml");

			// Each index file is altered first and then backed up alone, with progress and initial
			// notifications suppressed and patching off.
			AlterManager.AlterMapi(storesXml, TempDirectoryPath);

			information.SkipProgressNotifications = true;
			BackupService.ProcessState.ProcessInformation.SkipInitialNotifications = true;
			information.ForcePatchingForMAPIFile = false;

			Backuper.BackupFile(storesXml, information, ResourceFileType.PluginMAPI, true);

			// Built only on the first store failure, so the index is parsed just once and only
			// when an error message needs store names.
			System.Collections.Hashtable storesMapping = null;
			foreach (var storeFolder in storesFolder.GetDirectories())
			{
				try
				{
					// A failure in one store is logged and the loop continues with the next store
					// folder.
					BackupMapiStoreFolder(storeFolder, information);
				}
				catch (Exception exc)
				{
					// If an exception is thrown in a single store folder, preserve the others 

					if (storesMapping == null) storesMapping = GetMapiStoresMapping(storesXml);
					DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.High, new object[0], Thread.CurrentThread.Name, exc.Message, exc.StackTrace);
					// {1} is the resource error text, {0} a newline and {2} the store name looked
					// up by folder name; a folder missing from the index gives a null lookup and
					// empty quotes.
					var errMessage = string.Format("{1}{0}Store '{2}' is skipped.", Environment.NewLine, ResourceStrings.GetString("PLUGIN_BACKUP_ERROR_MAPI"), storesMapping[storeFolder.Name]);
					LoggerService.LogError(errMessage, exc);
				}
			}
		}

		private void BackupMapiStoreFolder(CustomDirectoryInfo store, BackupMemento information)
		{
			BackupMapiMailboxesFolder(store.FullName + "Mailboxes", information);
		}

		#endregion // Mapi Stores Folder

		#region Mapi Mailboxes Folder

		private void BackupMapiMailboxesFolder(string folderPath, BackupMemento information)
		{
			var mailboxesFolder = new CustomDirectoryInfo(folderPath);
			var mailboxesXml = new CustomFileInfo(mailboxesFolder.FullName + "Mailboxes.xml");

			AlterManager.AlterMapi(mailboxesXml, TempDirectoryPath);

			information.SkipProgressNotifications = true;
			BackupService.ProcessState.ProcessInformation.SkipInitialNotifications = true;
			information.ForcePatchingForMAPIFile = false;

			Backuper.BackupFile(mailboxesXml, information, ResourceFileType.PluginMAPI, true);

			// Loop through mailboxes
			System.Collections.Hashtable mailboxesMapping = null;
			// Mailboxes are isolated like stores: one failing mailbox is logged and skipped while
			// the others proceed.
			foreach (var mailboxFolder in mailboxesFolder.GetDirectories())
			{
				try
				{
					BackupMapiMailboxFolder(mailboxFolder, information);
				}
				catch (Exception ex)
				{
					// If an exception is thrown in a single mailbox folder, preserve the others
					if (mailboxesMapping == null) mailboxesMapping = GetMapiMailboxesMapping(mailboxesXml);
					DiagnosticsService.ReportDiagnosticsInfo(DiagnosticLevel.High, new object[0], Thread.CurrentThread.Name, ex.Message, ex.StackTrace);
					var errMessage = string.Format("{1}{0}Mailbox '{2}' is skipped.", Environment.NewLine,
						ResourceStrings.GetString("PLUGIN_BACKUP_ERROR_MAPI"), mailboxesMapping[mailboxFolder.Name]);
					LoggerService.LogError(errMessage, ex);
				}
			}
		}

		/// <summary>
		/// Maps each store element's FolderName attribute to its Name attribute, at any depth.
		/// Hashtable.Add throws on a duplicate FolderName, and a missing attribute throws on
		/// InnerText.
		/// </summary>
		private System.Collections.Hashtable GetMapiStoresMapping(CustomFileInfo storesXml)
		{
			var xmldoc = new System.Xml.XmlDocument();
			// With no resolver, Load does not fetch external DTDs or entities referenced by the
			// index file.
			xmldoc.XmlResolver = null;
			xmldoc.Load(storesXml.FullName);

			var result = new System.Collections.Hashtable();

			var nodes = xmldoc.SelectNodes("//store");
			foreach (System.Xml.XmlNode node in nodes)
			{
				result.Add(node.Attributes["FolderName"].InnerText, node.Attributes["Name"].InnerText);
			}

			return result;
		}

		/// <summary>
		/// Same mapping as for stores, built from mailbox elements.
		/// </summary>
		private System.Collections.Hashtable GetMapiMailboxesMapping(CustomFileInfo mailboxesXml)
		{
			var xmldoc = new System.Xml.XmlDocument();
			xmldoc.XmlResolver = null;
			xmldoc.Load(mailboxesXml.FullName);

			var result = new System.Collections.Hashtable();

			var nodes = xmldoc.SelectNodes("//mailbox");
			foreach (System.Xml.XmlNode node in nodes)
			{
				result.Add(node.Attributes["FolderName"].InnerText, node.Attributes["Name"].InnerText);
			}

			return result;
		}

		/// <summary>
		/// Backs up the catalog first, then the Templates tree and the Folders tree, flushing the
		/// batch after each so small files from the two trees never share a batch.
		/// </summary>
		private void BackupMapiMailboxFolder(CustomDirectoryInfo mailbox, BackupMemento information)
		{
			var catalogXml = new CustomFileInfo(mailbox.FullName + "Catalog.xml");

			AlterManager.AlterMapi(catalogXml, TempDirectoryPath);

			information.SkipProgressNotifications = true;
			BackupService.ProcessState.ProcessInformation.SkipInitialNotifications = true;
			information.ForcePatchingForMAPIFile = false;

			// Upload the mailbox catalog.xml
			Backuper.BackupFile(catalogXml, information, ResourceFileType.PluginMAPI, true);

			// Templates Subfolder
			BackupMapiFolder(new CustomDirectoryInfo(mailbox.FullName + "Templates"), information);
			BatchProcessor.UploadBatch(information);
			// Empties the batch so the next subtree starts with no leftover files.
			BatchProcessor.Reset();

			// Folders Subfolder
			BackupMapiFolder(new CustomDirectoryInfo(mailbox.FullName + "Folders"), information);
			BatchProcessor.UploadBatch(information);
			BatchProcessor.Reset();
		}

		#endregion // Mapi Mailboxes Folder

		#region Files

		/// <summary>
		/// Depth-first: all files of a folder are handled before its subfolders, and the batch
		/// keeps growing across the whole recursion until the caller flushes it.
		/// </summary>
		private void BackupMapiFolder(CustomDirectoryInfo folder, BackupMemento information)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.High, new object[] { folder, information }, Thread.CurrentThread.Name);

			foreach (var file in folder.GetFiles())
			{
				// Reset on every file because the PST branch turns notifications back on and does
				// not restore them.
				information.SkipProgressNotifications = true;
				BackupService.ProcessState.ProcessInformation.SkipInitialNotifications = true;
				information.ForcePatchingForMAPIFile = false;

				AlterManager.AlterMapi(file, TempDirectoryPath);

				// Example: a 200,000-byte non-PST file goes to the batch, a 400,000-byte non-PST
				// file is uploaded alone, and a PST file of any size is uploaded alone.
				if ((file.Length > 307200) || MAPIHelper.IsPstFile(file.FullName))
				{
					// Patching is forced only for PST files, and only they re-enable progress
					// notifications; a large non-PST file is uploaded with patching off and
					// notifications suppressed.
					information.ForcePatchingForMAPIFile = MAPIHelper.IsPstFile(file.FullName);

					if (information.ForcePatchingForMAPIFile)
					{
						information.SkipProgressNotifications = false;
						BackupService.ProcessState.ProcessInformation.SkipInitialNotifications = false;
					}

					Backuper.BackupFile(file, information, ResourceFileType.PluginMAPI, true);
					// Cleared right after the upload so the next file starts unpatched.
					information.ForcePatchingForMAPIFile = false;
				}
				else
				{
					BatchProcessor.ProcessFileForBatch(file, information);
				}
			}

			// Subfolders
			foreach (var subFolder in folder.GetDirectories())
			{
				BackupMapiFolder(subFolder, information);
			}
		}

		#endregion // Files

		#endregion //Methods
	}
}
