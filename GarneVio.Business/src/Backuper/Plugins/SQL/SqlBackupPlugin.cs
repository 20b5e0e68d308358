/*
 * Prepares and backs up one SQL Server database resource through the plugin backup machinery.
 * PrepareForBackup announces the database name with a counting-file notification and has a
 * PluginBackupStrategy prepare it, either online or locally. Backup looks up the database's
 * backend item by server and name, dates the memento by its temporary dump file, resets retention
 * under the database's server path, and hands the item to BackupPlugins. The warning text is built
 * before the upload but logged only when the upload reports failure.
 */
using System;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.Common;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Backuper.Stategies;
using GarneVio.Business.Common;
using GarneVio.Business.ResourceModel;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Client.Shared;
using GarneVio.Client.Shared.Generic;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Client.Shared.Text;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Logging;
using GarneVio.Plugins;
using GarneVio.Plugins.SQLServer;
using GarneVio.Resources;
using System.Text;
using System.Threading;

namespace GarneVio.Business.Backuper.Plugins.SQL
{
	class SqlBackupPlugin : IBackupPlugin
	{
		#region	Properties

		protected DiagnosticsService DiagnosticsService { get; set; }
		protected IBackupService BackupService { get; set; }
		protected BackupStrategyFactory BackupStrategyFactory { get; set; }

		#endregion

		#region	Constructors

		public SqlBackupPlugin(DiagnosticsService diagnosticsService, IBackupService backupService)
		{
			DiagnosticsService = diagnosticsService;
			BackupService = backupService;

			// Built from the service's subject and process state at construction; both are read
			// from backupService here.
			BackupStrategyFactory = new BackupStrategyFactory(BackupService.Subject, BackupService.ProcessState);
		}

		#endregion

		#region	Methods

		public void PrepareForBackup(object resource, BackupMemento information, AbstractSchedulePluginTask task, bool incremental, BackuperStateStatus originalStatus, BackupType backupType)
		{
			// SQL Server DB Instance
			var res = (ClientSQLDatabase)resource;

			// Log trace information
			LogMessage("Prepare SQL Server: " + res.Name, new object[] { task, incremental, originalStatus });

			// Trigger notification event
			information.CurrentFileBeingProcessed.Name = res.Name;
			// Announces the database name before preparation, using the name just stored on the
			// memento.
			BackupService.Subject.Notify("counting-file", information.CurrentFileBeingProcessed.Name);

			// Process strategy
			var strategy = new PluginBackupStrategy(BackupService.Subject, BackupService.ProcessState, BackupService.SkipResouresCollector);

			// Online or local backup?
			if (backupType.IsOnline)
			{
				// When neither flag is set, no preparation runs but the trace and log calls still
				// happen.
				strategy.PrepareForBackup(res, information);
			}
			else if (backupType.IsLocal)
			{
				strategy.PrepareForBackupLocally(res, information);
			}

			// Trace
			Tracing.Instance.TraceMessage(this, string.Format("Backing up DB: [[{0}]]", res.Name));

			// Log trace information
			LogMessage("Done Prepare SQL Server", new object[] { task, incremental, originalStatus });
		}

		public bool Backup(object resource, BackupMemento information, AbstractSchedulePluginTask task, bool incremental, BackuperStateStatus originalStatus, BackupType backupType)
		{
			// Log trace information
			LogMessage("Backup SQL Server", new object[] { task, incremental, originalStatus });

			// SQL Server DB Instance
			var res = (ClientSQLDatabase)resource;

			// Create plugins
			var plugins = new BackupPlugins(DiagnosticsService, BackupService);

			// Select SQL Server database
			var item = (PluginBackupItem)PluginConstants.SqlServerPluginList[res.SqlServer].SqlServerBackend.GetItemFromPath(res.Name);
			// The backend is chosen by the resource's SqlServer key, and the item is found by
			// database name; the cast fails if the item is not a SQLServerDatabase.
			var sqlDatabase = (SQLServerDatabase)item;

			var filePath = Win32Helper.MapPath(sqlDatabase.TempLocation, sqlDatabase.TempFile);
			var tempFile = new CustomFileInfo(filePath);

			// Set forced date
			information.ForcedDate = tempFile.CreationTimeUtc;

			var errMessage = new StringBuilder();
			// With a recorded error, the warning names the database and appends the rendered
			// exception; otherwise a generic SQL error text is used.
			if (sqlDatabase.error != null)
			{
				errMessage.Append(
					ResourceStrings.GetString("DB_BACKUP_FAILED_DESC").DoFormat(res.Name)).
					AppendLine();

				errMessage.Append(LoggingHelper.RenderExceptionDetails(sqlDatabase.error));
			}
			else
			{
				errMessage.Append(ResourceStrings.GetString("PLUGIN_BACKUPERROR_SQL"));
			}

			string pathOnServer = BackupPathController.GetPluginServerPath(sqlDatabase.ZipFileName, "MS SQL Server");
			// Retention is reset twice under the same server path: once for the database name and
			// once for its serialized file name.
			plugins.ResetRetention(pathOnServer, task.RetentionValue, sqlDatabase.Name);
			plugins.ResetRetention(pathOnServer, task.RetentionValue, SQLServerDatabase.GetDatabaseSerializedFileName(sqlDatabase.Name));

			// The item's Length is passed as the size, and IsLocal selects local storage.
			bool result = plugins.BackupSqlDatabase(res, information, ResourceFileType.PluginSQL,
				item, item.Length, backupType.IsLocal);

			if (!result) LoggerService.LogWarning(errMessage.ToString());

			// Log trace information
			LogMessage("Done Backup SQL Server", new object[] { task, incremental, originalStatus });

			return result;
		}

		#endregion

		#region	Private methods

		private void LogMessage(string message, object[] parameters, DiagnosticLevel level = DiagnosticLevel.Medium)
		{
			// Example: thread "W1" with message "Backup SQL Server" yields "Thread name: W1", a
			// newline, and then "Backup SQL Server".
			var paramMessage = string.Format("Thread name: {1}{0}{2}", Environment.NewLine, Thread.CurrentThread.Name, message);
			DiagnosticsService.ReportDiagnosticsInfo(level, parameters, paramMessage);
		}

		#endregion // Private methods
	}
}
