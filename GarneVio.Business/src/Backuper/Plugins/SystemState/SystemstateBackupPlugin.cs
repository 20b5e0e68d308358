/*
 * Prepares and backs up the system state resource through the shared plugin backup machinery.
 * PrepareForBackup sends a counting-file notification with the resource name before and after a
 * PluginBackupStrategy prepares it, either online or locally. Backup takes a strategy from
 * BackupStrategyFactory and looks up the system state item by name. It then resets retention under
 * that item's server path and passes the item's first temporary file to BackupPlugins, logging a
 * warning when that call returns false.
 */
using GarneVio.Business.Backuper.Common;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Backuper.Stategies;
using GarneVio.Business.Common;
using GarneVio.Business.ResourceModel;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Logging;
using GarneVio.Plugins;
using GarneVio.Plugins.SystemState;
using GarneVio.Resources;
using System.Threading;

namespace GarneVio.Business.Backuper.Plugins.SystemState
{
	class SystemstateBackupPlugin : IBackupPlugin
	{
		#region	Properties

		protected DiagnosticsService DiagnosticsService { get; set; }
		protected IBackupService BackupService { get; set; }

		#endregion

		#region	Constructors

		public SystemstateBackupPlugin(DiagnosticsService diagnosticsService, IBackupService backupService)
		{
			DiagnosticsService = diagnosticsService;
			BackupService = backupService;
		}

		#endregion

		#region	Methods

		public void PrepareForBackup(object resource, BackupMemento information, AbstractSchedulePluginTask task, bool incremental, BackuperStateStatus originalStatus, BackupType backupType)
		{
			// System state resource
			var res = (ClientSystemstate)resource;

			// Log trace information
			LogMessage("Prepare Systemstate: " + res.Name, new object[] { task, incremental, originalStatus });

			// Trigger notification event
			information.CurrentFileBeingProcessed.Name = res.Name;
			BackupService.Subject.Notify("counting-file", information.CurrentFileBeingProcessed.Name);

			// Process strategy
			var strategy = new PluginBackupStrategy(BackupService.Subject, BackupService.ProcessState, BackupService.SkipResouresCollector);

			// Online or local backup?
			if (backupType.IsOnline)
			{
				// When neither IsOnline nor IsLocal is set, the resource is not prepared, but both
				// notifications are still sent.
				strategy.PrepareForBackup(res, information);
			}
			else if (backupType.IsLocal)
			{
				strategy.PrepareForBackupLocally(res, information);
			}

			// Sent again after preparation with the same name stored on the memento.
			BackupService.Subject.Notify("counting-file", information.CurrentFileBeingProcessed.Name);

			// Log trace information
			LogMessage("Done Prepare Systemstate", new object[] { task, incremental, originalStatus });
		}

		public bool Backup(object resource, BackupMemento information, AbstractSchedulePluginTask task, bool incremental, BackuperStateStatus originalStatus, BackupType backupType)
		{
			// Log trace information
			LogMessage("Backup Batch Files", new object[] { task, incremental, originalStatus });

			// Passed as the size argument instead of a measured file length.
			long fakeFileSize = -1;

			// System state resource
			var res = (ClientSystemstate)resource;

			// Create plugins
			var plugins = new BackupPlugins(DiagnosticsService, BackupService);

			// Create and get selected strategy
			var factory = new BackupStrategyFactory(BackupService.Subject, BackupService.ProcessState);
			// The cast throws InvalidCastException if the factory returns a strategy other than
			// PluginBackupStrategy for this resource.
			var strategy = (PluginBackupStrategy)factory.GetBackupStrategy(res);

			// Select system state item
			var item = (PluginBackupItem)PluginConstants.SystemStateBackend.GetItemFromPath(res.Name);
			var systemState = (SystemStateBackend)item;

			string pathOnServer = BackupPathController.GetPluginServerPath(systemState.ZipFileName, "System State");
			// Retention is keyed by the item's Text under the path built from its ZipFileName.
			plugins.ResetRetention(pathOnServer, task.RetentionValue, systemState.Text);

			// Only the first temporary file is backed up; any further entries are not used here.
			var filePath = (string)item.TempFiles[0];
			bool result = plugins.BackupPluginObject(filePath, res, information, ResourceFileType.PluginSystemstate, strategy, item, fakeFileSize, backupType.IsLocal);

			if (!result)
			{
				var errMessage = ResourceStrings.GetString("PLUGIN_BACKUPERROR_SS");
				LoggerService.LogWarning(errMessage);
			}

			// Log trace information
			LogMessage("Done Backup Batch Files", new object[] { task, incremental, originalStatus });

			return result;
		}

		#endregion

		#region	Private methods

		private void LogMessage(string message, object[] parameters, DiagnosticLevel level = DiagnosticLevel.Medium)
		{
			// Example: thread "W1" with message "Backup Batch Files" yields "Thread name: W1", a
			// newline, and then "Backup Batch Files".
			var paramMessage = string.Format("Thread name: {1}{0}{2}", System.Environment.NewLine, Thread.CurrentThread.Name, message);
			DiagnosticsService.ReportDiagnosticsInfo(level, parameters, paramMessage);
		}

		#endregion // Private methods
	}
}
