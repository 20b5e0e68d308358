/*
 * Adapts an Exchange server resource to the generic backup plugin contract. PrepareForBackup walks
 * the server's stores and fills the server object's file list and backup size. The later Backup
 * call passes that same ClientExchangeServer and BackupMemento to the uploader. The constructor
 * builds one preparer, backuper and adviser for each plugin instance, and both calls reuse them.
 * When the backup service asks for a retention change, Backup first gathers every database's
 * server folder and hands them to the service before uploading. Each step is bracketed by trace
 * diagnostics tagged with the current thread name.
 */
using GarneVio.Business.Backuper.Common;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Backuper.Stategies;
using GarneVio.Business.Backuper.Versioning;
using GarneVio.Business.ResourceModel;
using GarneVio.Business.ResourceModel.Exchange;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Logging;
using GarneVio.Plugins.ExchangeServer;
using System.Threading;

namespace GarneVio.Business.Backuper.Plugins.Exchange
{
    using BackupType = GarneVio.Business.Backuper.Service.BackupType;
    using Resources = GarneVio.Business.ResourceModel.Resources;
    internal class ExchangeBackupPlugin : IBackupPlugin
    {
        /// <summary>
        /// Holds the memento and byte baseline used by its progress timer, so it lives as long as
        /// the plugin rather than for a single call.
        /// </summary>
        private ExchangeBackupPreparer exchangePreparer;

        private ExchangeBackuper backuper;

        private ExchangeAdviser adviser;
        protected DiagnosticsService DiagnosticsService { get; set; }

        protected IBackupService BackupService { get; set; }

        public ExchangeBackupPlugin(DiagnosticsService diagnosticsService, IBackupService backupService)
        {
            DiagnosticsService = diagnosticsService;
            BackupService = backupService;
            exchangePreparer = new ExchangeBackupPreparer();
            backuper = new ExchangeBackuper();
            adviser = new ExchangeAdviser();
        }

        /// <summary>
        /// Casts the resource to ClientExchangeServer, so any other resource type throws
        /// InvalidCastException. It announces the server name as the item being counted and lets
        /// the adviser inspect the server. It then picks the preparer path by backup type. If the
        /// type is neither online nor local, no preparation happens, but both trace messages are
        /// still written.
        /// </summary>
        public void PrepareForBackup(object resource, BackupMemento information, AbstractSchedulePluginTask task, bool incremental, BackuperStateStatus originalStatus, BackupType backupType)
        {
            ClientExchangeServer exchangeServer = (ClientExchangeServer)resource;
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[3]
            {
                task,
                incremental,
                originalStatus
            }, "Thread name: " + Thread.CurrentThread.Name + "\r\nPrepare Exchange Store: " + exchangeServer.Name);
            // The memento's current-file name serves as the progress label for the whole Exchange
            // server, not for a single file.
            information.CurrentFileBeingProcessed.Name = exchangeServer.Name;
            BackupService.Subject.Notify("counting-file", information.CurrentFileBeingProcessed.Name);
            adviser.AdviseOnMethod(exchangeServer);
            if (backupType.IsOnline)
            {
                exchangePreparer.PrepareForBackup(exchangeServer, information);
            }
            else if (backupType.IsLocal)
            {
                // The local path first forces every store and database to FULL or COPY before
                // running the same preparation.
                exchangePreparer.PrepareForBackupLocally(exchangeServer, information);
            }
            DiagnosticsService.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[3]
            {
                task,
                incremental,
                originalStatus
            }, "Thread name: " + Thread.CurrentThread.Name + "\r\nDone Prepare Exchange Store");
        }

        /// <summary>
        /// Always returns true; failures reach the caller only as exceptions from the retention
        /// step or the uploader.
        /// </summary>
        public bool Backup(object resource, BackupMemento information, AbstractSchedulePluginTask task, bool incremental, BackuperStateStatus originalStatus, BackupType backupType)
        {
            DiagnosticsService.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[3]
            {
                task,
                incremental,
                originalStatus
            }, "Thread name: " + Thread.CurrentThread.Name + "\r\nBackup Exchange");
            ClientExchangeServer exchangeServer = (ClientExchangeServer)resource;
            // With a retention change pending, the database list is read again through
            // ExchangeBackuper. Each database's XML location is mapped to a server path under the
            // "MSExchange" plugin area and prefixed with this computer's name. The whole set then
            // goes to StartAlterRetention with the task's retention value, all before any upload
            // starts.
            if (BackupService.IsAlterRetentionRequired)
            {
                ExchangeFilesInfo exchangeFilesInfo = ExchangeBackuper.GetExchangeFilesInfo(exchangeServer, information, BackupService.Subject, BackupService.ProcessState);
                Resources resources = new Resources();
                foreach (ExchangeDatabaseInformation database in exchangeFilesInfo.databases)
                {
                    string pluginServerPath = BackupPathController.GetPluginServerPath(database.xmlFileLocation, "MSExchange");
                    ServerFolder serverFolder = new ServerFolder(BackupService.ComputerName + "\\" + pluginServerPath);
                    resources.Add(serverFolder);
                }
                BackupService.StartAlterRetention(resources, BackupService.ComputerName, task.RetentionValue);
            }
            // The upload gets a fresh strategy from GetBackupStrategy on every call. It is told
            // whether the backup is local, which matches the branch PrepareForBackup chose.
            backuper.UploadExchangeStore(exchangeServer, GetBackupStrategy(), information, ResourceFileType.PluginExchange, backupType.IsLocal, BackupService.Subject, BackupService.ProcessState);
            DiagnosticsService.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[3]
            {
                task,
                incremental,
                originalStatus
            }, "Thread name: " + Thread.CurrentThread.Name + "\r\nDone Backup Exchange");
            return true;
        }

        /// <summary>
        /// Asks the versions manager for the strategy tied to the plugin algorithm version and
        /// casts it. If that version maps to another strategy type, the cast throws.
        /// </summary>
        protected PluginBackupStrategy GetBackupStrategy()
        {
            DiagnosticsService.ReportDiagnosticsInfo(DiagnosticLevel.Management, new object[0], "Thread name: " + Thread.CurrentThread.Name + "\r\nCall GetStrategy");
            PluginBackupStrategy pluginBackupStrategy = (PluginBackupStrategy)BackupVersionsManager.Instance.GetBackupStrategy(BackupAlgorithmVersion.Version_Plugins_2006_01, BackupService.Subject, BackupService.ProcessState);
            DiagnosticsService.ReportDiagnosticsInfo(DiagnosticLevel.Management, new object[0], "Thread name: " + Thread.CurrentThread.Name + "\r\nGetStrategy Done");
            return pluginBackupStrategy;
        }
    }
}
