/*
 * Sends the temporary files that a plug-in back end produced for one resource through
 * BackupHelper.BackupFile, and resets the server retention of a stored plug-in file.
 * BackupSqlDatabase builds the database's plug-in strategy and passes the first temporary file to
 * BackupPluginObject. BackupPluginObject sets the back end's chosen method on that strategy before
 * any file is sent. The machine name and process state are read from the IBackupService given at
 * construction.
 */
using System;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Backuper.Stategies;
using GarneVio.Business.ResourceModel;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Logging;
using GarneVio.Plugins;
using GarneVio.Service.Communication;

namespace GarneVio.Business.Backuper.Plugins
{
    /// <summary>
    /// Sends the files that a plug-in back end made for one resource.
    /// </summary>
    public class BackupPlugins
    {
        public BackupPlugins(DiagnosticsService diagnosticsService, IBackupService backupService)
        {
            DiagnosticsService = diagnosticsService;
            BackupService = backupService;
        }

        private DiagnosticsService DiagnosticsService { get; set; }

        private IBackupService BackupService { get; set; }

        /// <summary>
        /// Gives the stored plug-in file the retention of the task.
        /// </summary>
        public void ResetRetention(string pathOnServer, int retentionValue, string fileName)
        {
            try
            {
                // The file is addressed on the server under this machine's name; any failure is
                // only reported as debug diagnostics, so the backup goes on with the old
                // retention.
                var resource = new ServerResource { ComputerName = BackupService.MachineName, Name = fileName, Path = pathOnServer, Type = ServerResourceType.File };
                CommunicationService.Service.ResetRetentionValue(new[] { resource }, retentionValue);
            }
            catch (Exception e)
            {
                DiagnosticsService.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { pathOnServer, fileName }, "ResetRetention failed", e.Message, e.StackTrace);
            }
        }

        public bool BackupSqlDatabase(ClientSQLDatabase database, BackupMemento information, ResourceFileType resourceFileType, PluginBackupItem item, long size, bool isLocalBackup)
        {
            // The cast requires the factory to return a PluginBackupStrategy for a SQL database.
            var strategy = (PluginBackupStrategy)new BackupStrategyFactory(BackupService.Subject, BackupService.ProcessState).GetBackupStrategy(database);
            // TempFiles[0] is taken as the main file, so the item needs at least one temporary
            // file.
            return BackupPluginObject((string)item.TempFiles[0], database, information, resourceFileType, strategy, item, size, isLocalBackup);
        }

        /// <summary>
        /// Sends the given file with the method the back end chose, then the back end's other files (its settings).
        /// </summary>
        public bool BackupPluginObject(string filePath, Resource resource, BackupMemento information, ResourceFileType resourceFileType,
            PluginBackupStrategy strategy, PluginBackupItem item, long size, bool isLocalBackup)
        {
            strategy.BackupMethod = item.BackupMethod;
            // Only the main file is sent with the known size; the other files get -1 in its place.
            bool result = Common.BackupHelper.BackupFile(filePath, strategy, information, resourceFileType, size, isLocalBackup, BackupService.ProcessState);
            foreach (string file in item.TempFiles)
            {
                // After one failed send the remaining files are skipped, and the main file is not
                // sent a second time.
                if (result && file != filePath)
                {
                    result = Common.BackupHelper.BackupFile(file, strategy, information, resourceFileType, -1, isLocalBackup, BackupService.ProcessState);
                }
            }

            if (!result)
            {
                LoggerService.LogWarning(string.Format("The plug-in resource '{0}' was not backed up.", resource.Name));
            }

            return result;
        }
    }
}
