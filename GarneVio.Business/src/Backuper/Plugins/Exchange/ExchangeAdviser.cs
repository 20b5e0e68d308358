/*
 * Picks a backup method for every database of an Exchange server and merges the results into each
 * storage group's method. For each database, AdviseExchangeElementBackupMethod resets the backup
 * info and makes sure the folder of its zip file exists. It then sets the element's method from
 * the forced setting, from circular logging or from the shared BackupMethodAdviser. AdviseOnMethod
 * always returns Normal and leaves the choices on the elements and the group info objects.
 */
namespace GarneVio.Business.Backuper.Plugins.Exchange
{
    using System.IO;
    using GarneVio.Business.Backuper.BackupEntities;
    using GarneVio.Business.Backuper.Common;
    using GarneVio.Business.Backuper.Service;
    using GarneVio.Business.Common;
    using GarneVio.Business.ResourceModel.Exchange;
    using GarneVio.DomainObjects;
    using GarneVio.KnownObjects;
    using GarneVio.Logging;
    using GarneVio.Plugins;
    using GarneVio.Plugins.Enums;
    using GarneVio.Resources;
    using GarneVio.Plugins.ExchangeServer;
    using GarneVio.Diagnostics.Interfaces;

    public class ExchangeAdviser
    {
        private BackupMethodAdviser commonAdviser;

        public ExchangeAdviser()
        {
            // The shared adviser is given the process state of the running BackupService when it
            // is constructed.
            commonAdviser = new BackupMethodAdviser(BackupService.Instance.ProcessState);
        }

        private void AdviseExchangeElementBackupMethod(ClientExchangeDatabaseElement element, ForceFullBackupType forceBackupMethod)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[] { element }, string.Empty);

			ExchangeServerBackend exchange = PluginConstants.ExchServBackend;
            ESEDatabaseBackupInfo backupInfo = element.BackupDatabaseInfo;

            backupInfo.BackupMethod = PluginBackupMethod.Normal;
            backupInfo.TempDirectoryBase = exchange.TempDirectory;
			
            CustomFileInfo file = new CustomFileInfo(backupInfo.ZipFileName);
            if (!file.Directory.Exists)
            {
                file.Directory.Create();
            }

            // Circular logging together with any forced setting other than None gives a full
            // backup and writes an event log warning naming the element.
            if (exchange.IsCircular(backupInfo.Parent.Name) && forceBackupMethod != ForceFullBackupType.Always)
            {
                element.BackupMethod = BackupMethodBase.PluginBackupMethodFull;
                EventLogWriter.WriteWarning(string.Format(ResourceStrings.GetString("EXCH_CIRCULAR_LOGGING"), element.Name), LogAction.LocalBackupError, LogType.Eventlog);
            }
            // force full backup
            else if (forceBackupMethod == ForceFullBackupType.Always)
            {
                element.BackupMethod = BackupMethodBase.PluginBackupMethodFull;
            }
            else if (forceBackupMethod == ForceFullBackupType.Never)
            {
                element.BackupMethod = BackupMethodBase.PluginBackupMethodIncremental;
            }
            else
            {
                // For any other forced setting, the shared adviser decides from the database's zip
                // file.
                element.BackupMethod = commonAdviser.AdviseOnMethod(file, ResourceFileType.PluginExchange);
            }

            if (backupInfo.BackupMethod == PluginBackupMethod.FULL && !element.TruncateLogs)
            {
                element.BackupMethod = PluginBackupMethod.COPY;
            }
        }

        public PluginBackupMethod AdviseOnMethod(ClientExchangeServer serverelements)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[] { serverelements }, string.Empty);

            foreach (ClientExchangeStoreElement storeElement in serverelements.ExchangeStoreElement)
            {
                ESEBackupInfo storeageGroup = storeElement.StoreageGroupInfo;
                bool copyAdvised = false;
                foreach (ClientExchangeDatabaseElement dbElement in storeElement.ExchangeDatabaseElement)
                {
                    AdviseExchangeElementBackupMethod(dbElement, serverelements.ForeBackupMethod);
                    ESEDatabaseBackupInfo dbInfo = dbElement.BackupDatabaseInfo;
                    // CopyBackup always replaces the group's method, Full replaces it unless a
                    // database of the group got CopyBackup in this run (so the logs are not
                    // truncated, whatever the order), while any other method replaces it only
                    // while the group is still Normal. For example, a Normal group followed by
                    // databases with method M, then Full, then M ends at Full; a CopyBackup
                    // before or after the Full makes it CopyBackup.
                    copyAdvised |= dbInfo.BackupMethod == PluginBackupMethod.COPY;
                    if (storeageGroup.BackupMethod != dbInfo.BackupMethod)
                    {
                        if (dbInfo.BackupMethod == PluginBackupMethod.COPY)
                        {
                            storeageGroup.BackupMethod = dbInfo.BackupMethod;
                        }
                        else if (dbInfo.BackupMethod == PluginBackupMethod.FULL && !copyAdvised)
                        {
                            storeageGroup.BackupMethod = dbInfo.BackupMethod;
                        }
                        else if (storeageGroup.BackupMethod == PluginBackupMethod.Normal)
                        {
                            storeageGroup.BackupMethod = dbInfo.BackupMethod;
                        }
                    }
                }
            }

            return PluginBackupMethod.Normal;
        }
    }
}
