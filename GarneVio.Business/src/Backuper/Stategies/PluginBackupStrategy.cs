using System.IO;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.Common;
using GarneVio.Business.Backuper.Plugins.Exchange;
using GarneVio.Business.Common;
using GarneVio.Business.ResourceModel;
using GarneVio.Business.RestoreTask;
using GarneVio.Interfaces;
using GarneVio.Plugins;
using GarneVio.Plugins.Enums;
using GarneVio.Plugins.SQLServer;

namespace GarneVio.Business.Backuper.Stategies
{
    /// <summary>
    /// Strategy of the Plugins_2006 algorithm: the back end of a plug-in (SQL Server, system state) makes its
    /// backup files before they are sent; a restored plug-in file is handed back to its back end.
    /// </summary>
    public class PluginBackupStrategy : PatchingBackupStrategy
    {
        public PluginBackupStrategy(INotifier subject, BackupProcessState processState, ISkipResouresCollector collector)
            : base(subject, processState, collector)
        {
        }

        public override void PrepareForBackup(Resource resource, BackupMemento information)
        {
            var adviser = new BackupMethodAdviser(ProcessState);
            PluginBackupItem item;
            var database = resource as ClientSQLDatabase;
            if (database != null)
            {
                adviser.AdviseOnMethod(database);
                var backend = PluginConstants.SqlServerPluginList[database.SqlServer].SqlServerBackend;
                item = (PluginBackupItem)backend.GetItemFromPath(database.Name);
                item.TempFiles = backend.Backup(item, item.BackupMethod == PluginBackupMethod.Patch ? SqlBackupMethod.DIFFERENTIAL : SqlBackupMethod.FULL);
            }
            else
            {
                var systemstate = (ClientSystemstate)resource;
                adviser.AdviseOnMethod(systemstate);
                item = (PluginBackupItem)PluginConstants.SystemStateBackend.GetItemFromPath(systemstate.Name);
                item.TempFiles = PluginConstants.SystemStateBackend.Backup(item);
            }

            information.TotalFiles++;
            information.TotalBytes += item.Length;
        }

        public override void PrepareForBackupLocally(Resource resource, BackupMemento information)
        {
            PrepareForBackup(resource, information);
        }

        public void UnzipAndRestore(ClientExchangeStore store, RestoreMemento information, RestoreTask.RestoreTask task)
        {
            new ExchangeRestoreEngine(this).UnzipAndRestore(store, information, task);
        }

        public void UnzipAndRestore(ClientSQLDatabase database, RestoreMemento information, RestoreTask.RestoreTask task)
        {
            var backend = PluginConstants.SqlServerPluginList[task.SqlServer ?? database.SqlServer].SqlServerBackend;
            var serialized = Path.Combine(Path.GetDirectoryName(database.Name), SQLServerDatabase.GetDatabaseSerializedFileName(Path.GetFileName(database.Name)));
            if (CheckProcessCanceled() && backend.LoadRestoreConfig(System.IO.File.Exists(serialized) ? serialized : database.Name, true, true))
            {
                backend.DoRestore(string.IsNullOrEmpty(task.NewDatabaseName) ? null : task.NewDatabaseName,
                    database.CreateCopy ? (name, sqlBackend) => sqlBackend.GenerateNewDatabaseName(name) : (SQLServerBackend.NewDatabaseNameCallback)null);
            }
        }

        /// <summary>
        /// The system state file is put back where the back end finds it; the restore itself is done by hand.
        /// </summary>
        public void UnzipAndRestore(ClientSystemstate systemstate, RestoreMemento information, RestoreTask.RestoreTask task)
        {
            if (CheckProcessCanceled() && PluginConstants.SystemStateBackend.LoadRestoreConfig(systemstate.Name))
            {
                PluginConstants.SystemStateBackend.DoRestore();
            }
        }

        public void UnzipAndRestore(ClientMAPIResource resource, RestoreMemento information, RestoreTask.RestoreTask task)
        {
            var backend = PluginConstants.MapiBackend;
            if (CheckProcessCanceled())
            {
                backend.Restore(backend.MAPITempDirectory, resource.ComputerName, resource.ClearMailbox, task.Rules == OverwriteStatus.Overwrite,
                    Subject, task.LocationType == RestoreLocation.Original ? null : task.LocationPath);
            }
        }
    }
}
