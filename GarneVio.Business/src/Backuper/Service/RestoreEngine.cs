/*
 * RestoreEngine brings backed-up data back to disk. It handles single files, folders, whole
 * computers, plugin-backed items (store, database, system-state and MAPI resources, plus plugin
 * contexts), and it reads either from the server backup or from a local backup directory or
 * archive. Server runs start in RestoreTask, RestoreResources or RestoreComputer: under a lock on
 * the engine they set a fresh RestoreMemento as ProcessState.ProcessInformation, start a report,
 * walk the resources, and queue batch-suitable files in a RestoreBatch that is downloaded only
 * after the walk. Local runs start in RestoreLocalTask: they read folder metadata to choose
 * versions, then decrypt, decompress or patch each stored blob into place. Each run method ends in
 * a finally block that completes the report, calls FinalizeRestoreProcess and clears the shared
 * BackupProcessState, because that state object and the static Requestor are reused from one run
 * to the next.
 */
namespace GarneVio.Business.Backuper.Service
{
    #region Imports

    using GarneVio.ZipLib;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml;

    using Alphaleonis.Win32.Filesystem;

    using GarneVio.Business.Backuper.BackupEntities;
    using GarneVio.Business.Backuper.Common;
    using GarneVio.Business.Backuper.Cryptor;
    using GarneVio.Business.Backuper.LocalTransfer;
    using GarneVio.Business.Backuper.LocalTransfer.Metadata;
    using GarneVio.Business.Backuper.Patching;
    using GarneVio.Business.Backuper.Plugins.ExchangeVss;
    using GarneVio.Business.Backuper.Plugins.MAPI;
    using GarneVio.Business.Backuper.Stategies;
    using GarneVio.Business.Backuper.Versioning;
    using GarneVio.Business.Common;
    using GarneVio.Business.Exceptions;
    using GarneVio.Business.ResourceModel;
    using GarneVio.Business.RestoreTask;
    using GarneVio.Business.Reporter;
    using GarneVio.Business.Scheduler;
    using GarneVio.Business.Scheduler.Abstract;
    using GarneVio.Client.Shared.Common;
    using GarneVio.Client.Shared.Exceptions;
    using GarneVio.Client.Shared.IO;
    using GarneVio.Client.Shared.Text;
    using GarneVio.Client.Shared.SystemCore;
    using GarneVio.Client.Shared.SystemCore.Win32;

    using GarneVio.Diagnostics.Interfaces;

    using GarneVio.DomainObjects.Plugins;

    using GarneVio.Entities.Filtering;
    using GarneVio.Entities.Logging;
    using GarneVio.Entities.Logging.Groups;
    using GarneVio.Entities.Settings;

    using GarneVio.KnownObjects;
    using GarneVio.KnownObjects.Framework;

    using GarneVio.Interfaces;

    using GarneVio.Logging;

    using GarneVio.Plugins.Common;
    using GarneVio.Plugins.Common.Enums;
    using GarneVio.Plugins.Common.Implementation.Base;
    using GarneVio.Plugins.Common.Interfaces;
    using GarneVio.Plugins.HyperV;
    using GarneVio.Plugins.Management;
    using GarneVio.Plugins.SQLServer;
    using GarneVio.Plugins.Systemstate;

    using GarneVio.Resources;

    using GarneVio.Service.Communication;

    using Directory = Alphaleonis.Win32.Filesystem.Directory;
    using DirectoryInfo = Alphaleonis.Win32.Filesystem.DirectoryInfo;
    using File = Alphaleonis.Win32.Filesystem.File;
    using FileAccess = System.IO.FileAccess;
    using FileInfo = Alphaleonis.Win32.Filesystem.FileInfo;
    using FileMode = System.IO.FileMode;
    using FileShare = System.IO.FileShare;
    using FileVersion = GarneVio.GarneVioWebService.GarneVioServiceReference.FileVersion;
    using Path = Alphaleonis.Win32.Filesystem.Path;

    #endregion

    /// <summary>
    /// The backup engine for backup and restore engine
    /// </summary>
    public class RestoreEngine
    {
        #region Static Fields

        /// <summary>
        /// The reboot required event
        /// </summary>
        public static event Action RebootRequired;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RestoreEngine"/> class.
        /// </summary>
        /// <param name="subject">The subject.</param>
        /// <param name="processState">State of the process.</param>
        public RestoreEngine(INotifier subject, BackupProcessState processState)
        {
            // The notifier and process state passed in are kept, and the same two objects are
            // handed to the strategy factory and to EngineCommon. As a result, status, cancel
            // flags and notifications set by strategies are the same ones this class later reads
            // and reports.
            this.Subject = subject;
            this.ProcessState = processState;
            this.BackupStrategyFactory = new BackupStrategyFactory(subject, processState);
            this.EngineCommon = new EngineCommon(subject, processState);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the requestor.
        /// </summary>
        /// <value>The requestor.</value>
        public static RestoreRequestor Requestor { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the subject.
        /// </summary>
        /// <value>The subject.</value>
        private INotifier Subject { get; set; }

        /// <summary>
        /// Gets or sets the state of the process.
        /// </summary>
        /// <value>The state of the process.</value>
        private BackupProcessState ProcessState { get; set; }

        /// <summary>
        /// Gets or sets the engine common.
        /// </summary>
        /// <value>The engine common.</value>
        private EngineCommon EngineCommon { get; set; }

        /// <summary>
        /// Gets or sets the backup strategy factory.
        /// </summary>
        /// <value>The backup strategy factory.</value>
        private BackupStrategyFactory BackupStrategyFactory { get; set; }

        /// <summary>
        /// Gets or sets the restore batch.
        /// </summary>
        /// <value>The restore batch.</value>
        private RestoreBatch RestoreBatch { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Finalize the restore process
        /// </summary>
        private void FinalizeRestoreProcess()
        {
            // Called from the finally block of each run method, after CompleteReport has been
            // called and before ProcessState.Clear. It switches privileges off, stores the restore
            // report, releases the communication service and clears temp files, then tells
            // listeners that the restore has finished.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.FunctionsInput, new object[] { string.Empty }, "Thread name: " + Thread.CurrentThread.Name);

            try
            {
                try
                {
                    try
                    {
                        // Privileges are reset only when the service settings enable them. Any
                        // failure here is swallowed, so it cannot stop the report from being
                        // stored in the next step.
                        if (GarneVio.Entities.Settings.SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.UsePrivileges)
                        {
                            // Reset SeBackup and SeRestore privileges
                            string[] privileges = { "SeBackupPrivilege", "SeRestorePrivilege" };
                            bool[] states = { false, false };
                            Win32Helper.SetPrivileges(privileges, states);
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // The report is read from BackupReportSystem after the caller completed it, so
                    // it carries the final status. A failure here or in the state reset is logged
                    // as fatal and written to the event log, and the cleanup in the finally block
                    // still runs.
                    BackupTaskReport.Instance.AddRestoreReport(
                        BackupReportSystem.Instance.GetReport(false),
                        BackupReportSystem.Instance.ReportStatus,
                        BackupReportSystem.Instance.ProcessId);
                    this.ProcessState.State = BackuperState.None;
                }
                catch (Exception ex)
                {
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(
                        GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Fatal,
                        new object[0],
                        "cannot finalize process by 'FinalizeRestoreProcess'",
                        ex.Message,
                        ex.StackTrace);
                    EventLogWriter.WriteError("Cannot finalize process", ex, LogAction.Restore, LogType.Restore);
                }
            }
            finally
            {
                ((IDisposable)CommunicationService.Service).Dispose();
                // Cleanup runs even if storing the report threw. After the communication service
                // is disposed, CleanProcessState drops the cancel flags, the restore temp
                // directory is emptied and the service is marked as no longer processing.
                this.CleanProcessState();
                Tools.ClearTempDirectory(LogAction.Restore);
                BackupService.Instance.Processing = false;
            }

            // These steps follow the finally block, so they run only when the cleanup itself did
            // not throw. The finished notification and OnRestoreFinished use the process id and
            // report status held by BackupReportSystem.
            ApplicationStatus.Instance.IsRestoring = false;

            this.Subject.Notify("restore-finished", null);
            BackupService.Instance.OnRestoreFinished(BackupReportSystem.Instance.ProcessId, BackupReportSystem.Instance.ReportStatus);
        }

        /// <summary>
        /// Resets some variables in ProcessState object since this state object is reused over service runtime
        /// </summary>
        private void CleanProcessState()
        {
            // ProcessState outlives a single run. A cancel request from the previous restore must
            // be cleared here, otherwise the next run's finally block, which branches on Canceled,
            // could complete its report with the old CancelReason.
            this.ProcessState.CancelReason = null;
            this.ProcessState.Canceled = false;
        }

        /// <summary>
        /// Restores a server file for the given restore date.
        /// </summary>
        /// <param name="localRootPath">The local root path.</param>
        /// <param name="serverFile">The server file.</param>
        /// <param name="information">The information.</param>
        /// <param name="buildPath">Whether to build the path.</param>
        /// <param name="restoreDate">The restore date.</param>
        /// <param name="restoreTask">The restore task.</param>
        private void RestoreFile(string localRootPath, ServerFile serverFile, RestoreMemento information, bool buildPath, DateTime restoreDate, RestoreTask restoreTask)
        {
            // Entry for one file with a point in time. A restoreDate of DateTime.MinValue means no
            // date: the file is handed to the latest-version overload, which may queue it in
            // RestoreBatch. Any real date restores the file at once through the strategy or the
            // plugin path and never batches it.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.FunctionsInput, new object[] { localRootPath, serverFile, information, buildPath, restoreDate }, "Thread name: " + Thread.CurrentThread.Name);

            if (restoreDate == DateTime.MinValue)
            {
                this.RestoreFile(localRootPath, serverFile, information, buildPath, restoreTask);
                return;
            }

            // rootFolder is created further down only for ordinary files. Plugin items are written
            // by RestorePluginResources, which creates its own target folder through
            // RestorePluginItem or downloads into the MAPI temp directory.
            var rootFolder = new CustomDirectoryInfo(localRootPath);
            Resource pluginItem;
            // RestoreIsPluginItem decides by the file's MAPI flag or by its first path folder, and
            // also builds the matching plugin resource that is used in this branch.
            if (this.RestoreIsPluginItem(serverFile, out pluginItem))
            {
                try
                {
                    this.RestorePluginResources(rootFolder.FullName, pluginItem, information, restoreDate, restoreTask);
                }
                catch (UserCancelException)
                {
                    // Cancellation must leave the loop that called this method, so it is rethrown
                    // before the general handler further down can turn it into a skipped item.
                    throw;
                }
                catch (ExchangeStoreMountException)
                {
                    // A mount failure is warned about with the EXCHANGE_RESTORED_BUT_NOT_MOUNTED
                    // text. Unlike the two handlers below, this handler does not add the file to
                    // the skipped counters.
                    this.Subject.Notify("restore-warning", pluginItem.Name);
                    EventLogWriter.WriteWarning(MessageFormat.DoFormat(ResourceStrings.GetString("EXCHANGE_RESTORED_BUT_NOT_MOUNTED"), pluginItem.Name), LogAction.Restore, LogType.General);
                }
                catch (ExchangeRestoreFailedException ex)
                {
                    // A failed plugin restore adds one file and the server file's full Size to the
                    // skipped counters that the report reads. The warning names ex.FileName, the
                    // file carried by the exception, rather than the plugin resource.
                    information.SkippedFileProcessedFiles++;
                    information.SkippedFileProcessedBytes += serverFile.Size;
                    this.Subject.Notify("restore-warning", ex.FileName);
                    EventLogWriter.WriteWarning(MessageFormat.DoFormat(ResourceStrings.GetString("FILE_RESTORE_FAILED_DESC"), ex.FileName), ex, LogAction.Restore, LogType.General);
                }
                catch (Exception ex)
                {
                    information.SkippedFileProcessedFiles++;
                    information.SkippedFileProcessedBytes += serverFile.Size;
                    this.Subject.Notify("restore-warning", pluginItem.Name);
                    EventLogWriter.WriteWarning(MessageFormat.DoFormat(ResourceStrings.GetString("FILE_RESTORE_FAILED_DESC"), pluginItem.Name), ex, LogAction.Restore, LogType.General);
                }
            }
            else
            {
                // Ordinary dated files skip RestoreBatch entirely. The strategy for the file's
                // type restores the version for restoreDate straight into rootFolder, and
                // exceptions from this call are not caught here but go to the caller.
                if (!rootFolder.Exists)
                {
                    rootFolder.Create();
                }

                var strategy = this.BackupStrategyFactory.GetBackupStrategy(serverFile);
                strategy.RestoreFile(rootFolder, serverFile, restoreDate);
            }

            // The report is updated with the running totals after each file. When nothing was
            // counted up front, TotalRestoreSize is 0 and FullFileSendBytes is used as the total
            // instead. For example, with 0 counted and 500 bytes sent, 500 is reported as the
            // total size.
            BackupReportSystem.Instance.UpdateReport(
                information.TotalFiles,
                information.TotalRestoreSize > 0 ? information.TotalRestoreSize : information.FullFileSendBytes,
                information.FullFileProcessedBytes,
                information.FullFileSendBytes,
                0);
        }

        /// <summary>
        /// Restores a server file (latest version).
        /// </summary>
        /// <param name="localRootPath">The local root path.</param>
        /// <param name="serverFile">The server file.</param>
        /// <param name="information">The information.</param>
        /// <param name="buildPath">Whether to build the path.</param>
        /// <param name="restoreTask">The restore task.</param>
        private void RestoreFile(string localRootPath, ServerFile serverFile, RestoreMemento information, bool buildPath, RestoreTask restoreTask)
        {
            // Latest-version path. The target folder is created only for non-plugin files, then
            // RestoreFileOrAddToBatch decides between queueing the file in the batch and restoring
            // it now.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.FunctionsInput, new object[] { localRootPath, serverFile, information, buildPath }, "Thread name: " + Thread.CurrentThread.Name);

            var rootFolder = new CustomDirectoryInfo(localRootPath);
            // The plugin check is evaluated here and again inside RestoreFileOrAddToBatch, and
            // plugin items never get rootFolder created at this point.
            if (!this.RestoreIsPluginItem(serverFile) && !rootFolder.Exists)
            {
                rootFolder.Create();
            }

            this.RestoreFileOrAddToBatch(rootFolder, serverFile, information, restoreTask);
        }

        /// <summary>
        /// Restores the file or adds it to the restore batch.
        /// </summary>
        /// <param name="rootFolder">The root folder.</param>
        /// <param name="serverFile">The server file.</param>
        /// <param name="information">The information.</param>
        /// <param name="restoreTask">The restore task.</param>
        private void RestoreFileOrAddToBatch(CustomDirectoryInfo rootFolder, ServerFile serverFile, RestoreMemento information, RestoreTask restoreTask)
        {
            // DateTime.MinValue tells the overload below to use each strategy's no-date restore,
            // which takes the latest version, and lets the batch accept the file.
            this.RestoreFileOrAddToBatch(rootFolder, serverFile, information, DateTime.MinValue, restoreTask);
        }

        /// <summary>
        /// Restores the file or adds it to the restore batch.
        /// </summary>
        /// <param name="rootFolder">The root folder.</param>
        /// <param name="serverFile">The server file.</param>
        /// <param name="information">The information.</param>
        /// <param name="restoreDate">The restore date.</param>
        /// <param name="restoreTask">The restore task.</param>
        private void RestoreFileOrAddToBatch(CustomDirectoryInfo rootFolder, ServerFile serverFile, RestoreMemento information, DateTime restoreDate, RestoreTask restoreTask)
        {
            try
            {
                // Every outcome except user cancellation is handled inside this method. Batch
                // queueing returns early; strategy and plugin errors are counted as skipped or
                // handed to the strategy; anything else that reaches the outer catch is logged and
                // counted. A single failing file therefore does not stop the walk over a folder.
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.FunctionsInput, new object[] { rootFolder, serverFile, information, restoreDate }, "Thread name: " + Thread.CurrentThread.Name);

                Resource pluginItem;
                if (!this.RestoreIsPluginItem(serverFile, out pluginItem))
                {
                    // Files accepted by IsSuitableForBatchRestore are only queued with their
                    // target folder and date. The download happens in DownloadBatch after all
                    // resources were walked, so the report update at the end of this method is
                    // skipped for them.
                    if (RestoreBatch.IsSuitableForBatchRestore(serverFile, information, restoreDate))
                    {
                        this.Subject.Notify("counting-file", serverFile.Name);
                        this.RestoreBatch.AddFileToBatch(serverFile, rootFolder, information, restoreDate);
                        return;
                    }

                    // A failed strategy lookup counts the file as skipped before the exception
                    // type is checked, so even a cancelled lookup is counted. In that case
                    // strategy stays null and the restore step below is skipped.
                    IBackupStrategy strategy = null;
                    try
                    {
                        strategy = this.BackupStrategyFactory.GetBackupStrategy(serverFile);
                    }
                    catch (Exception ex)
                    {
                        information.SkippedFileProcessedFiles++;
                        information.SkippedFileProcessedBytes += serverFile.Size;
                        if (ex is UserCancelException)
                        {
                            throw;
                        }

                        this.Subject.Notify("restore-warning", serverFile.Name);
                        EventLogWriter.WriteWarning(MessageFormat.DoFormat(ResourceStrings.GetString("FILE_RESTORE_FAILED_DESC"), serverFile.Name), ex, LogAction.Restore, EventLogHelper.GetLogTypeForResource(pluginItem));
                    }

                    if (strategy != null)
                    {
                        try
                        {
                            // MinValue keeps the no-date strategy overload so the strategy picks
                            // the latest version; any other date asks the strategy for the version
                            // at that point in time.
                            if (restoreDate == DateTime.MinValue)
                            {
                                strategy.RestoreFile(rootFolder, serverFile);
                            }
                            else
                            {
                                strategy.RestoreFile(rootFolder, serverFile, restoreDate);
                            }
                        }
                        catch (PathTooLongException ex)
                        {
                            // A path over the length limit is reported as a RestorePathTooLong
                            // skip, built from the folder and the file name. It goes out under the
                            // backup-warning key through BackupService.Instance.Subject rather
                            // than through this.Subject.
                            var fullName = rootFolder.FullName + "\\" + serverFile.Name;
                            BackupService.Instance.Subject.Notify("backup-warning", new SkipInfo(fullName, serverFile.GetType(), ex.Message, SkipGroup.RestorePathTooLong));
                        }
                        catch (Exception ex)
                        {
                            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.FunctionsInput, new object[] { serverFile }, "Thread name: " + Thread.CurrentThread.Name, ex.ToString(), ex.StackTrace);
                            // Other errors are passed with the memento to the strategy's
                            // ProcessException, so the strategy decides how the failure is counted
                            // and reported.
                            strategy.ProcessException(ex, serverFile, string.Empty, information, ResourceFileType.LocalFile);
                        }
                    }
                }
                else
                {
                    try
                    {
                        // Plugin items are never batched. Their handlers match those of the dated
                        // RestoreFile overload: cancel rethrown, mount failures warned only, and
                        // other failures counted as skipped.
                        this.RestorePluginResources(rootFolder.FullName, pluginItem, information, restoreDate, restoreTask);
                    }
                    catch (UserCancelException)
                    {
                        throw;
                    }
                    catch (ExchangeStoreMountException)
                    {
                        this.Subject.Notify("restore-warning", pluginItem.Name);
                        EventLogWriter.WriteWarning(MessageFormat.DoFormat(ResourceStrings.GetString("EXCHANGE_RESTORED_BUT_NOT_MOUNTED"), pluginItem.Name), LogAction.Restore, LogType.General);
                    }
                    catch (ExchangeRestoreFailedException ex)
                    {
                        information.SkippedFileProcessedFiles++;
                        information.SkippedFileProcessedBytes += serverFile.Size;
                        this.Subject.Notify("restore-warning", ex.FileName);
                        EventLogWriter.WriteWarning(MessageFormat.DoFormat(ResourceStrings.GetString("FILE_RESTORE_FAILED_DESC"), ex.FileName), ex, LogAction.Restore, LogType.General);
                    }
                    catch (Exception ex)
                    {
                        information.SkippedFileProcessedFiles++;
                        information.SkippedFileProcessedBytes += serverFile.Size;
                        this.Subject.Notify("restore-warning", pluginItem.Name);
                        EventLogWriter.WriteWarning(MessageFormat.DoFormat(ResourceStrings.GetString("FILE_RESTORE_FAILED_DESC"), pluginItem.Name), ex, LogAction.Restore, LogType.General);
                    }
                }

                // Reached for every file that was not queued, including files that failed or had
                // no strategy, so the report keeps moving even when files are skipped.
                BackupReportSystem.Instance.UpdateReport(
                    information.TotalFiles,
                    information.TotalRestoreSize > 0 ? information.TotalRestoreSize : information.FullFileSendBytes,
                    information.FullFileProcessedBytes,
                    information.FullFileSendBytes,
                    0);
            }
            catch (UserCancelException)
            {
                // Cancellation is the only exception allowed to leave this method.
                throw;
            }
            catch (Exception ex)
            {
                try
                {
                    // The warning is written before the counters change. If anything in this block
                    // throws, the empty catch drops it, and the remaining steps of the block are
                    // not run.
                    EventLogWriter.WriteWarning(MessageFormat.DoFormat(ResourceStrings.GetString("FILE_RESTORE_FAILED_DESC"), serverFile.Name), ex, LogAction.Restore, LogType.General);
                    information.SkippedFileProcessedFiles++;
                    information.SkippedFileProcessedBytes += serverFile.Size;
                    this.Subject.Notify("restore-warning", serverFile.Name);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Checks whether the server file belongs to a plugin.
        /// </summary>
        /// <param name="serverFile">The server file.</param>
        /// <returns>True if the file is a plugin item.</returns>
        private bool RestoreIsPluginItem(ServerFile serverFile)
        {
            // Form for callers that only need the yes-or-no answer; the plugin resource built by
            // the other overload is discarded.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.FunctionsInput, new object[] { serverFile }, "Thread name: " + Thread.CurrentThread.Name);

            Resource pluginItem;
            return this.RestoreIsPluginItem(serverFile, out pluginItem);
        }

        /// <summary>
        /// Checks whether the server file belongs to a plugin and creates the plugin resource.
        /// </summary>
        /// <param name="file">The server file.</param>
        /// <param name="pluginItem">The plugin item.</param>
        /// <returns>True if the file is a plugin item.</returns>
        private bool RestoreIsPluginItem(ServerFile file, out Resource pluginItem)
        {
            // Classification runs in a fixed order. The file's ForMAPI flag wins first; then the
            // first folder of its name is compared exactly, case-sensitively, with three fixed
            // folder names. Any other file is ordinary, and pluginItem is set to null.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.FunctionsInput, new object[] { file, "out Resource pluginItem" }, "Thread name: " + Thread.CurrentThread.Name);

            if (file.ForMAPI)
            {
                pluginItem = new ServerMAPIResource(file);
                return true;
            }

            // The name is split on the platform separator. For a name like \MSExchange\SRV\store,
            // the leading separator produces an empty first part, so index 1 holds MSExchange. A
            // name with no separator yields one part and an empty rootFolder, which matches
            // nothing.
            string[] folders = file.Name.Split(System.IO.Path.DirectorySeparatorChar);
            var rootFolder = folders.Length > 1 ? folders[1] : string.Empty;

            if (rootFolder.Equals("MSExchange"))
            {
                // Each plugin resource is built from the file's name, size and versions, so it
                // describes the same server item as the ServerFile it came from.
                pluginItem = new ServerExchangeStore(file.Name, file.Size, file.Versions);
                return true;
            }

            if (rootFolder.Equals("MS SQL Server"))
            {
                pluginItem = new ServerSQLDatabase(file.Name, file.Size, file.Versions);
                return true;
            }

            if (rootFolder.Equals("System State"))
            {
                pluginItem = new ServerSystemstate(file.Name, file.Size, file.Versions);
                return true;
            }

            pluginItem = null;
            return false;
        }

        /// <summary>
        /// Restores the plugin resources.
        /// </summary>
        /// <param name="localRootPath">The local root path.</param>
        /// <param name="resource">The resource.</param>
        /// <param name="information">The information.</param>
        /// <param name="restoreDate">The restore date.</param>
        /// <param name="restoreTask">The restore task.</param>
        private void RestorePluginResources(string localRootPath, Resource resource, RestoreMemento information, DateTime restoreDate, RestoreTask restoreTask)
        {
            // Each plugin kind runs in two phases. First, the matching RestorePlugin method
            // downloads the item; then a PluginBackupStrategy unpacks and restores it with
            // UnzipAndRestore. For store, database and system-state items the second phase runs
            // only when the downloaded file exists at the mapped path, so when nothing was
            // downloaded the method ends quietly.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.FunctionsInput, new object[] { localRootPath, resource, information }, "Thread name: " + Thread.CurrentThread.Name);

            var exchangeStore = resource as ServerExchangeStore;
            var sqlDatabase = resource as ServerSQLDatabase;
            var systemstate = resource as ServerSystemstate;
            var mapiResource = resource as ServerMAPIResource;

            // The first non-null cast in this order picks the branch. A resource of any other type
            // does nothing here.
            if (exchangeStore != null)
            {
                information.RootResource = exchangeStore.Name;
                // The task's LocationPath is passed as the restore location for the download.
                // SpecificVersion on the memento is set to null after the download and before the
                // unzip phase reads the memento.
                this.RestorePluginExchange(localRootPath, exchangeStore, information, restoreDate, restoreTask.LocationPath);
                information.SpecificVersion = null;
                var clientStore = new ClientExchangeStore(Win32Helper.MapPath(localRootPath, exchangeStore.FileName));
                information.ExchangeRestoreLocalDirectory = localRootPath;
                // The machine name and store group path are derived from the store name and stored
                // on the memento, next to the local directory that holds the downloaded store.
                this.SetExchangeInformation(information, exchangeStore);
                if (File.Exists(clientStore.Name))
                {
                    // This branch builds its PluginBackupStrategy from BackupService.Instance's
                    // subject, process state and skip collector, while the other branches ask the
                    // strategy factory.
                    var strategy = new PluginBackupStrategy(BackupService.Instance.Subject, BackupService.Instance.ProcessState, BackupService.Instance.SkipResouresCollector);
                    strategy.UnzipAndRestore(clientStore, information, restoreTask);
                }
            }
            else if (sqlDatabase != null)
            {
                // A database adds one to TotalFiles before its download starts, and becomes the
                // root resource shown in progress.
                information.TotalFiles += 1;
                information.RootResource = sqlDatabase.Name;
                this.RestorePluginSql(localRootPath, sqlDatabase, information, restoreDate);
                var database = new ClientSQLDatabase(Win32Helper.MapPath(localRootPath, sqlDatabase.FileName), restoreTask.SqlServer);
                if (File.Exists(database.Name))
                {
                    // CreateCopy is true for every PluginRestoreType except OriginalName.
                    database.CreateCopy = restoreTask.PluginRestoreType != PluginRestoreMethod.OriginalName;
                    // The factory must return a PluginBackupStrategy for this resource; because
                    // the cast uses as, any other type would give null.
                    var strategy = this.BackupStrategyFactory.GetBackupStrategy(database) as PluginBackupStrategy;
                    strategy.UnzipAndRestore(database, information, restoreTask);
                }
            }
            else if (systemstate != null)
            {
                information.RootResource = systemstate.Name;
                this.RestorePluginSystemstate(localRootPath, systemstate, information, restoreDate);
                var localSystemstate = new ClientSystemstate(Win32Helper.MapPath(localRootPath, systemstate.FileName));
                if (File.Exists(localSystemstate.Name))
                {
                    var strategy = this.BackupStrategyFactory.GetBackupStrategy(localSystemstate) as PluginBackupStrategy;
                    strategy.UnzipAndRestore(localSystemstate, information, restoreTask);
                }
            }
            else if (mapiResource != null)
            {
                // MAPI resources use a fixed root-resource name and skip the existence check.
                // RestorePluginMapi downloads into the MAPI temp directory rather than into
                // localRootPath, so there is no mapped path to check.
                information.RootResource = "MAPI resources";
                this.RestorePluginMapi(mapiResource, information, restoreDate);
                var clientResource = new ClientMAPIResource(mapiResource);
                var strategy = (PluginBackupStrategy)this.BackupStrategyFactory.GetBackupStrategy(clientResource);
                strategy.UnzipAndRestore(clientResource, information, restoreTask);
            }
        }

        /// <summary>
        /// Sets the exchange machine and store group information.
        /// </summary>
        /// <param name="information">The information.</param>
        /// <param name="store">The store.</param>
        private void SetExchangeInformation(RestoreMemento information, ServerExchangeStore store)
        {
            // For a store name like SRV01\First Storage Group\Mailbox Store, firstSeparator is 5
            // and lastSeparator is 25. The result is the machine SRV01 and the group path First
            // Storage Group\ (a Substring of length 25 - 5 = 20, which keeps the trailing
            // separator). With only one backslash the group path is empty; with none, Substring
            // receives -1 and throws ArgumentOutOfRangeException.
            var firstSeparator = store.Name.IndexOf("\\", StringComparison.OrdinalIgnoreCase);
            var lastSeparator = store.Name.LastIndexOf("\\", StringComparison.OrdinalIgnoreCase);
            information.ExchangeMachineName = store.Name.Substring(0, firstSeparator);
            information.ExchangeStoreGroupServerPath = store.Name.Substring(firstSeparator + 1, lastSeparator - firstSeparator);
        }

        /// <summary>
        /// Restores the exchange plugin item.
        /// </summary>
        /// <param name="localRootPath">The local root path.</param>
        /// <param name="store">The store.</param>
        /// <param name="information">The information.</param>
        /// <param name="restoreDate">The restore date.</param>
        /// <param name="restoreLocationPath">The restore location path.</param>
        private void RestorePluginExchange(string localRootPath, ServerExchangeStore store, RestoreMemento information, DateTime restoreDate, string restoreLocationPath)
        {
            // A ServerFile with the store's name, size and versions is built, so IsExchange2010
            // and the strategies can treat the store as a plain server file.
            var serverFile = new ServerFile(store.Name, store.Size, store.Versions);
            // IsExchange2010 is true only for names under MSExchange that contain the
            // information-store text it checks for. Those stores go to ExchangeVssRestoreEngine,
            // and if that engine throws ExchangeVersionException, the store falls back to the
            // plain strategy download used for every other store.
            if (IsExchange2010(serverFile))
            {
                try
                {
                    var exchangeRestoreEngine = new ExchangeVssRestoreEngine(serverFile, store.Computer, store.Directory);
                    exchangeRestoreEngine.Restore(localRootPath, information, restoreLocationPath, restoreDate);
                }
                catch (ExchangeVersionException)
                {
                    this.RestorePluginItem(localRootPath, serverFile, this.BackupStrategyFactory.GetBackupStrategy(store), restoreDate);
                }
            }
            else
            {
                this.RestorePluginItem(localRootPath, serverFile, this.BackupStrategyFactory.GetBackupStrategy(store), restoreDate);
            }
        }

        /// <summary>
        /// Restores the sql plugin item.
        /// </summary>
        /// <param name="localRootPath">The local root path.</param>
        /// <param name="database">The database.</param>
        /// <param name="information">The information.</param>
        /// <param name="restoreDate">The restore date.</param>
        private void RestorePluginSql(string localRootPath, ServerSQLDatabase database, RestoreMemento information, DateTime restoreDate)
        {
            // Database and system-state items only need this download step. The ServerFile copy is
            // passed to RestorePluginItem together with the strategy the factory picks for the
            // original plugin resource; the unpack step happens in RestorePluginResources.
            var serverFile = new ServerFile(database.Name, database.Size, database.Versions);
            this.RestorePluginItem(localRootPath, serverFile, this.BackupStrategyFactory.GetBackupStrategy(database), restoreDate);
        }

        /// <summary>
        /// Restores the system state plugin item.
        /// </summary>
        /// <param name="localRootPath">The local root path.</param>
        /// <param name="systemstate">The system state.</param>
        /// <param name="information">The information.</param>
        /// <param name="restoreDate">The restore date.</param>
        private void RestorePluginSystemstate(string localRootPath, ServerSystemstate systemstate, RestoreMemento information, DateTime restoreDate)
        {
            // Same download step for system-state items, using the strategy the factory returns
            // for a ServerSystemstate.
            var serverFile = new ServerFile(systemstate.Name, systemstate.Size, systemstate.Versions);
            this.RestorePluginItem(localRootPath, serverFile, this.BackupStrategyFactory.GetBackupStrategy(systemstate), restoreDate);
        }

        /// <summary>
        /// Downloads the mapi resource files.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <param name="information">The information.</param>
        /// <param name="restoreDate">The restore date.</param>
        private void RestorePluginMapi(ServerMAPIResource resource, RestoreMemento information, DateTime restoreDate)
        {
            // Downloads the MAPI resource's catalog and folder files into the MAPI temp directory
            // and adds their count and size to the memento. ForMAPI on the memento is true only
            // while this runs; the finally block resets it even when the download fails.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.FunctionsInput, new object[] { resource, information }, Thread.CurrentThread.Name);

            this.Subject.Notify("restoring-file", resource.Name);
            information.ForMAPI = true;
            var mapiBackend = PluginConstants.MapiBackend;
            try
            {
                try
                {
                    // The temp directory is deleted with its contents and recreated, so files from
                    // an earlier MAPI restore cannot mix with this one. DownloadResourceInfo runs
                    // before the catalog, folder names and file names below are read from the
                    // resource.
                    if (Directory.Exists(mapiBackend.MAPITempDirectory))
                    {
                        Directory.Delete(mapiBackend.MAPITempDirectory, true);
                    }

                    Directory.CreateDirectory(mapiBackend.MAPITempDirectory);
                    resource.DownloadResourceInfo();

                    // The server-side folder depends on whether the resource holds mailboxes or
                    // public folders; both use the resource's store folder name.
                    var mapiFolder = resource.ForMailboxes
                                         ? GarneVio.Plugins.MAPI.MAPIHelper.Server_GetMailboxDirectory(resource.StoreFolderName, resource.MailboxFolderName)
                                         : GarneVio.Plugins.MAPI.MAPIHelper.Server_GetPublicFolderDirectory(resource.StoreFolderName, resource.PublicFolderFolderName);
                    FileSystemHelper.CreateDirectory(mapiBackend.MAPITempDirectory);

                    // Paths here are built by plain concatenation, so MAPITempDirectory is
                    // expected to end with a separator. Catalog.xml and the Folders\ subfolder
                    // land directly inside it.
                    string catalogFile = string.Format("{0}{1}", mapiBackend.MAPITempDirectory, "Catalog.xml");
                    resource.CatalogXmlDoc.Save(catalogFile);

                    var destination = string.Format("{0}{1}\\", mapiBackend.MAPITempDirectory, "Folders");
                    Directory.CreateDirectory(destination);
                    var serverFolder = string.Format("{0}{1}\\", mapiFolder, "Folders");

                    // Each folder file is downloaded with a fresh MapiLoader at the resource's
                    // version number and restoreDate. The current file's TotalBytes is set from
                    // the downloaded file's length before each progress update.
                    if (resource.FolderFileNames.Length > 0)
                    {
                        foreach (string folderFileName in resource.FolderFileNames)
                        {
                            var loader = new MapiLoader(BackupService.Instance, SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings);
                            var downloadedFile = loader.DownloadMapiFile(serverFolder, folderFileName, resource.VersionNumber, destination, resource.ComputerName, information, restoreDate);
                            information.CurrentFileBeingProcessed.TotalBytes = new CustomFileInfo(downloadedFile).Length;
                            BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, true, BackupService.ProcessType.Restore));
                        }
                    }

                    // Totals are added once, after the loop: the file count from FolderFileNames
                    // and the byte size of the whole Folders directory. For example, 3 folder
                    // files totalling 1200 bytes raise TotalFiles by 3, TotalRestoreFiles by 3 and
                    // TotalRestoreSize by 1200.
                    long filesCount = resource.FolderFileNames.Length;
                    long foldersSize = GarneVio.Client.Shared.Common.Helper.GetFolderSize(destination);
                    information.TotalFiles += filesCount;
                    information.TotalRestoreFiles += filesCount;
                    information.TotalRestoreSize += foldersSize;
                    BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, true, BackupService.ProcessType.Restore));
                }
                catch (Exception ex)
                {
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.FunctionsInput, new object[0], Thread.CurrentThread.Name, ex.Message, ex.StackTrace);
                    // On failure, the partly filled temp directory is removed before the exception
                    // is rethrown, so RestorePluginResources does not reach UnzipAndRestore with a
                    // half download.
                    if (mapiBackend.MAPITempDirectory != null)
                    {
                        FileSystemHelper.DeleteDirectory(mapiBackend.MAPITempDirectory, true);
                    }

                    throw;
                }
            }
            finally
            {
                information.ForMAPI = false;
            }
        }

        /// <summary>
        /// Restores a plugin item with the given strategy.
        /// </summary>
        /// <param name="localRootPath">The local root path.</param>
        /// <param name="serverFile">The server file.</param>
        /// <param name="strategy">The strategy.</param>
        /// <param name="restoreDate">The restore date.</param>
        private void RestorePluginItem(string localRootPath, ServerFile serverFile, IBackupStrategy strategy, DateTime restoreDate)
        {
            // Shared download step for plugin items. The target folder is created when missing,
            // then the strategy's dated overload restores into it; DateTime.MinValue is passed
            // through to the strategy unchanged.
            var rootFolder = new CustomDirectoryInfo(localRootPath);
            if (!rootFolder.Exists)
            {
                rootFolder.Create();
            }

            strategy.RestoreFile(rootFolder, serverFile, restoreDate);
        }

        /// <summary>
        /// Restores a server folder.
        /// </summary>
        /// <param name="localRootPath">The local root path.</param>
        /// <param name="serverFolder">The server folder.</param>
        /// <param name="information">The information.</param>
        /// <param name="buildPath">Whether to build the path.</param>
        /// <param name="task">The task.</param>
        private void RestoreFolder(string localRootPath, ServerFolder serverFolder, RestoreMemento information, bool buildPath, RestoreTask task)
        {
            // With buildPath, the server folder's name is mapped under localRootPath, so each
            // child folder gets its own subfolder. Without it, localRootPath is already the
            // folder's final path, as in original-location restores.
            var folderPath = localRootPath;
            if (buildPath)
            {
                folderPath = Win32Helper.MapPath(folderPath, serverFolder.Name);
            }

            // On Windows a bare drive such as C: names the current directory on that drive, so a
            // separator is added to make it C:\.
            if (folderPath.EndsWith(":"))
            {
                folderPath += "\\";
            }

            try
            {
                // The folder is created before its files are restored. A path over the length
                // limit skips the whole folder with one RestorePathTooLong warning; any other
                // error propagates to the caller.
                var rootFolder = new CustomDirectoryInfo(folderPath);
                if (!rootFolder.Exists)
                {
                    rootFolder.Create();
                }

                this.RestoreFolder(rootFolder, serverFolder, information, task);
            }
            catch (PathTooLongException ex)
            {
                BackupService.Instance.Subject.Notify(
                    "backup-warning",
                    new SkipInfo(folderPath, typeof(CustomDirectoryInfo), ex.Message, SkipGroup.RestorePathTooLong));
            }
        }

        /// <summary>
        /// Collects restore information for a computer.
        /// </summary>
        /// <param name="computer">The computer.</param>
        /// <param name="information">The information.</param>
        /// <param name="task">The task.</param>
        private void GetComputerInformation(Computer computer, RestoreMemento information, RestoreTask task)
        {
            // Counting pass for a whole computer. Its folder list is refreshed, then each top
            // folder is counted recursively by GetServerFolderInformation, which adds to the
            // memento's totals.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.FunctionsInput, new object[] { computer, information, task }, "Thread name: " + Thread.CurrentThread.Name);

            computer.Folders.Refresh(true, information);
            foreach (ServerFolder serverFolder in computer.Folders)
            {
                this.GetServerFolderInformation(serverFolder, information, task);
            }
        }

        /// <summary>
        /// Collects restore information for a selected folder.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <param name="information">The information.</param>
        /// <param name="task">The task.</param>
        private void GetResourceFolderInformation(ServerFolder folder, RestoreMemento information, RestoreTask task)
        {
            // A count of 0 means counting ran and found no version at the chosen date, which is
            // logged as information. A count of -1, returned when the folder was not counted or
            // counting was stopped, logs nothing.
            var filesCount = this.GetServerFolderInformation(folder, information, task);
            if (filesCount == 0)
            {
                // The message turns _root back into a colon for display. String.Replace is
                // case-sensitive, so only the lowercase form is replaced. For tasks aimed at a SQL
                // server, the database message is used instead and shows the path unchanged.
                var message = string.Format(
                    "No version of files found for the folder '{0}' at the selected restore date ({1})",
                    folder.FullPath.Replace("_root", ":"),
                    task.RestoreDate.ToShortDateString());
                if (task.SqlServer != null)
                {
                    message = string.Format(
                        "No version found for database '{0}' at the selected restore date ({1})",
                        folder.FullPath,
                        task.RestoreDate.ToShortDateString());
                }

                EventLogWriter.WriteInformation(message, LogAction.Restore, LogType.General);
            }
        }

        /// <summary>
        /// Collects restore information for a server folder and its subfolders.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <param name="information">The information.</param>
        /// <param name="task">The task.</param>
        /// <returns>The count of files to restore, -1 if not counted.</returns>
        private int GetServerFolderInformation(ServerFolder folder, RestoreMemento information, RestoreTask task)
        {
            // Recursive count. The result is -1 when the folder was not counted, otherwise the
            // number of files that have a version to restore. Only folders whose FullPath matches
            // the _Root pattern, or any folder when the task targets a SQL server, are counted;
            // others return -1 without being refreshed.
            var filesCount = -1;
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.FunctionsInput, new object[] { folder, information, task }, "Thread name: " + Thread.CurrentThread.Name);

            var versionOfAlgorithm = BackupAlgorithmVersion.Version_2004_01;
            var strategy = BackupVersionsManager.Instance.GetBackupStrategy(versionOfAlgorithm, this.Subject, this.ProcessState);
            try
            {
                // When CheckProcessCanceled returns false, the folder is left uncounted and -1 is
                // returned.
                if (!strategy.CheckProcessCanceled())
                {
                    return -1;
                }

                if (FilterProcessor.MatchPattern(@"\?_Root", folder.FullPath) || task.SqlServer != null)
                {
                    filesCount = 0;
                    folder.Refresh(true, information);
                    var countLock = new object();
                    // Files are checked in parallel. The memento totals and filesCount are shared
                    // between the workers, so every update to them happens inside countLock.
                    Parallel.ForEach(
                        folder.Files.Cast<ServerFile>(),
                        childFile =>
                        {
                            this.Subject.Notify("counting-file", childFile.Name);
                            if (FilterProcessor.MatchFilter(task.FilterType, task.Filter, childFile.Name))
                            {
                                FileVersion selectedVersion;
                                // With a restore date, the version is chosen by
                                // SelectSpecificRestoreVersion on the plugin strategy the factory
                                // returns for a ClientMAPIResource; without one, the file's latest
                                // version is used. A file with no version at that date gets null
                                // and is not counted.
                                if (task.RestoreDate != DateTime.MinValue)
                                {
                                    var strategyForVersion = (PluginBackupStrategy)this.BackupStrategyFactory.GetBackupStrategy(new ClientMAPIResource());
                                    selectedVersion = strategyForVersion.SelectSpecificRestoreVersion(childFile.Versions.ToArray(), task.RestoreDate);
                                }
                                else
                                {
                                    selectedVersion = childFile.LatestVersion;
                                }

                                if (selectedVersion != null)
                                {
                                    lock (countLock)
                                    {
                                        // Each counted file adds one restore file, its
                                        // SizeOnServer to TotalBytes and its Size to
                                        // TotalRestoreSize. For example, two files of Size 100 and
                                        // 300, with server sizes 40 and 90, add 2 files, 130 bytes
                                        // and 400 bytes.
                                        information.TotalRestoreFiles += 1;
                                        filesCount++;
                                        information.TotalBytes += selectedVersion.SizeOnServer;
                                        information.TotalRestoreSize += selectedVersion.Size;
                                    }
                                }
                            }
                        });

                    // Child folders are counted by recursion, and each result is added to
                    // filesCount.
                    foreach (ServerFolder childFolder in folder.Folders)
                    {
                        filesCount += this.GetServerFolderInformation(childFolder, information, task);
                    }

                    BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, true, BackupService.ProcessType.Counting));
                }
            }
            catch (Exception ex)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.FunctionsInput, new object[] { folder, information, task }, "Thread name: " + Thread.CurrentThread.Name, ex.ToString(), ex.StackTrace);
                // Any error goes to the strategy's ProcessException with the name of the file
                // currently being processed. The method still returns the count reached so far.
                strategy.ProcessException(ex, information.CurrentFileBeingProcessed.Name, null, information, ResourceFileType.LocalFile);
            }

            return filesCount;
        }

        /// <summary>
        /// Restores the files and subfolders of a server folder.
        /// </summary>
        /// <param name="root">The root directory.</param>
        /// <param name="serverFolder">The server folder.</param>
        /// <param name="information">The information.</param>
        /// <param name="task">The task.</param>
        private void RestoreFolder(CustomDirectoryInfo root, ServerFolder serverFolder, RestoreMemento information, RestoreTask task)
        {
            // Restores one server folder into root. It records the computer and folder on the
            // service and the memento, restores each matching file through
            // RestoreFileOrAddToBatch, then recurses into child folders through the string
            // overload, which creates a subfolder for each.
            BackupService.Instance.ComputerName = serverFolder.ComputerName;
            information.CurrentFileBeingProcessed.Name = serverFolder.FullPath;

            var searchedFolder = serverFolder.Path;
            // Builds a drive path for notifications only. For \PC1\C_Root\Docs, posXRoot is 6;
            // removing _Root and inserting a colon gives \PC1\C:\Docs, and dropping the first
            // posXRoot - 1 = 5 characters leaves C:\Docs. A path ending at the drive, like
            // \PC1\C_Root, becomes C: and gets a separator appended.
            int posXRoot = searchedFolder.ToUpper().IndexOf("_ROOT", StringComparison.OrdinalIgnoreCase);
            if (posXRoot != -1)
            {
                searchedFolder = searchedFolder.Remove(posXRoot, 5).Insert(posXRoot, ":").Remove(0, posXRoot - 1);
                if (searchedFolder.Length == 2)
                {
                    searchedFolder += "\\";
                }
            }

            this.Subject.Notify("restoring-folder", searchedFolder);

            foreach (ServerFile file in serverFolder.Files)
            {
                // Inside a folder whose parent path is MS SQL Server, files named sql.*.serialized
                // are skipped; every other file is restored.
                if (serverFolder.ParentFolderPath != "MS SQL Server" || !file.FileName.StartsWith("sql.") || !file.FileName.EndsWith(".serialized"))
                {
                    var restoreDate = DateTime.MinValue;
                    // The date is applied only for ByDate tasks. Other restore types and a null
                    // task use DateTime.MinValue, which selects the latest version and allows
                    // batching.
                    if (task != null && task.RestoreType == RestoreMethod.ByDate)
                    {
                        restoreDate = task.RestoreDate;
                    }

                    // Without a task no filter applies, so every file is restored.
                    if (task == null || FilterProcessor.MatchFilter(task.FilterType, task.Filter, file.Name))
                    {
                        this.RestoreFileOrAddToBatch(root, file, information, restoreDate, task);
                    }
                }
            }

            foreach (ServerFolder childFolder in serverFolder.Folders)
            {
                // Each child folder is refreshed before recursing, so its own file and folder
                // lists are loaded from the server.
                childFolder.Refresh(true, information);
                this.RestoreFolder(root.FullName, childFolder, information, true, task);
            }

            this.Subject.Notify("restored-folder", searchedFolder);
        }

        #region Local

        /// <summary>
        /// Starts the local restore in a separate thread.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="computerName">Name of the computer.</param>
        /// <param name="processId">The process id.</param>
        public void RestoreLocalTaskAsync(RestoreTask task, string computerName, long processId)
        {
            try
            {
                // ThreadCaller invokes the target by its name string, so RestoreLocalThreadFunc
                // must keep that name and parameter list. Only errors from starting the thread are
                // caught here; errors inside the run are logged by the thread function.
                ThreadCaller.CallThreadedMethod(this, "RestoreLocalThreadFunc", new object[] { task, computerName, processId });
            }
            catch (Exception ex)
            {
                EventLogWriter.WriteError("Error during execution of the threaded method 'RestoreResourcesInThread'", ex, LogAction.Restore, LogType.Restore);
            }
        }

        /// <summary>
        /// The threaded thread function for local restore.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="computerName">Name of the computer.</param>
        /// <param name="processId">The process id.</param>
        public void RestoreLocalThreadFunc(RestoreTask task, string computerName, long processId)
        {
            try
            {
                // This wrapper and RestoreLocalTask both log and swallow errors, so no exception
                // leaves the background thread.
                this.RestoreLocalTask(task, computerName, processId);
            }
            catch (Exception ex)
            {
                EventLogWriter.WriteError("Error during execution of the threaded method 'BackupResourcesLocallyInThread'", ex, LogAction.Restore, LogType.Restore);
            }
        }

        /// <summary>
        /// Restores the local task.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="computerName">Name of the computer.</param>
        /// <param name="processId">The process id.</param>
        public void RestoreLocalTask(RestoreTask task, string computerName, long processId)
        {
            try
            {
                // RestoreLocalResources handles its own errors and finalization; this catch only
                // logs what still escapes it.
                this.RestoreLocalResources(task, computerName, processId);
            }
            catch (Exception ex)
            {
                EventLogWriter.WriteError("Error during execution of the threaded method 'RestoreTask'", ex, LogAction.Restore, LogType.Restore);
            }
        }

        /// <summary>
        /// The restore task.
        /// </summary>
        /// <param name="task">
        /// The task.
        /// </param>
        /// <param name="runInThread">
        /// The run in thread.
        /// </param>
        /// <param name="processId">
        /// The process Id.
        /// </param>
        public void RestoreTask(RestoreTask task, bool runInThread, long processId)
        {
            try
            {
                // Server-backup entry. The task's location and resources go to RestoreResources
                // with no memento, so a fresh one is created. NotVerifiedEncryptionKeyException is
                // rethrown to this method's caller, which in the synchronous path happens only for
                // console requests; all other errors are logged here.
                this.RestoreResources(task.LocationPath, task.GetResources(), null, task, runInThread, processId);
            }
            catch (NotVerifiedEncryptionKeyException)
            {
                throw;
            }
            catch (Exception ex)
            {
                EventLogWriter.WriteError("Error during execution of the threaded method 'RestoreTask'", ex, LogAction.Restore, LogType.Restore);
            }
        }

        /// <summary>
        /// restores local mapi folder for display in backups explorer
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="xmlFileName"></param>
        /// <param name="zipFile"></param>
        /// <param name="sourceRoot"></param>
        public void RestoreMapiLocalFolderForDisplay(CustomDirectoryInfo folder, string xmlFileName, string zipFile, string sourceRoot)
        {
            // Reads the local metadata in folder. Among all versions whose original name equals
            // xmlFileName, it keeps the one seen last in metadata order, then decrypts that
            // version into the same folder. No memento is passed, so no progress counters change.
            var metadataReader = new MetadataReaderUniversal(folder.FullName, string.Empty, SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.Account.UserName);
            var versions = metadataReader.ReadMetadata();
            var latestVersions = new Hashtable();
            foreach (var version in versions.Keys)
            {
                foreach (var localFileVersion in versions[version])
                {
                    // Stored version names differ from the original file names;
                    // GetOriginalFileNameFromName strips the stored form so the comparison uses
                    // the real file name.
                    var originalFileName = LocalBackupHelpers.GetOriginalFileNameFromName(localFileVersion.Name);
                    if (xmlFileName == originalFileName)
                    {
                        if (latestVersions.ContainsKey(originalFileName))
                        {
                            latestVersions[originalFileName] = localFileVersion;
                        }
                        else
                        {
                            latestVersions.Add(originalFileName, localFileVersion);
                        }
                    }
                }
            }

            foreach (var key in latestVersions.Keys)
            {
                // Only xmlFileName can be a key here, so at most one file is restored; if no
                // version matches, nothing is written.
                this.RestoreMapiLocalFile((LocalFileVersion)latestVersions[key], folder.FullName, zipFile, sourceRoot);
            }
        }

        /// <summary>
        /// restores locally one mapi folder
        /// </summary>
        /// <param name="file"></param>
        /// <param name="computerFolder"></param>
        /// <param name="task"></param>
        /// <param name="information"></param>
        private void RestoreLocalMapiFolder(ServerFile file, CustomDirectoryInfo computerFolder, RestoreTask task, RestoreMemento information)
        {
            // Local counterpart of RestorePluginMapi. The resource is rebuilt from the local
            // backup, its catalog is copied to the MAPI temp directory, each folder file's chosen
            // version is decrypted into the temp Folders directory, and the whole set is passed to
            // UnzipAndRestore. Nothing is restored when the catalog lists no folder files.
            var mapiResource = new ServerMAPIResource(file);

            // InitializeFromMbn fills the store, mailbox and public folder names that the relative
            // MAPI folder below is computed from.
            mapiResource.InitializeFromMbn();

            var tempMapiFolder = mapiResource.ForMailboxes
                                      ? GarneVio.Plugins.MAPI.MAPIHelper.Server_GetMailboxDirectory(mapiResource.StoreFolderName, mapiResource.MailboxFolderName)
                                      : GarneVio.Plugins.MAPI.MAPIHelper.Server_GetPublicFolderDirectory(mapiResource.StoreFolderName, mapiResource.PublicFolderFolderName);
            FileSystemHelper.CreateDirectory(PluginConstants.MapiBackend.MAPITempDirectory);

            string catalogFile = string.Format("{0}{1}", PluginConstants.MapiBackend.MAPITempDirectory,"Catalog.xml");

            // The catalog is read from the local copy under computerFolder (catalog.xml) and saved
            // to the temp directory as Catalog.xml for the restore step.
            var fullMapiFolder = Path.Combine(
                computerFolder.FullName, tempMapiFolder);
            fullMapiFolder = Path.Combine(fullMapiFolder, "catalog.xml");

            //init resource info from catalog.xml
            mapiResource.LoadResourceInfoFromFile(fullMapiFolder);

            mapiResource.CatalogXmlDoc.Save(catalogFile);
            
            if (mapiResource.FolderFileNames.Length > 0)
            {
                //get file from local Storage
                
                foreach (string folderFileName in mapiResource.FolderFileNames)
                {
                    // GetLocalVersions must return at least one version, since its last element is
                    // the default choice. A restore date then replaces that choice with
                    // SelectRestoreVersion's result, and a specific version number, when found in
                    // the list, overrides both.
                    var versions = ServerMAPIResources.GetLocalVersions(mapiResource.StoreFolderName, mapiResource.MailboxFolderName, computerFolder.FullName, folderFileName);

                    var lastVersion = versions[versions.Length - 1];

                    if (task.RestoreDate != DateTime.MinValue)
                    {
                        lastVersion =
                            (LocalFileVersion)
                            ((PluginBackupStrategy)this.BackupStrategyFactory.GetBackupStrategy(new ClientMAPIResource())).SelectRestoreVersion(information, versions, task.RestoreDate);
                    }

                    if (task.RestoreFileVersion != null)
                    {
                        for (int i = 0; i < versions.Length; i++)
                        {
                            if (versions[i].versionNumber == task.RestoreFileVersion.versionNumber)
                            {
                                lastVersion = versions[i];
                                break;
                            }
                        }
                    }

                    // fileName is the local Folders directory of this resource, built as
                    // computerFolder\mapiFolder followed directly by Folders. The decrypted file
                    // is written to the temp Folders directory instead.
                    var fileName = string.Format("{0}\\{1}{2}", computerFolder.FullName, tempMapiFolder, "Folders");
                    var destination = string.Format("{0}{1}", PluginConstants.MapiBackend.MAPITempDirectory,"Folders");
                    FileSystemHelper.CreateDirectory(destination);
                    this.RestoreMapiLocalFile(lastVersion, fileName, task.localBackupFileFullName, task.localBackupRootFullName, information, destination);
                    // Each folder file adds one to TotalFiles and TotalRestoreFiles and sends a
                    // Restore progress update.
                    information.TotalFiles += 1;
                    information.TotalRestoreFiles += 1;
                    BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, true, BackupService.ProcessType.Restore));
                }

                // restore mapi file
                var resource = new ClientMAPIResource(mapiResource);

                // UnzipAndRestore runs once, after every folder file has been decrypted into the
                // temp directory.
                var strategy = (PluginBackupStrategy)this.BackupStrategyFactory.GetBackupStrategy(resource);
                strategy.UnzipAndRestore(resource, information, task);
            }
        }

        /// <summary>
        /// The restore local folder.
        /// </summary>
        /// <param name="destinationFolder">
        /// The destination folder.
        /// </param>
        /// <param name="folder">
        /// The folder.
        /// </param>
        /// <param name="realFolderFullname">
        /// The real folder full name.
        /// </param>
        /// <param name="computerFolder">
        /// The computer folder.
        /// </param>
        /// <param name="restoreTask">
        /// The restore task.
        /// </param>
        private void RestoreLocalFolder(
            string destinationFolder, 
            CustomDirectoryInfo folder, 
            string realFolderFullname, 
            CustomDirectoryInfo computerFolder, 
            RestoreTask restoreTask, 
            RestoreMemento information)
        {
            // Restores one folder of a local backup, then recurses. It works out the destination
            // folder, picks one version per original file name from the folder's metadata,
            // restores each through RestoreLocalResource, then walks the folders listed in
            // folder.xml before the remaining subdirectories.
            var isDb = folder.Name == "db";
            var isLog = folder.Name == "log";
            var splittedFolder = folder.FullName.Split('\\');

            // A db or log folder whose path has MSExchange four parts from the end, as in
            // ...\MSExchange\A\B\db, lies inside a store folder. RestoreLocalResource sends the
            // store folder (MSExchange three parts from the end) to RestoreLocalExchangeStore,
            // which restores these subfolders itself.
            var isExch2003Db = (isDb || isLog) && splittedFolder.Length > 3 && splittedFolder[splittedFolder.Length - 4] == "MSExchange";

            if (isExch2003Db)
            {
                // skip local storage mailboxes and public folder, cause they will be restored only with 'store.serialized'
                return;
            }

            // computerFolder sits two levels below sourceRoot (root\account\computer). Removing
            // sourceRoot leaves \acct\PC1\C_Root\Docs, and the _ROOT step below turns that into
            // C:\Docs: posXRoot is 11, and after the colon is inserted the first 10 characters are
            // dropped. The result is used for notifications.
            var sourceRoot = computerFolder.Parent.Parent.FullName;
            var searchedFolder = realFolderFullname.Replace(sourceRoot, string.Empty);
            int posXRoot = searchedFolder.ToUpper().IndexOf("_ROOT", StringComparison.OrdinalIgnoreCase);
            if (posXRoot != -1)
            {
                searchedFolder = searchedFolder.Remove(posXRoot, 5).Insert(posXRoot, ":").Remove(0, posXRoot - 1);
                if (searchedFolder.Length == 2)
                {
                    searchedFolder += Path.DirectorySeparatorChar;
                }
            }

            this.Subject.Notify("restoring-folder", searchedFolder);

            // childFolderName is the last part of the folder's real name, and names the
            // destination folder for alternative locations.
            var indexOfDirSeparator = realFolderFullname.LastIndexOf(Path.DirectorySeparator, StringComparison.OrdinalIgnoreCase);
            var childFolderName = realFolderFullname.Substring(indexOfDirSeparator + 1);
            var destinationDirectoryFolder = destinationFolder;
            // For an alternative location, the folder's last name is appended to the normalized
            // destinationFolder. For the original location, the path below the computer folder
            // becomes a drive path again: C_Root\Docs splits into C_Root and Docs, the first part
            // becomes C:, and joining gives C:\Docs.
            if (restoreTask.LocationType != RestoreLocation.Original)
            {
                destinationDirectoryFolder = FileSystemHelper.NormalizePath(destinationDirectoryFolder);
                destinationDirectoryFolder += childFolderName;
            }
            else
            {
                string[] splitedFolders = realFolderFullname.Replace(computerFolder.FullName, string.Empty).Split('\\');
                if (splitedFolders.Length > 0)
                {
                    splitedFolders[0] = splitedFolders[0].Replace("_Root", ":").Replace("_root", ":");
                }

                destinationDirectoryFolder = string.Join(Path.DirectorySeparator, splitedFolders);
            }

            // A destination ending in VHDX is cut back to its parent directory, so
            // E:\VMs\disk.VHDX becomes E:\VMs, and that directory is created and used as the
            // target.
            if (destinationDirectoryFolder.EndsWith("VHDX", StringComparison.InvariantCultureIgnoreCase))
            {
                destinationDirectoryFolder = destinationDirectoryFolder.Substring(
                    0, 
                    destinationDirectoryFolder.LastIndexOf(Path.DirectorySeparatorChar));
            }

            // If the destination cannot be created because the path is too long, this folder and
            // all its subfolders are skipped with one warning.
            if (!Directory.Exists(destinationDirectoryFolder))
            {
                try
                {
                    Directory.CreateDirectory(destinationDirectoryFolder);
                }
                catch (PathTooLongException ex)
                {
                    BackupService.Instance.Subject.Notify(
                        "backup-warning", 
                        new SkipInfo(destinationDirectoryFolder, typeof(CustomDirectoryInfo), ex.Message, SkipGroup.RestorePathTooLong));
                    return;
                }
            }

            // Versions come grouped by metadata key, but the choice below is made per original
            // file name, so the Hashtable ends with at most one version per file.
            var resList = this.ReadMetadata(folder.FullName);
            var latestVersions = new Hashtable();

            foreach (string version in resList.Keys)
            {
                foreach (LocalFileVersion localFileVersion in resList[version])
                {
                    var originalFileName = LocalBackupHelpers.GetOriginalFileNameFromName(localFileVersion.Name);
                    LocalFileVersion storedFileVersion = latestVersions.ContainsKey(originalFileName)
                                                             ? (LocalFileVersion)latestVersions[originalFileName]
                                                             : null;

                    // Without a restore date every version is accepted, and the last one seen
                    // wins. With a date, the first candidate needs both created and changed times
                    // before the date. A later candidate replaces it only if created later but
                    // before the date, or created at the same time and changed later but before
                    // the date. For example, with date day 10 and versions created on days 1, 5
                    // and 12, day 5 is kept.
                    var hasRestoringDate = restoreTask.RestoreDate != DateTime.MinValue;
                    var allow = !hasRestoringDate;

                    if (hasRestoringDate)
                    {
                        if (storedFileVersion == null)
                        {
                            allow = localFileVersion.dateCreated < restoreTask.RestoreDate && localFileVersion.dateChanged < restoreTask.RestoreDate;
                        }
                        else
                        {
                            allow = (localFileVersion.dateCreated > storedFileVersion.dateCreated
                                     && localFileVersion.dateCreated < restoreTask.RestoreDate)
                                    || (localFileVersion.dateCreated == storedFileVersion.dateCreated
                                        && localFileVersion.dateChanged > storedFileVersion.dateChanged
                                        && localFileVersion.dateChanged < restoreTask.RestoreDate);
                        }
                    }

                    if (allow)
                    {
                        if (latestVersions.ContainsKey(originalFileName))
                        {
                            latestVersions[originalFileName] = localFileVersion;
                        }
                        else
                        {
                            latestVersions.Add(originalFileName, localFileVersion);
                        }
                    }
                }
            }

            try
            {
                // Inside a folder whose parent is named MS SQL Server, the serialized companion
                // files are removed from the list; RestoreLocalSqlDatabase restores them together
                // with their database. An ArgumentException while reading the parent is ignored.
                if (new DirectoryInfo(realFolderFullname).Parent.Name == "MS SQL Server")
                {
                    // we don't need .series files, so remove them from output list
                    SQLServerDatabase.RemoveSqlSerializedFilesFromLocalView(latestVersions);
                }
            }
            catch (ArgumentException)
            {
                // this is only for safety
            }

            // Each chosen version is read from this folder, with destinationDirectoryFolder as its
            // original path and destinationFolder\childFolderName as its alternative path. The
            // task's local backup file serves as the archive for zipped backups.
            foreach (string key in latestVersions.Keys)
            {
                var localFolderFullName = folder.FullName;
                this.RestoreLocalResource(
                    (LocalFileVersion)latestVersions[key], 
                    FileSystemHelper.NormalizePath(localFolderFullName), 
                    destinationDirectoryFolder, 
                    destinationFolder + "\\" + childFolderName, 
                    restoreTask, 
                    restoreTask.localBackupFileFullName, information);
            }

            this.Subject.Notify("restored-folder", searchedFolder);

            // Subfolders listed in folder.xml are restored first, in the document's order. Each is
            // found at computerFolder.FullName + [Truncated]\ + folderID and restored under its
            // name attribute. The loop below skips directories named [Truncated] so those folders
            // are not walked twice.
            var foldersXml = folder.GetFiles("folder.xml");
            if (foldersXml.Length == 1)
            {
                // just for correctly ordering of items of mediadatabase.
                // first, we resstore all files and folders, specified in folder.xml
                var document = new XmlDocument();
                document.Load(foldersXml[0].FullName);
                var nodeList = document.SelectNodes("//folder");
                foreach (XmlNode node in nodeList)
                {
                    var folderID = node.Attributes.GetNamedItem("folderID").InnerText;
                    var name = node.Attributes.GetNamedItem("name").InnerText;
                    var newFolder = new CustomDirectoryInfo(computerFolder.FullName + "[Truncated]\\" + folderID);
                    this.RestoreLocalFolder(
                        destinationDirectoryFolder, newFolder, realFolderFullname + "\\" + name, computerFolder, restoreTask, information);
                }
            }

            // then we restore files from other folders
            foreach (CustomDirectoryInfo innerFolder in folder.GetDirectories())
            {
                // Remaining subdirectories recurse with this folder's destination as their root
                // and the same computer folder and task.
                if (innerFolder.Name != "[Truncated]")
                {
                    this.RestoreLocalFolder(
                       destinationDirectoryFolder, innerFolder, realFolderFullname + "\\" + innerFolder.Name, computerFolder, restoreTask, information);
                }
            }
        }

        /// <summary>
        /// The restore local resource.
        /// </summary>
        /// <param name="version">
        /// The version.
        /// </param>
        /// <param name="sourcePath">
        /// The source path.
        /// </param>
        /// <param name="originalPath">
        /// The original path.
        /// </param>
        /// <param name="destinationFolder">
        /// The destination folder.
        /// </param>
        /// <param name="task">
        /// The task.
        /// </param>
        /// <param name="zipFileName">
        /// The zip file name.
        /// </param>
        /// <param name="information">
        /// The information.
        /// </param>
        private void RestoreLocalResource(LocalFileVersion version, string sourcePath, string originalPath, string destinationFolder, RestoreTask task, string zipFileName, RestoreMemento information)
        {
            // Routes one local version by the shape of its source folder path. A folder two levels
            // below MSExchange is a store, one directly below MS SQL Server is a database, a
            // folder named System State is system state, and anything else is a plain file. The
            // trailing separator is trimmed first so the last split part is the folder's own name.
            string resourcePath = sourcePath;
            if (resourcePath.EndsWith("\\"))
            {
                resourcePath = resourcePath.Substring(0, resourcePath.Length - 1);
            }

            try
            {
                string[] folders = resourcePath.Split('\\');

                // MSExchange store
                if (folders.Length > 2 && folders[folders.Length - 3] == "MSExchange")
                {
                    this.RestoreLocalExchangeStore(version, sourcePath, originalPath, destinationFolder, task, zipFileName, information);
                }

                    // MSSQLServer database
                else if (folders.Length > 1 && folders[folders.Length - 2] == "MS SQL Server")
                {
                    this.RestoreLocalSqlDatabase(version, sourcePath, originalPath, destinationFolder, task, zipFileName, information);
                }
                else if (folders.Length > 0 && folders[folders.Length - 1] == "System State")
                {
                    this.RestoreLocalSystemState(version, sourcePath, originalPath, destinationFolder, task, zipFileName, information, false);
                }
                else
                {
                    this.RestoreLocalFile(version, task, sourcePath, originalPath, destinationFolder, zipFileName, false, information);
                }
            }
            catch (PathTooLongException ex)
            {
                // Too-long paths become a RestorePathTooLong warning naming sourcePath; other
                // errors propagate to the folder walk.
                BackupService.Instance.Subject.Notify("backup-warning", new SkipInfo(sourcePath, ex.Message, SkipGroup.RestorePathTooLong));
            }
        }

        /// <summary>
        /// The restore local sql database.
        /// </summary>
        /// <param name="version">
        /// The version.
        /// </param>
        /// <param name="sourcePath">
        /// The source path.
        /// </param>
        /// <param name="originalPath">
        /// The original path.
        /// </param>
        /// <param name="destinationFolder">
        /// The destination folder.
        /// </param>
        /// <param name="task">
        /// The task.
        /// </param>
        /// <param name="zipFileName">
        /// The zip file name.
        /// </param>
        /// <param name="information">
        /// The information.
        /// </param>
        private void RestoreLocalSqlDatabase(LocalFileVersion version, string sourcePath, string originalPath, string destinationFolder, RestoreTask task, string zipFileName, RestoreMemento information)
        {
            // Writes every file the database restore needs into destinationFolder, then hands the
            // database to its plugin strategy. That is the selected version under the original
            // name (with isSource false for a patch version, so the unzip gets -1), the matching
            // full.serialized (plus diff.serialized for a patch), and for a patch its source
            // version as name.1.
            var originalFileName = LocalBackupHelpers.GetOriginalFileNameFromName(version.Name);

            // .bak, .bak.1
            this.RestoreLocalFile(version, task, sourcePath, originalPath, destinationFolder, originalFileName, version.sourceVersionOfPatch == null, zipFileName, false, information);

            // The user name and backup root come from fixed ancestor levels of sourcePath (three
            // and four levels up), so the metadata of the database folder is read as that
            // account's.
            string userName = this.GetUserNameFromParentFolder(sourcePath);
            string localBackupRootDestination = this.GetLocalBackupRootDestionation(sourcePath);

            var resList = new Dictionary<string, List<LocalFileVersion>>();
            resList = Backuper.BackupHelper.ReadMetadata(sourcePath, localBackupRootDestination, userName);

            // The serialized file's name is derived from the database file name. When the metadata
            // has no entry for it, no serialized file is restored and only the database files are
            // written.
            var searchedFullFileName = SQLServerDatabase.GetDatabaseSerializedFileName(originalFileName);
            if (resList.ContainsKey(searchedFullFileName))
            {
                // full.serialized is matched by equal versionNumber to the patch's source version
                // when there is one, otherwise to the version itself; diff.serialized is matched
                // to the patch version.
                var fileVersion = version.sourceVersionOfPatch ?? version;
                this.RestoreSerializedFile(resList[searchedFullFileName], fileVersion, "full.serialized", task, sourcePath, originalPath, destinationFolder, zipFileName, information);

                var diffSerializedVersion = version.sourceVersionOfPatch != null ? version : null;
                if (diffSerializedVersion != null)
                {
                    this.RestoreSerializedFile(resList[searchedFullFileName], diffSerializedVersion, "diff.serialized", task, sourcePath, originalPath, destinationFolder, zipFileName, information);
                }
            }

            // The source version gets the patch's ClientVersion before it is restored as name.1
            // with isSource true, so its Size is passed to the unzip.
            if (version.sourceVersionOfPatch != null)
            {
                version.sourceVersionOfPatch.ClientVersion = version.ClientVersion;

                // originalFileName + .1
                this.RestoreLocalFile(
                    version.sourceVersionOfPatch,
                    task, 
                    sourcePath, 
                    originalPath, 
                    destinationFolder, 
                    originalFileName + ".1", 
                    true, 
                    zipFileName, 
                    false, 
                    information);
            }

            // The database is restored from destinationFolder\originalFileName onto
            // task.SqlServer, and CreateCopy follows the same rule as in the server path.
            var database = new ClientSQLDatabase(Win32Helper.MapPath(destinationFolder, originalFileName), task.SqlServer);
            database.CreateCopy = task.PluginRestoreType != PluginRestoreMethod.OriginalName;
            var strategy = (PluginBackupStrategy)this.BackupStrategyFactory.GetBackupStrategy(database);
            strategy.UnzipAndRestore(database, information, task);
        }

        /// <summary>
        /// The restore serialized file.
        /// </summary>
        /// <param name="files">
        /// The files.
        /// </param>
        /// <param name="localFileVersion">
        /// The local file version.
        /// </param>
        /// <param name="outputFileName">
        /// The output file name.
        /// </param>
        /// <param name="task">
        /// The task.
        /// </param>
        /// <param name="sourcePath">
        /// The source path.
        /// </param>
        /// <param name="originalPath">
        /// The original path.
        /// </param>
        /// <param name="destinationFolder">
        /// The destination folder.
        /// </param>
        /// <param name="zipFileName">
        /// The zip file name.
        /// </param>
        /// <param name="information">
        /// The information.
        /// </param>
        private void RestoreSerializedFile(IEnumerable<LocalFileVersion> files, LocalFileVersion localFileVersion, string outputFileName, RestoreTask task, string sourcePath, string originalPath, string destinationFolder, string zipFileName, RestoreMemento information)
        {
            // Restores the first entry in files whose versionNumber equals localFileVersion's,
            // under outputFileName; if no entry matches, nothing is written.
            foreach (var version in files)
            {
                if (version.versionNumber == localFileVersion.versionNumber)
                {
                    this.RestoreLocalFile(version, task, sourcePath, originalPath, destinationFolder, outputFileName, version.sourceVersionOfPatch == null, zipFileName, false, information);
                    break;
                }
            }
        }

        /// <summary>
        /// The get local backup root destionation.
        /// </summary>
        /// <param name="sourcePath">
        /// The source path.
        /// </param>
        /// <returns>
        /// The get local backup root destionation.
        /// </returns>
        private string GetLocalBackupRootDestionation(string sourcePath)
        {
            // Four parent levels up from sourcePath: for R:\root\acct\PC1\F\G this is R:\root.
            // sourcePath needs at least four ancestors, because a missing Parent is null and the
            // next access throws.
            var directory = new DirectoryInfo(sourcePath);
            return directory.Parent.Parent.Parent.Parent.FullName;
        }

        /// <summary>
        /// The get user name from parent folder.
        /// </summary>
        /// <param name="sourcePath">
        /// The source path.
        /// </param>
        /// <returns>
        /// The get user name from parent folder.
        /// </returns>
        private string GetUserNameFromParentFolder(string sourcePath)
        {
            // Name of the folder three parent levels up from sourcePath: for R:\root\acct\PC1\F\G
            // this is acct.
            var directory = new DirectoryInfo(sourcePath);
            return directory.Parent.Parent.Parent.Name;
        }

        /// <summary>
        /// The restore local exchange store.
        /// </summary>
        /// <param name="version">
        /// The version.
        /// </param>
        /// <param name="sourcePath">
        /// The source path.
        /// </param>
        /// <param name="originalPath">
        /// The original path.
        /// </param>
        /// <param name="destinationFolder">
        /// The destination folder.
        /// </param>
        /// <param name="task">
        /// The task.
        /// </param>
        /// <param name="zipFileName">
        /// The zip file name.
        /// </param>
        /// <param name="information">
        /// The information.
        /// </param>
        private void RestoreLocalExchangeStore(LocalFileVersion version, string sourcePath, string originalPath, string destinationFolder, RestoreTask task, string zipFileName, RestoreMemento information)
        {
            // sourceVersionOfPatch is cleared on the caller's version object, so the public
            // overload restores the store file directly instead of applying a patch.
            version.sourceVersionOfPatch = null;

            // store.xml, store.xml.1
            this.RestoreLocalFile(version, task, sourcePath, originalPath, destinationFolder, zipFileName, false, information);

            // fullPath points at the store file just restored into destinationFolder. It is
            // deserialized as BackupedVssExchangeFiles to decide which restore applies, and the
            // finally block deletes it afterwards.
            var fullPath = destinationFolder;
            fullPath = FileSystemHelper.NormalizePath(fullPath);
            fullPath += LocalBackupHelpers.GetOriginalFileNameFromName(version.Name);

            try
            {
                var backupedFiles = IOHelper.LoadSerialized<BackupedVssExchangeFiles>(fullPath);

                // Stores that list mailbox paths go to ExchangeVssRestoreEngine.RestoreLocal.
                // Others are restored file by file from their log and db subfolders, using the
                // names listed in the same XML file.
                if (backupedFiles.MailboxesPaths.Count > 0)
                {
                    var exchangeRestoreEngine = new ExchangeVssRestoreEngine(version);
                    exchangeRestoreEngine.RestoreLocal(task, backupedFiles, sourcePath, destinationFolder, zipFileName, sourcePath, information);
                }
                else
                {
                    //we open .xml just to have all log files listed there and restore them
                    var xmlDoc = new XmlDocument();
                    xmlDoc.Load(fullPath);
                    var transactionLogs = new Hashtable();
                    var logNodes =
                        xmlDoc.SelectNodes(
                            @"//log");
                    foreach (XmlNode logNode in logNodes)
                    {
                        // Each log node's text plus .1.src is the stored version name to look for
                        // in the log folder. Duplicates collapse into one Hashtable key, and logs
                        // are restored with neverOverwrite set.
                        var logName = logNode.InnerText + ".1.src";
                        if (!transactionLogs.ContainsKey(logName))
                        {
                            transactionLogs.Add(logName, null);
                        }
                    }

                    // log folder
                    this.ExtractExchangeStoreSubfolderFiles(transactionLogs, "log", sourcePath, originalPath, destinationFolder, task, zipFileName, information, true);

                    var databaseFiles = new Hashtable();
                    var databaseNodes =
                        xmlDoc.SelectNodes(
                            @"//database");
                    foreach (XmlNode databaseNode in databaseNodes)
                    {
                        // Only the last part of each database's server file name is kept, so
                        // C:\Data\priv1.edb is looked up as priv1.edb in the db folder.
                        var databaseName = databaseNode.SelectSingleNode("serverfilename").InnerText;
                        var databaseNameParts = databaseName.Split('\\');
                        databaseName = databaseNameParts[databaseNameParts.Length - 1];
                        if (!databaseFiles.ContainsKey(databaseName))
                        {
                            databaseFiles.Add(databaseName, null);
                        }
                    }

                    // db folder
                    this.ExtractExchangeStoreSubfolderFiles(databaseFiles, "db", sourcePath, originalPath, destinationFolder, task, zipFileName, information);
                }
            }
            finally
            {
                // The restored store file is removed whether or not the restore from it succeeded.
                FileSystemHelper.DeleteFile(fullPath);
            }
        }

        /// <summary>
        /// The extract exchange store subfolder files.
        /// </summary>
        /// <param name="files">
        /// The files.
        /// </param>
        /// <param name="subFolderName">
        /// The sub folder name.
        /// </param>
        /// <param name="sourcePath">
        /// The source path.
        /// </param>
        /// <param name="originalPath">
        /// The original path.
        /// </param>
        /// <param name="destinationFolder">
        /// The destination folder.
        /// </param>
        /// <param name="task">
        /// The task.
        /// </param>
        /// <param name="zipFileName">
        /// The zip file name.
        /// </param>
        /// <param name="information">
        /// The information.
        /// </param>
        /// <param name="neverOverwrite">
        /// The never overwrite.
        /// </param>
        private void ExtractExchangeStoreSubfolderFiles(Hashtable files, string subFolderName, string sourcePath, string originalPath, string destinationFolder, RestoreTask task, string zipFileName, RestoreMemento information, bool neverOverwrite = false)
        {
            // The subfolder's metadata is read from sourcePath\subFolderName\. For each wanted
            // name, every stored version with exactly that Name, in any metadata group, is
            // restored into destinationFolder. A name with no match raises a restore-warning with
            // a NotExists skip.
            var path = sourcePath;
            path = FileSystemHelper.NormalizePath(path);

            path = path + subFolderName + "\\";
            var resList = this.ReadMetadata(path);

            foreach (var fileName in files.Keys)
            {
                var isFound = false;

                // find only latest versions
                foreach (var versions in resList.Values)
                {
                    foreach (var version in versions)
                    {
                        if (version.Name == fileName.ToString())
                        {
                            this.RestoreLocalFile(version, task, path, originalPath, destinationFolder, zipFileName, neverOverwrite, information);
                            isFound = true;
                        }
                    }
                }

                if (!isFound)
                {
                    this.Subject.Notify("restore-warning", new SkipInfo(fileName.ToString(), SkipGroup.NotExists));
                }
            }
        }

        /// <summary>
        /// The restore local mapi file.
        /// </summary>
        /// <param name="fileVersion">
        /// The file version.
        /// </param>
        /// <param name="folderFullPath">
        /// The folder full path.
        /// </param>
        /// <param name="zipFile">
        /// The zip file.
        /// </param>
        /// <param name="sourceRoot">
        /// The source root.
        /// </param>
        /// <param name="information">
        /// The information.
        /// </param>
        /// <param name="destinationFolder">
        /// The destination folder.
        /// </param>
        /// <exception cref="Exception">
        /// </exception>
        private void RestoreMapiLocalFile(LocalFileVersion fileVersion, string folderFullPath, string zipFile, string sourceRoot, RestoreMemento information = null, string destinationFolder = null)
        {
            // Turns one stored MAPI version back into its original file name. The blob is read
            // from folderFullPath, after first being extracted there from zipFile when an archive
            // is given. It is then decrypted into memory and decompressed or copied to the target,
            // or, for Base64 entries, simply moved. The target is destinationFolder when given,
            // otherwise folderFullPath.
            try
            {
                var originalFileName = LocalBackupHelpers.GetOriginalFileNameFromName(fileVersion.Name);

                var archivedFileFullPath = folderFullPath;
                // unpackFile is true when no archive is given. With an archive, the entry at
                // folderFullPath\fileID, relative to sourceRoot, is extracted through the temp
                // directory first.
                var unpackFile = string.IsNullOrEmpty(zipFile);
                if (!unpackFile)
                {
                    archivedFileFullPath = folderFullPath + "\\" + fileVersion.fileID;
                    ZipHelper.UnzipLocalBackupFile(
                        zipFile, sourceRoot, archivedFileFullPath.Replace(sourceRoot, string.Empty), SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.TempDirectoryPath);
                }

                var restoreFullPath = Path.Combine(folderFullPath, originalFileName);
                if (destinationFolder != null)
                {
                    restoreFullPath = Path.Combine(destinationFolder, originalFileName);
                }

                var fileID = Path.Combine(folderFullPath, fileVersion.fileID);
                // For any encryption type other than Base64, the whole decrypted content is
                // buffered in a MemoryStream before it is written out to the target file.
                if (fileVersion.EncryptionType != (int)EncryptionTypeDefinition.Base64)
                {
                    using (var inputStream = File.Open(fileID, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        using (var memStream = new MemoryStream())
                        {
                            byte[] block = null;
                            int readCount;
                            int blockIndex = 0;
                            // Before the loop, BackupCryptography.GetInstance gets key bytes
                            // generated from the account settings and this version's encryption
                            // type; the DecryptBlock calls below are static.
                            long full = 0;

                            // decrypt file
                            BackupCryptography.GetInstance(null, SecretKeyService.GenerateSecretKeyBytes(SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.Account, (EncryptionTypeDefinition)fileVersion.EncryptionType));
                            // Each read takes at most GetBlockSizeByte bytes, and the last read is
                            // shrunk to what remains. Once Position equals Length the size becomes
                            // 0, Read returns 0 and the loop breaks. With 4096-byte blocks and a
                            // 10000-byte file, reads of 4096, 4096 and 1808 bytes are followed by
                            // an empty read.
                            while (inputStream.Position <= inputStream.Length)
                            {
                                int blockSize = BackupService.Instance.GetBlockSizeByte();
                                if (blockSize > (inputStream.Length - inputStream.Position))
                                {
                                    blockSize = (int)(inputStream.Length - inputStream.Position);
                                }

                                block = new byte[blockSize];
                                readCount = inputStream.Read(block, 0, block.Length);
                                full += readCount;
                                if (readCount <= 0)
                                {
                                    break;
                                }

                                // The block that brings full up to the stream length is decrypted
                                // with true, false; every earlier block with false and whether it
                                // is block 0. A file that fits in one block therefore only uses
                                // the first form.
                                if (full == inputStream.Length)
                                {
                                    block = BackupCryptography.DecryptBlock(block, true, false);
                                }
                                else
                                {
                                    block = BackupCryptography.DecryptBlock(block, false, blockIndex == 0);
                                }

                                ++blockIndex;

                                // write to memstream
                                memStream.Write(block, 0, block.Length);
                            }

                            // Decompress file if compressed
                            using (var outputStream = File.Open(restoreFullPath, FileMode.Create, FileAccess.Write, FileShare.None))
                            {
                                memStream.Seek(0, SeekOrigin.Begin);
                                // Compressed versions are unzipped with their ClientVersion; names
                                // ending in .src pass their Size, others -1. Uncompressed content
                                // is copied in blocks. The output length is added to
                                // TotalRestoreSize only when a memento was passed.
                                if (fileVersion.Compressed == 1)
                                {
                                    this.Subject.Notify("unzipping-notification", null);
                                    ZipHelper.UnzipStream64(memStream, outputStream, fileVersion.ClientVersion, fileVersion.Name.EndsWith(".src") ? fileVersion.Size : -1);
                                }
                                else
                                {
                                    Streaming.CopyStream(memStream, outputStream, BackupService.Instance.GetBlockSizeByte());
                                }

                                if (information != null)
                                {
                                    information.TotalRestoreSize += outputStream.Length;
                                }
                            }
                        }
                    }

                    // The blob is deleted only when it was extracted from an archive; a blob read
                    // in place from a backup folder is kept.
                    if (!unpackFile && File.Exists(fileID))
                    {
                        File.Delete(fileID);
                    }
                }
                else
                {
                    // Base64 entries need no decryption. Any file already at folder\originalName
                    // is deleted and the blob is moved to the target, so folderFullPath\fileID no
                    // longer exists afterwards.
                    FileSystemHelper.DeleteFile(folderFullPath + "\\" + originalFileName);
                    File.Move(folderFullPath + "\\" + fileVersion.fileID, restoreFullPath);
                }
            }
            catch (Exception ex)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.FunctionsInput, new object[] { string.Empty }, "Thread name: " + Thread.CurrentThread.Name, ex.ToString(), ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// The restore local file.
        /// </summary>
        /// <param name="fileVersion">
        /// The file version.
        /// </param>
        /// <param name="task">
        /// The task.
        /// </param>
        /// <param name="sourcePath">
        /// The source path.
        /// </param>
        /// <param name="originalPath">
        /// The original path.
        /// </param>
        /// <param name="destinationFolder">
        /// The destination folder.
        /// </param>
        /// <param name="newFileName">
        /// The new file name.
        /// </param>
        /// <param name="isSource">
        /// The is source.
        /// </param>
        /// <param name="zipFileName">
        /// The zip file name.
        /// </param>
        /// <param name="neverOverwrite">
        /// The never overwrite.
        /// </param>
        /// <param name="information">
        /// The information.
        /// </param>
        /// <param name="version">
        /// The version.
        /// </param>
        private void RestoreLocalFile(LocalFileVersion fileVersion, RestoreTask task, string sourcePath, string originalPath, string destinationFolder, string newFileName, bool isSource = true, string zipFileName = null, bool neverOverwrite = false, RestoreMemento information = null, LocalFileVersion version = null)
        {
            // Takes the backup root, location type and restore source from the task, and passes
            // newFileName and isSource through unchanged. This path never applies patches.
            this.RestoreLocalFile(
                fileVersion, 
                sourcePath, 
                task.localBackupRootFullName, 
                originalPath, 
                destinationFolder, 
                newFileName, 
                task.LocationType, 
                isSource, 
                task.localRestoreSource, 
                zipFileName, 
                neverOverwrite, 
                information, 
                version);
        }

        /// <summary>
        /// The restore local file.
        /// </summary>
        /// <param name="fileVersion">
        /// The file version.
        /// </param>
        /// <param name="sourcePath">
        /// The source path.
        /// </param>
        /// <param name="sourceRoot">
        /// The source root.
        /// </param>
        /// <param name="originalPath">
        /// The original path.
        /// </param>
        /// <param name="destinationFolder">
        /// The destination folder.
        /// </param>
        /// <param name="newFileName">
        /// The new file name.
        /// </param>
        /// <param name="restoreLocation">
        /// The restore location.
        /// </param>
        /// <param name="isSource">
        /// The is source.
        /// </param>
        /// <param name="restoreSource">
        /// The restore source.
        /// </param>
        /// <param name="zipFileName">
        /// The zip file name.
        /// </param>
        /// <param name="neverOverwrite">
        /// The never overwrite.
        /// </param>
        /// <param name="information">
        /// The information.
        /// </param>
        /// <param name="version">
        /// The version.
        /// </param>
        private void RestoreLocalFile(
            LocalFileVersion fileVersion, 
            string sourcePath, 
            string sourceRoot, 
            string originalPath, 
            string destinationFolder, 
            string newFileName, 
            RestoreLocation restoreLocation = RestoreLocation.Alternative, 
            bool isSource = true, 
            LocalRestoreSource restoreSource = LocalRestoreSource.RestoreFromDirectory, 
            string zipFileName = null, 
            bool neverOverwrite = false, 
            RestoreMemento information = null, 
            LocalFileVersion version = null)
        {
            // Unpacks the LocalFileVersion into the plain values the raw overload needs;
            // Compressed is stored as an integer, and only 1 counts as compressed.
            this.RestoreLocalFile(
                id: fileVersion.fileID,
                fileName: fileVersion.Name,
                encryptionType: (EncryptionTypeDefinition)fileVersion.EncryptionType,
                size: fileVersion.Size,
                compressed: fileVersion.Compressed == 1,
                clientVersion: fileVersion.ClientVersion,
                sourcePath: sourcePath,
                sourceRoot: sourceRoot,
                originalPath: originalPath,
                destinationFolder: destinationFolder,
                newFileName: newFileName,
                restoreLocation: restoreLocation,
                isSource: isSource,
                restoreSource: restoreSource,
                zipFileName: zipFileName,
                neverOverwrite: neverOverwrite,
                information: information,
                version: version);
        }

        /// <summary>
        /// The restore local file.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="fileName">
        /// The file name.
        /// </param>
        /// <param name="encryptionType">
        /// The encryption type.
        /// </param>
        /// <param name="size">
        /// The size.
        /// </param>
        /// <param name="compressed">
        /// The compressed.
        /// </param>
        /// <param name="clientVersion">
        /// The client version.
        /// </param>
        /// <param name="sourcePath">
        /// The source path.
        /// </param>
        /// <param name="sourceRoot">
        /// The source root.
        /// </param>
        /// <param name="originalPath">
        /// The original path.
        /// </param>
        /// <param name="destinationFolder">
        /// The destination folder.
        /// </param>
        /// <param name="newFileName">
        /// The new file name.
        /// </param>
        /// <param name="restoreLocation">
        /// The restore location.
        /// </param>
        /// <param name="isSource">
        /// The is source.
        /// </param>
        /// <param name="restoreSource">
        /// The restore source.
        /// </param>
        /// <param name="zipFileName">
        /// The zip file name.
        /// </param>
        /// <param name="neverOverwrite">
        /// The never overwrite.
        /// </param>
        /// <param name="information">
        /// The information.
        /// </param>
        /// <param name="version">
        /// The version.
        /// </param>
        private void RestoreLocalFile(
            string id, 
            string fileName, 
            EncryptionTypeDefinition encryptionType, 
            long size, 
            bool compressed, 
            string clientVersion, 
            string sourcePath, 
            string sourceRoot, 
            string originalPath, 
            string destinationFolder, 
            string newFileName, 
            RestoreLocation restoreLocation, 
            bool isSource, 
            LocalRestoreSource restoreSource, 
            string zipFileName, 
            bool neverOverwrite, 
            RestoreMemento information, 
            LocalFileVersion version)
        {
            // Core local restore of one stored version. It finds the blob, works out the target
            // folder and final file name, then decrypts encrypted types block by block into a temp
            // file and decompresses or copies them to the target, or moves or copies Base64 blobs.
            // Too-long paths end in a RestorePathTooLong warning; every other error is logged and
            // rethrown.
            string nameNoMetadataPrefix = string.Empty;
            try
            {
                nameNoMetadataPrefix = LocalBackupHelpers.GetOriginalFileNameFromName(fileName);
                // outputFileName is the path relative to the backup root; it is used only as the
                // current file name in progress reports.
                string outputFileName = Path.Combine(sourcePath.Replace(sourceRoot, string.Empty), nameNoMetadataPrefix);
                if (information != null)
                {
                    information.CurrentFileBeingProcessed.Name = outputFileName;
                }

                // ProcessState.ProcessInformation must be set before this runs; the public
                // four-argument overload creates an empty one when it is missing.
                if (!ProcessState.ProcessInformation.SkipInitialNotifications)
                {
                    this.Subject.Notify("restoring-file", nameNoMetadataPrefix);
                }

                // search full path of the file
                string newFile = newFileName;
                // An empty newFileName restores under the original name; the patch overload passes
                // GUID temp names here instead.
                if (string.IsNullOrEmpty(newFile))
                {
                    newFile = nameNoMetadataPrefix;
                }

                // The blob is stored as sourcePath\id. When restoring from an archive, the entry
                // at the same path relative to sourceRoot is first extracted under sourceRoot, and
                // that extracted copy is read here and deleted afterwards.
                var versionsFolder = Path.Combine(sourcePath, id);
                if (restoreSource == LocalRestoreSource.RestoreFromFile)
                {
                    string logicalPath = Path.Combine(sourcePath.Replace(sourceRoot, string.Empty), id);
                    ZipHelper.UnzipLocalBackupFile(zipFileName, sourceRoot, logicalPath, SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.TempDirectoryPath);
                    versionsFolder = sourceRoot + logicalPath;
                }

                // originalPath is normalized in two steps. C_Root\Docs, with _Root\ at index 1,
                // becomes C:\Docs. Then a path without a colon at index 1, such as PC1\Docs, loses
                // everything up to its first separator and becomes Docs. An empty path stays
                // empty.
                if (originalPath.IndexOf("_Root\\", StringComparison.OrdinalIgnoreCase) == 1)
                {
                    originalPath = originalPath.Replace("_Root\\", ":\\");
                }
                
                if (originalPath.IndexOf(":", StringComparison.OrdinalIgnoreCase) != 1)
                {
                    // this is alt restore
                    originalPath = originalPath.Substring(originalPath.IndexOf("\\", StringComparison.OrdinalIgnoreCase) + 1);
                }
                
                // The alternative destination is used for every location type except Original. A
                // trailing separator is removed so the joined file path below has exactly one.
                string originalFolder = restoreLocation != RestoreLocation.Original ? destinationFolder : originalPath;
                if (originalFolder.EndsWith("\\"))
                {
                    originalFolder = originalFolder.Substring(0, originalFolder.Length - 1);
                }

                // GetFinalFileFullName gets the subject, the target path, neverOverwrite and the
                // memento that holds the task's OverwriteState. A null result means the file is
                // not written, and the method returns before the blob is opened.
                var restorationFile = RestoreHelper.GetFinalFileFullName(this.Subject, new CustomFileInfo(originalFolder + "\\" + newFile), neverOverwrite, information);
                if (restorationFile == null)
                {
                    return;
                }

                // Non-Base64 blobs are decrypted into a temp file named by a new GUID in the
                // configured temp directory, then decompressed or copied into the target.
                if (encryptionType != EncryptionTypeDefinition.Base64)
                {
                    using (FileStream outputFileStream = File.Open(versionsFolder, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        FileSystemHelper.CreateDirectory(SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.TempDirectoryPath);
                        string tempUnpackFileName = Path.Combine(
                                SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.TempDirectoryPath, Guid.NewGuid().ToString());
                        using (FileStream unpackFile = File.Open(tempUnpackFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                        {
                            // With NullProgressOnNewFile, the current-file progress is reset to 0
                            // out of size before the first block, unless progress notifications
                            // are switched off.
                            if (information != null && information.NullProgressOnNewFile)
                            {
                                information.CurrentFileBeingProcessed.ProcessedBytes = 0;
                                information.CurrentFileBeingProcessed.TotalBytes = size;

                                if (!information.SkipProgressNotifications)
                                {
                                    BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, true, BackupService.ProcessType.Restore));
                                }
                            }

                            byte[] block = null;
                            int readCount = 0;
                            int blockIndex = 0;
                            long full = 0;

                            // decrypt file
                            BackupCryptography.GetInstance(null, SecretKeyService.GenerateSecretKeyBytes(SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.Account, encryptionType));
                            // Same block loop as in RestoreMapiLocalFile. Each block also resets
                            // the connection-lost time and the retry counts, and adds the bytes
                            // read (not the decrypted length) to ProcessedBytes.
                            while (outputFileStream.Position <= outputFileStream.Length)
                            {
                                int blockSize = BackupService.Instance.GetBlockSizeByte();
                                if (blockSize > (outputFileStream.Length - outputFileStream.Position))
                                {
                                    blockSize = (int)(outputFileStream.Length - outputFileStream.Position);
                                }

                                block = new byte[blockSize];
                                readCount = outputFileStream.Read(block, 0, block.Length);
                                full += readCount;
                                if (readCount <= 0)
                                {
                                    break;
                                }

                                if (full == outputFileStream.Length)
                                {
                                    block = BackupCryptography.DecryptBlock(block, true, false);
                                }
                                else
                                {
                                    block = BackupCryptography.DecryptBlock(block, false, blockIndex == 0);
                                }

                                ++blockIndex;

                                unpackFile.Write(block, 0, block.Length);
                                ProcessState.ConnectionLostTime = DateTime.MinValue;
                                ProcessState.RetryCount = 0;

                                if (information != null)
                                {
                                    information.CurrentFileBeingProcessed.Retries = 0;
                                    information.CurrentFileBeingProcessed.ProcessedBytes += readCount;

                                    if (!information.SkipProgressNotifications)
                                    {
                                        BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, true, BackupService.ProcessType.Restore));
                                    }
                                }
                            }

                            // Decompress file if compressed
                            FileSystemHelper.CreateDirectory(originalFolder);

                            // The target is opened with OpenOrCreate and truncated with
                            // SetLength(0), so any existing file is replaced completely. isSource
                            // decides whether the unzip gets the version's size or -1.
                            using (var outputStream = File.Open(restorationFile.FullName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
                            {
                                outputStream.SetLength(0);
                                unpackFile.Seek(0, SeekOrigin.Begin);
                                if (compressed)
                                {
                                    this.Subject.Notify("unzipping-notification", null);
                                    ZipHelper.UnzipStream64(unpackFile, outputStream, clientVersion, isSource ? size : -1);
                                }
                                else
                                {
                                    Streaming.CopyStream(unpackFile, outputStream, BackupService.Instance.GetBlockSizeByte());
                                }
                            }
                        }

                        // A finished file adds one file and the version's size to the full-file
                        // counters; after that, the current-file progress is set back to zero.
                        if (information != null)
                        {
                            information.FullFileProcessedFiles += 1;
                            information.FullFileProcessedBytes += size;

                            if (!information.SkipProgressNotifications)
                            {
                                BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(information, true, BackupService.ProcessType.Restore));
                            }
                        }

                        if (!ProcessState.ProcessInformation.SkipInitialNotifications)
                        {
                            // Remove user name from restored file name
                            this.Subject.Notify("restored-file", sourcePath.Replace(sourceRoot, string.Empty) + nameNoMetadataPrefix);
                        }

                        ProcessState.ConnectionLostTime = DateTime.MinValue;
                        ProcessState.RetryCount = 0;
                        if (information != null)
                        {
                            information.CurrentFileBeingProcessed.ProcessedBytes = 0;
                            information.CurrentFileBeingProcessed.TotalBytes = 0;
                        }
                    }

                    // Only the copy extracted from an archive is deleted; with
                    // RestoreFromDirectory the blob in the backup folder stays.
                    if (restoreSource == LocalRestoreSource.RestoreFromFile)
                    {
                        FileSystemHelper.DeleteFile(versionsFolder);
                    }
                }
                else
                {
                    // Base64 blobs are placed as they are. Any existing target is deleted, then an
                    // extracted archive copy is moved, while a blob from a backup folder is
                    // copied, leaving the backup folder unchanged.
                    FileSystemHelper.CreateDirectory(restorationFile.DirectoryName);
                    FileSystemHelper.DeleteFile(restorationFile.FullName);
                    if (restoreSource == LocalRestoreSource.RestoreFromFile)
                    {
                        File.Move(versionsFolder, restorationFile.FullName);
                    }
                    else
                    {
                        File.Copy(versionsFolder, restorationFile.FullName);
                    }
                }

                // Original creation and last-write times are set only when the caller passes the
                // version, as the non-patch path does; a failure to set them is ignored.
                if (version != null)
                {
                    var restoredFileInfo = new FileInfo(restorationFile.FullName);
                    try
                    {
                        restoredFileInfo.CreationTime = version.dateCreated;
                        restoredFileInfo.LastWriteTime = version.dateChanged;
                    }
                    catch
                    {
                    }
                }
            }
            catch (PathTooLongException ex)
            {
                // The warning names the normalized originalPath plus the file name, even when an
                // alternative destination was the target.
                var fullName = originalPath + "\\" + nameNoMetadataPrefix;
                
                BackupService.Instance.Subject.Notify("backup-warning", new SkipInfo(fullName, typeof(CustomFileInfo), ex.Message, SkipGroup.RestorePathTooLong));
            }
            catch (Exception ex)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(
                    DiagnosticLevel.FunctionsInput,
                    new object[] { string.Empty },
                    "Thread name: " + Thread.CurrentThread.Name,
                    ex.ToString(),
                    ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// restores local system state
        /// </summary>
        /// <param name="version"></param>
        /// <param name="sourcePath"></param>
        /// <param name="originalPath"></param>
        /// <param name="destinationFolder"></param>
        /// <param name="task"></param>
        /// <param name="zipFileName"></param>
        /// <param name="information"></param>
        /// <param name="neverOverwrite"> </param>
        private void RestoreLocalSystemState(LocalFileVersion version, string sourcePath, string originalPath, string destinationFolder, RestoreTask task, string zipFileName, RestoreMemento information, bool neverOverwrite)
        {
            // Writes the system-state file into destinationFolder, then restores system state from
            // it through the plugin strategy. The mapped path destinationFolder\name must be the
            // place where RestoreLocalFile wrote the file.
            this.RestoreLocalFile(version, task, sourcePath, originalPath, destinationFolder, zipFileName, neverOverwrite, information);
            //finally, restore systemstate by itself
            var ssName = LocalBackupHelpers.GetOriginalFileNameFromName(version.Name);
            var databaseCatalog = Win32Helper.MapPath(destinationFolder, ssName);

            var localSystemstate = new ClientSystemstate(databaseCatalog);
            var strategy = (PluginBackupStrategy)this.BackupStrategyFactory.GetBackupStrategy(localSystemstate);
            strategy.UnzipAndRestore(localSystemstate, information, task);
        }

        /// <summary>
        /// The restore local file.
        /// </summary>
        /// <param name="version">
        /// The version.
        /// </param>
        /// <param name="task">
        /// The task.
        /// </param>
        /// <param name="sourcePath">
        /// The source path.
        /// </param>
        /// <param name="originalPath">
        /// The original path.
        /// </param>
        /// <param name="destinationFolder">
        /// The destination folder.
        /// </param>
        /// <param name="zipFileName">
        /// The zip file name.
        /// </param>
        /// <param name="neverOverwrite">
        /// The never overwrite.
        /// </param>
        /// <param name="information">
        /// The information.
        /// </param>
        public void RestoreLocalFile(
            LocalFileVersion version, 
            RestoreTask task, 
            string sourcePath, 
            string originalPath, 
            string destinationFolder, 
            string zipFileName = null, 
            bool neverOverwrite = false, 
            RestoreMemento information = null)
        {
            // Takes sourceRoot, location type and restore source from the task and goes through
            // the patch-aware overload below.
            this.RestoreLocalFile(
                version, 
                sourcePath, 
                task.localBackupRootFullName, 
                originalPath, 
                destinationFolder, 
                task.LocationType, 
                task.localRestoreSource, 
                zipFileName, 
                neverOverwrite, 
                information);
        }

        /// <summary>
        /// The restore local file.
        /// </summary>
        /// <param name="version">
        /// The version.
        /// </param>
        /// <param name="sourcePath">
        /// The source path.
        /// </param>
        /// <param name="sourceRoot">
        /// The source root.
        /// </param>
        /// <param name="destinationFolder">
        /// The destination folder.
        /// </param>
        public void RestoreLocalFile(LocalFileVersion version, string sourcePath, string sourceRoot, string destinationFolder)
        {
            // The raw overload reads SkipInitialNotifications from
            // ProcessState.ProcessInformation, so an empty memento is created when none is set.
            if (this.ProcessState.ProcessInformation == null)
            {
                this.ProcessState.ProcessInformation = new RestoreMemento(string.Empty);
            }

            // Uses the alternative location with an empty originalPath, restoring from the
            // directory, so the file goes straight into destinationFolder.
            this.RestoreLocalFile(
                version, 
                sourcePath, 
                sourceRoot, 
                string.Empty, 
                destinationFolder, 
                RestoreLocation.Alternative, 
                LocalRestoreSource.RestoreFromDirectory);
        }

        /// <summary>
        /// The restore local file.
        /// </summary>
        /// <param name="version">
        /// The version.
        /// </param>
        /// <param name="sourcePath">
        /// The source path.
        /// </param>
        /// <param name="sourceRoot">
        /// The source root.
        /// </param>
        /// <param name="originalPath">
        /// The original path.
        /// </param>
        /// <param name="destinationFolder">
        /// The destination folder.
        /// </param>
        /// <param name="restoreLocation">
        /// The restore location.
        /// </param>
        /// <param name="restoreSource">
        /// The restore source.
        /// </param>
        /// <param name="zipFileName">
        /// The zip file name.
        /// </param>
        /// <param name="neverOverwrite">
        /// The never overwrite.
        /// </param>
        /// <param name="information">
        /// The information.
        /// </param>
        public void RestoreLocalFile(
            LocalFileVersion version, 
            string sourcePath, 
            string sourceRoot, 
            string originalPath, 
            string destinationFolder, 
            RestoreLocation restoreLocation = RestoreLocation.Alternative, 
            LocalRestoreSource restoreSource = LocalRestoreSource.RestoreFromDirectory, 
            string zipFileName = null, 
            bool neverOverwrite = false, 
            RestoreMemento information = null)
        {
            // A version with sourceVersionOfPatch is rebuilt from two stored blobs. The patch and
            // its source are restored under two GUID temp names, then ApplyPatch writes the result
            // into the final file. Only one patch level is applied, since the source is restored
            // by the raw overload as is. A version without a source goes straight to the raw
            // overload, which also sets its original dates.
            if (version.sourceVersionOfPatch != null)
            {
                // we need to make three restore operations for restoring diff files (*.diff, *.full files are the first
                // version of file to restore from))
                if (originalPath.IndexOf(":", StringComparison.OrdinalIgnoreCase) != 1)
                {
                    // this is alt restore
                    originalPath = originalPath.Substring(originalPath.IndexOf("\\", StringComparison.OrdinalIgnoreCase) + 1);
                }

                // The final name is resolved here, once. A null result from GetFinalFileFullName
                // skips the whole patch restore before any blob is read.
                var originalFolder = restoreLocation != RestoreLocation.Original ? destinationFolder : originalPath;
                if (originalFolder.EndsWith("\\"))
                {
                    originalFolder = originalFolder.Substring(0, originalFolder.Length - 1);
                }

                var origFileInfo = RestoreHelper.GetFinalFileFullName(
                    this.Subject, new CustomFileInfo(originalFolder + "\\" + LocalBackupHelpers.GetOriginalFileNameFromName(version.Name)), neverOverwrite, information);
                if (origFileInfo == null)
                {
                    return;
                }

                var sourceTempFileName = Guid.NewGuid().ToString();
                var patchTempFileName = Guid.NewGuid().ToString();
                try
                {
                    // The patch blob is restored with isSource false and the source blob with
                    // isSource true, with the same location arguments and no version, so no dates
                    // are set on the temp files.
                    this.RestoreLocalFile(
                        version, 
                        sourcePath, 
                        sourceRoot, 
                        originalPath, 
                        destinationFolder, 
                        patchTempFileName, 
                        restoreLocation, 
                        false, 
                        restoreSource, 
                        zipFileName, 
                        neverOverwrite, 
                        information);
                    this.RestoreLocalFile(
                        version.sourceVersionOfPatch, 
                        sourcePath, 
                        sourceRoot, 
                        originalPath, 
                        destinationFolder, 
                        sourceTempFileName, 
                        restoreLocation, 
                        true, 
                        restoreSource, 
                        zipFileName, 
                        neverOverwrite, 
                        information);

                    // The final file is opened through CustomStream in Backup mode, using
                    // privileges when the settings enable them. ApplyPatch combines the source
                    // temp file and the patch file into it, given the source version's Size.
                    using (Stream filestream = new CustomStream(origFileInfo.FullName, CustomStreamMode.Backup, SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.UsePrivileges, false, SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.TempDirectoryPath).FileStream)
                    {
                        var finalRestorationFileName = originalFolder + "\\" + sourceTempFileName;
                        this.Subject.Notify("repatching-file", string.Empty);
                        PatchingUtils.ApplyPatch(
                            ref finalRestorationFileName, 
                            new PatchFile(originalFolder + "\\" + patchTempFileName), filestream, false, version.ClientVersion, version.sourceVersionOfPatch.Size);
                    }

                    try
                    {
                        // Original dates come from the patch version, and a failure to set them is
                        // ignored.
                        RestoreHelper.SetOriginalDates(origFileInfo, version);
                    }
                    catch
                    {
                    }
                }
                finally
                {
                    // Both temp files are deleted even when restoring or patching failed.
                    FileSystemHelper.DeleteFile(originalFolder + "\\" + sourceTempFileName);
                    FileSystemHelper.DeleteFile(originalFolder + "\\" + patchTempFileName);
                }
            }
            else
            {
                this.RestoreLocalFile(version, sourcePath, sourceRoot, originalPath, destinationFolder, string.Empty, restoreLocation, true, restoreSource, zipFileName, neverOverwrite, information, version);
            }
        }

        /// <summary>
        /// Restores the local resources.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="computerName">Name of the computer.</param>
        /// <param name="processId">The process id.</param>
        private void RestoreLocalResources(RestoreTask task, string computerName, long processId)
        {
            // Local-backup run under the engine lock. Any exception marks the run Failed and sends
            // a restore-warning; it is not rethrown. The finally block completes the report and
            // finalizes in every case.
            lock (this)
            {
                var restoreInformation = new RestoreMemento(string.Empty);
                if (task != null)
                {
                    // Overwrite rules come from the task; the second argument is true for every
                    // rule except Ask.
                    restoreInformation.Overwrite = new OverwriteState(task.Rules, task.Rules != OverwriteStatus.Ask);
                }

                // The raw RestoreLocalFile overload reads SkipInitialNotifications from this
                // memento, so it must be set before any file is restored.
                this.ProcessState.ProcessInformation = restoreInformation;
                BackupReportSystem.Instance.InitReport(
                    SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.Account.ToString(),
                    BackupService.Instance.MachineName,
                    Win32Helper.GetOsName(),
                    null,
                    task.LocationPath,
                    false,
                    processId);
                BackupReportSystem.Instance.SetRestoreTask(task);

                try
                {
                    // The key check and the pre-script run inside the try, so a failure in either
                    // skips the restore but still completes the report and finalizes.
                    Backuper.BackupHelper.ValidateEncryptionKey(CommunicationService.Service, LogAction.Restore);
                    this.EngineCommon.SetRestoreState(BackuperState.Restoring, BackuperStateStatus.SuccessfullyCompleted, task);

                    // preScript running
                    task.PreScriptRunResult = ScriptHelper.ExecuteScript(task.preScript, "pre_script_running", this.Subject);
                    ScriptHelper.ProcessScriptRunResult(task, "PreScript", task.PreScriptRunResult);

                    var backupTo = new CustomDirectoryInfo(task.localBackupRootFullName);
                    var filesUnderRoot = backupTo.GetDirectories();
                    // Descends through directories that have a single child until that child is
                    // named like the account user, compared case-insensitively. For root\X\acct,
                    // backupTo moves to X and stops with acct as its only child. If a level has
                    // several children or none, the check below fails and no data is restored.
                    while (filesUnderRoot.Length == 1 && filesUnderRoot[0].Name.ToLower() != SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.Account.UserName.ToLower())
                    {
                        backupTo = filesUnderRoot[0];
                        filesUnderRoot = backupTo == null ? new CustomDirectoryInfo[0] : backupTo.GetDirectories();
                    }

                    if (filesUnderRoot.Length == 1 
                        && filesUnderRoot[0].Name.ToLower() == SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.Account.UserName.ToLower())
                    {
                        var accountDirectory = filesUnderRoot[0];
                        if (accountDirectory != null)
                        {
                            var computerDirectories = accountDirectory.GetDirectories();
                            if (computerDirectories.Length > 0)
                            {
                                CustomDirectoryInfo computerDirectory = null;
                                foreach (var computer in computerDirectories)
                                {
                                    // The computer folder must match computerName exactly,
                                    // including case. If none matches, no data is restored, but
                                    // the post-script still runs.
                                    if (computer.Name == computerName)
                                    {
                                        computerDirectory = computer;
                                        break;
                                    }
                                }

                                if (computerDirectory != null)
                                {
                                    if (task.LocalFolders != null)
                                    {
                                        var count = task.LocalFolders.Count;

                                        // LocalFolders and LocalFolderRealNames are parallel
                                        // lists, read with the same index.
                                        for (var i = 0; i < count; i++)
                                        {
                                            this.RestoreLocalFolder(
                                                task.LocationPath, new CustomDirectoryInfo(task.LocalFolders[i].FullName), task.LocalFolderRealNames[i], computerDirectory, task, restoreInformation);
                                        }
                                    }

                                    if (task.LocalMapiResources != null)
                                    {
                                        var count = task.LocalMapiResources.Count;

                                        for (var i = 0; i < count; i++)
                                        {
                                            this.RestoreLocalMapiFolder(task.LocalMapiResources[i], computerDirectory, task, restoreInformation);
                                        }
                                    }

                                    // Plugin resources are collected through a LocalStorage that
                                    // reads this account's local backup and takes RestoreLocalFile
                                    // as its restore callback. Their versions are appended to the
                                    // task's file lists, so the loop below restores them like
                                    // single files.
                                    IList<IPluginContext> pluginContextList = null;
                                    if (task.PluginResourcesScope != null)
                                    {
                                        var storage = new LocalStorage(
                                            task.ComputerName,
                                            SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.Account.UserName,
                                            task.localBackupRootFullName,
                                            task.localBackupFileFullName,
                                            SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.TempDirectory,
                                            this.RestoreLocalFile);
                                        pluginContextList = PluginsContextManager.Instance.GetContext(task.PluginResourcesScope, storage);

                                        IDictionary<string, Business.Backuper.LocalTransfer.LocalFileVersions> pluginResources =
                                            this.PreparePluginsLocalResources(task, pluginContextList, computerDirectory.FullName);
                                        // The path lists are replaced only when null or empty, so
                                        // plugin entries are appended after any existing ones.
                                        // LocalFileOriginalPaths, LocalFilePaths and
                                        // LocalFilesVersions must stay aligned by index for the
                                        // loop below.
                                        if (task.LocalFileOriginalPaths == null || (task.LocalFileOriginalPaths != null && task.LocalFileOriginalPaths.Count == 0))
                                        {
                                            task.LocalFileOriginalPaths = new List<string>(pluginResources.Count);
                                        }

                                        if (task.LocalFilePaths == null || (task.LocalFilePaths != null && task.LocalFilePaths.Count == 0))
                                        {
                                            task.LocalFilePaths = new List<string>(pluginResources.Count);
                                        }

                                        foreach (var item in pluginResources)
                                        {
                                            task.LocalFileOriginalPaths.Add(Path.GetDirectoryName(item.Key));
                                            task.AddLocalFilesVersions(item.Value);
                                            // The local source folder is the backup root plus the
                                            // account folder followed by the latest version's
                                            // fullName. They are joined by plain concatenation, so
                                            // fullName is expected to start with a separator;
                                            // GetDirectoryName then drops the file part.
                                            var restoreFullPath = Path.GetDirectoryName(Path.Combine(task.localBackupRootFullName, SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.Account.UserName) + item.Value.LatestVersion.fullName);
                                            task.LocalFilePaths.Add(restoreFullPath);
                                        }

                                        // Clearing RestoreFileVersion makes the loop below pick
                                        // plugin items by date or by latest version, never through
                                        // the specific-version branch.
                                        task.RestoreFileVersion = null;
                                    }

                                    // The count is read after plugin entries were appended, so
                                    // plugin files are included in this loop.
                                    var localFilesVersionsCount = task.LocalFilesVersions.Count;

                                    for (var i = 0; i < localFilesVersionsCount; i++)
                                    {
                                        // By date, versions[0] is taken only if the later of its
                                        // created and changed times is before the date. Later
                                        // entries replace it when created later but before the
                                        // date, or created at the same time and changed later but
                                        // before the date. With date day 10 and versions created
                                        // on days 3, 7 and 12, day 7 is restored; if versions[0]
                                        // is day 12, nothing is.
                                        if (task.RestoreDate != DateTime.MinValue)
                                        {
                                            var versions = task.LocalFilesVersions[i].FileVersions;
                                            LocalFileVersion nearestVersion = null;
                                            var nearestVersionIndex = 0;
                                            if (versions.Count > 0)
                                            {
                                                var latestVersion = versions[0];
                                                var latestDatetime = latestVersion.dateCreated;
                                                if (latestDatetime < latestVersion.dateChanged)
                                                {
                                                    latestDatetime = latestVersion.dateChanged;
                                                }

                                                if (latestDatetime < task.RestoreDate)
                                                {
                                                    nearestVersion = latestVersion;
                                                    ++nearestVersionIndex;
                                                    while (nearestVersionIndex < versions.Count)
                                                    {
                                                        latestVersion = versions[nearestVersionIndex];
                                                        if (latestVersion.dateCreated > nearestVersion.dateCreated 
                                                            && latestVersion.dateCreated < task.RestoreDate)
                                                        {
                                                            nearestVersion = latestVersion;
                                                        }
                                                        else if (latestVersion.dateCreated == nearestVersion.dateCreated
                                                                 && latestVersion.dateChanged > nearestVersion.dateChanged 
                                                                 && latestVersion.dateChanged < task.RestoreDate)
                                                        {
                                                            nearestVersion = latestVersion;
                                                        }

                                                        ++nearestVersionIndex;
                                                    }
                                                }
                                            }

                                            if (nearestVersion != null)
                                            {
                                                // RestoreLocalResource routes each chosen version by
                                                // its source folder, with the task's location path
                                                // as the alternative destination and the task's
                                                // backup file as the archive.
                                                this.RestoreLocalResource(nearestVersion, task.LocalFilePaths[i], task.LocalFileOriginalPaths[i], task.LocationPath, task, task.localBackupFileFullName, restoreInformation);
                                            }
                                        }
                                        else if (task.RestoreFileVersion != null && task.RestoreType == RestoreMethod.SpecificVersion)
                                        {
                                            // The specific version is used only for
                                            // SpecificVersion restores that still carry
                                            // RestoreFileVersion, and the same version is passed
                                            // for every entry in the list.
                                            this.RestoreLocalResource((LocalFileVersion)task.RestoreFileVersion, task.LocalFilePaths[i], task.LocalFileOriginalPaths[i], task.LocationPath, task, task.localBackupFileFullName, restoreInformation);
                                        }
                                        else
                                        {
                                            this.RestoreLocalResource(task.LocalFilesVersions[i].LatestVersion, task.LocalFilePaths[i], task.LocalFileOriginalPaths[i], task.LocationPath, task, task.localBackupFileFullName, restoreInformation);
                                        }
                                    }

                                    // finishing plugins restore processing
                                    if (pluginContextList != null)
                                    {
                                        // Plugin contexts finish with succeeded passed as true,
                                        // together with the names of the resources the report
                                        // lists as skipped.
                                        this.FinalizePluginRestoreProcess(pluginContextList, true, BackupReportSystem.Instance.SkippedResources.Select(x => x.ResourceName).ToList());
                                    }
                                }
                            }
                        }
                    }

                    // postScript Running
                    task.PostScriptRunResult = ScriptHelper.ExecuteScript(task.postScript, "post_script_running", this.Subject);
                    ScriptHelper.ProcessScriptRunResult(task, "PostScript", task.PostScriptRunResult);
                }
                catch (Exception ex)
                {
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.FunctionsInput, new object[] { string.Empty }, "Thread name: " + Thread.CurrentThread.Name, ex.ToString(), ex.StackTrace);
                    // For a missing file, its name is appended to the LOCALRESTORE_FAILED text.
                    // The error is logged, sent as a restore-warning and marks the run Failed, but
                    // it is not rethrown.
                    string errorMessage = ResourceStrings.GetString("LOCALRESTORE_FAILED");
                    if (ex is FileNotFoundException)
                    {
                        errorMessage += string.Format("(File: {0})", ((FileNotFoundException)ex).FileName);
                    }

                    EventLogWriter.WriteError(errorMessage, ex, LogAction.Restore, LogType.Restore);
                    this.Subject.Notify("restore-warning", ex.Message);
                    this.ProcessState.Status = BackuperStateStatus.Failed;
                }
                finally
                {
                    // The finishing order matters. Report totals come first, then CompleteReport
                    // with the cancel reason or the status (SuccessfullyCompleted becomes
                    // Completed when any resource was skipped), then FinalizeRestoreProcess stores
                    // the report, and only then ProcessState.Clear.
                    BackupReportSystem.Instance.UpdateReport(
                        restoreInformation.TotalFiles,
                        restoreInformation.TotalRestoreSize > 0 ? restoreInformation.TotalRestoreSize : restoreInformation.FullFileSendBytes,
                        restoreInformation.FullFileProcessedBytes,
                        restoreInformation.FullFileSendBytes,
                        0);

                    if (this.ProcessState.Canceled)
                    {
                        BackupReportSystem.Instance.CompleteReport(this.ProcessState.CancelReason);
                    }
                    else
                    {
                        if (this.ProcessState.Status == BackuperStateStatus.SuccessfullyCompleted && BackupReportSystem.Instance.SkippedResourceCount > 0)
                        {
                            this.ProcessState.Status = BackuperStateStatus.Completed;
                        }

                        BackupReportSystem.Instance.CompleteReport(this.ProcessState.Status);
                    }

                    this.FinalizeRestoreProcess();
                    this.ProcessState.Clear();

                    // Reinitialize exchange and sql backends
                    if (PluginConstants.ExchServBackend != null)
                    {
                        // The store and SQL backends are initialized again from their stored
                        // configs after every local run, with the same steps as
                        // ReinitializePlugins.
                        PluginConstants.ExchServBackend.Initialize(PluginConstants.ExchServConf);
                    }

                    if (PluginConstants.SqlServerPluginList != null)
                    {
                        foreach (var plugin in PluginConstants.SqlServerPluginList.Values)
                        {
                            if (plugin != null)
                            {
                                plugin.SqlServerBackend.Initialize(plugin.SqlServerConfig);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The restore resources in thread.
        /// </summary>
        /// <param name="localRootPath">
        /// The local root path.
        /// </param>
        /// <param name="resources">
        /// The resources.
        /// </param>
        /// <param name="restoreInformation">
        /// The restore information.
        /// </param>
        /// <param name="task">
        /// The task.
        /// </param>
        /// <param name="processId">
        /// The process id.
        /// </param>
        public void RestoreResourcesInThread(string localRootPath, Resources resources, RestoreMemento restoreInformation, RestoreTask task, long processId)
        {
            // Thread entry for server restores, called by name from RestoreResourcesThreaded.
            // Errors are logged with the log type derived from the resources and are not passed on
            // to the thread.
            try
            {
                this.RestoreResources(localRootPath, resources, restoreInformation, task, processId);
            }
            catch (Exception ex)
            {
                EventLogWriter.WriteError("Error during execution of the threaded method 'RestoreResourcesInThread'", ex, LogAction.Restore, EventLogHelper.GetLogTypeSummaryForResources(resources));
            }
        }

        /// <summary>
        /// The restore resources.
        /// </summary>
        /// <param name="localRootPath">
        /// The local root path.
        /// </param>
        /// <param name="resources">
        /// The resources.
        /// </param>
        /// <param name="restoreInformation">
        /// The restore information.
        /// </param>
        /// <param name="task">
        /// The task.
        /// </param>
        /// <param name="runInThread">
        /// The run in thread.
        /// </param>
        /// <param name="processId">
        /// The process id.
        /// </param>
        private void RestoreResources(string localRootPath, Resources resources, RestoreMemento restoreInformation, RestoreTask task, bool runInThread, long processId)
        {
            // runInThread chooses between starting RestoreResourcesInThread on another thread and
            // running the synchronous overload on the caller's thread.
            if (runInThread)
            {
                this.RestoreResourcesThreaded(localRootPath, resources, restoreInformation, task, processId);
            }
            else
            {
                this.RestoreResources(localRootPath, resources, restoreInformation, task, processId);
            }
        }

        /// <summary>
        /// Initializes the restore batch and, for a restore by date, sets the batch's restore date.
        /// </summary>
        /// <param name="restoreInformation">The restore information.</param>
        /// <param name="task">The task.</param>
        /// <returns>The task's restore date for a restore by date, otherwise DateTime.MinValue.</returns>
        private DateTime InitializeRestoreBatch(RestoreMemento restoreInformation, RestoreTask task)
        {
            // A new RestoreBatch is created for every run and shares the memento, process state
            // and notifier with the engine; its DownloadBatchAction is wired to its own
            // DownloadBatch method.
            this.RestoreBatch = new RestoreBatch(63, BatchProcessor.BatchBlockMaxSize, 307200, this.ProcessState, this.Subject);
            this.RestoreBatch.RestoreMemento = restoreInformation;
            this.RestoreBatch.DownloadBatchAction += new Action(this.RestoreBatch.DownloadBatch);

            var restoreDate = DateTime.MinValue;
            // Only ByDate tasks set a date on the batch. Other tasks and a null task return
            // DateTime.MinValue, which the callers treat as the latest version.
            if (task != null && task.RestoreType == RestoreMethod.ByDate)
            {
                restoreDate = task.RestoreDate;
                this.RestoreBatch.RestoreDate = restoreDate;
            }

            return restoreDate;
        }

        /// <summary>
        /// Restores resources synchronously.
        /// </summary>
        /// <param name="localRootPath">The local root path.</param>
        /// <param name="resources">The resources.</param>
        /// <param name="restoreInformation">The restore information.</param>
        /// <param name="task">The task.</param>
        /// <param name="processId">The process id.</param>
        private void RestoreResources(string localRootPath, Resources resources, RestoreMemento restoreInformation, RestoreTask task, long processId)
        {
            // Server-backup run under the engine lock. The steps run in a fixed order: memento and
            // report setup, key check, pre-script, target folder, batch setup, plugin resources
            // appended, optional size count, the restore walk, then the download of everything
            // queued during the walk, the post-script and plugin finalization.
            lock (this)
            {
                // A memento supplied by the caller is reused; RestoreTask passes null, so a new
                // one is created.
                var information = restoreInformation ?? new RestoreMemento(string.Empty);
                
                if (task != null)
                {
                    information.Overwrite = new OverwriteState(task.Rules, task.Rules != OverwriteStatus.Ask);
                }

                // Requestor is static, so every engine instance sees it while this run is active;
                // the finally block sets it back to Unknown.
                Requestor = task.RestoreRequestor;
                this.ProcessState.ProcessInformation = information;

                // The report is flagged as a by-date restore only for ByDate tasks.
                BackupReportSystem.Instance.InitReport(SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.Account.ToString(), BackupService.Instance.MachineName, Win32Helper.GetOsName(), null, localRootPath, task != null && task.RestoreType == RestoreMethod.ByDate, processId);
                BackupReportSystem.Instance.SetRestoreTask(task);

                try
                {
                    Backuper.BackupHelper.ValidateEncryptionKey(CommunicationService.Service, LogAction.Restore);
                    this.EngineCommon.SetRestoreState(BackuperState.Restoring, BackuperStateStatus.SuccessfullyCompleted, task);

                    task.PreScriptRunResult = ScriptHelper.ExecuteScript(task.preScript, "pre_script_running", this.Subject);
                    ScriptHelper.ProcessScriptRunResult(task, "PreScript", task.PreScriptRunResult);

                    var restorationRootDirectory = string.Empty;
                    if (!string.IsNullOrEmpty(localRootPath))
                    {
                        // A target folder is created only for alternative locations or plugin
                        // restores. For the original location restorationRootDirectory stays
                        // empty, which RestoreFileEx and RestoreFolder read as restore to the
                        // original path. A path too long to create is reported and rethrown, so
                        // the run ends Failed.
                        if (task.LocationType != RestoreLocation.Original || task.PluginResourcesScope != null)
                        {
                            try
                            {
                                FileSystemHelper.CreateDirectory(localRootPath);
                                restorationRootDirectory = localRootPath;
                            }
                            catch (PathTooLongException ex)
                            {
                                BackupService.Instance.Subject.Notify("backup-warning", new SkipInfo(localRootPath, ex.Message, SkipGroup.Exception));
                                throw;
                            }
                        }
                    }

                    var restoreDate = this.InitializeRestoreBatch(information, task);

                    // Plugin files are appended to resources here, so the counting and restore
                    // loops below handle them like other server files.
                    var pluginContextList = this.AddPluginResources(task, resources, task.PluginResourcesScope);

                    // Counting is optional; without it TotalRestoreSize stays 0, and the report
                    // falls back to the sent byte count.
                    if (task.CalculateSize)
                    {
                        this.CalculateResourcesSize(task, information, resources);
                    }

                    this.Subject.Notify("restorecounting-finished", null);

                    // A specific version is restored only for SpecificVersion tasks with
                    // RestoreFileVersion set. Otherwise SpecificVersion on the memento is cleared
                    // and each resource is restored according to its type.
                    if (task.RestoreFileVersion != null && task.RestoreType == RestoreMethod.SpecificVersion)
                    {
                        this.RestoreSpecificVersion(task, information, resources, restoreDate, restorationRootDirectory);
                    }
                    else
                    {
                        information.SpecificVersion = null;
                        foreach (Resource resource in resources)
                        {
                            if (resource is ServerFile)
                            {
                                information.PluginType = ResourceType.File;
                                this.RestoreFile(task, information, restoreDate, restorationRootDirectory, resource as ServerFile);
                            }

                            if (resource is ServerFolder)
                            {
                                information.PluginType = ResourceType.Folder;
                                this.RestoreFolder(task, information, restorationRootDirectory, resource as ServerFolder);
                            }

                            if (resource is Computer)
                            {
                                this.RestoreComputer(task, information, restorationRootDirectory, resource as Computer);
                            }
                        }
                    }

                    // Queued files are downloaded only here, after the walk, into the same root;
                    // for the original location that root is the empty string.
                    this.RestoreBatch.RestoreLocation = restorationRootDirectory;
                    this.RestoreBatch.DownloadBatch(information);

                    task.PostScriptRunResult = ScriptHelper.ExecuteScript(task.postScript, "post_script_running", this.Subject);
                    ScriptHelper.ProcessScriptRunResult(task, "PostScript", task.PostScriptRunResult);

                    // Script errors are logged against the first resource, or against none for an
                    // empty list. A non-zero script exit code lowers the status to Completed.
                    this.EngineCommon.WritePrePostScriptErrorsToLog(task, resources.Count > 0 ? resources[0] : null);

                    if (!this.EngineCommon.IsPrePostScriptCompletedSuccessfully(task))
                    {
                        // pre- or post- script exit code is not 0
                        this.ProcessState.Status = BackuperStateStatus.Completed;
                    }

                    // Plugins are told the run succeeded only when the status is still
                    // SuccessfullyCompleted and no resource was skipped.
                    this.FinalizePluginRestoreProcess(pluginContextList, this.ProcessState.Status == BackuperStateStatus.SuccessfullyCompleted && BackupReportSystem.Instance.SkippedResourceCount == 0, BackupReportSystem.Instance.SkippedResources.Select(x => x.ResourceName).ToList());
                }
                catch (NotVerifiedEncryptionKeyException)
                {
                    // Catch blocks run before finally, so Requestor still holds the task's value
                    // here. The key error reaches the caller only for console requests; otherwise
                    // the run ends with its current status.
                    if (Requestor == RestoreRequestor.Console)
                    {
                        throw;
                    }
                }
                catch (UserCancelException ex)
                {
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.FunctionsInput, new object[] { string.Empty }, "Thread name: " + Thread.CurrentThread.Name, ex.ToString(), ex.StackTrace);
                    // Cancellation and failures are only recorded as status; the finally block
                    // turns them into the report.
                    this.ProcessState.Status = BackuperStateStatus.UserCanceled;
                }
                catch (Exception ex)
                {
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.FunctionsInput, new object[] { string.Empty }, "Thread name: " + Thread.CurrentThread.Name, ex.ToString(), ex.StackTrace);
                    this.ProcessState.Status = BackuperStateStatus.Failed;
                }
                finally
                {
                    Requestor = RestoreRequestor.Unknown;

                    BackupReportSystem.Instance.UpdateReport(
                        information.TotalFiles,
                        information.TotalRestoreSize > 0 ? information.TotalRestoreSize : information.FullFileSendBytes,
                        information.FullFileProcessedBytes,
                        information.FullFileSendBytes,
                        0);

                    // A cancel reason takes precedence over the status when the report is
                    // completed.
                    if (this.ProcessState.Canceled)
                    {
                        BackupReportSystem.Instance.CompleteReport(this.ProcessState.CancelReason);
                    }
                    else
                    {
                        if (this.ProcessState.Status == BackuperStateStatus.SuccessfullyCompleted && BackupReportSystem.Instance.SkippedResourceCount > 0)
                        {
                            this.ProcessState.Status = BackuperStateStatus.Completed;
                        }

                        BackupReportSystem.Instance.CompleteReport(this.ProcessState.Status);
                    }

                    // FinalizeRestoreProcess must follow CompleteReport so the stored report is
                    // final; Clear and ReinitializePlugins come last.
                    this.FinalizeRestoreProcess();
                    this.ProcessState.Clear();
                    this.ReinitializePlugins();
                }
            }
        }

        /// <summary>
        /// Getting plugins and add their resources to restore set
        /// </summary>
        /// <param name="task"></param>
        /// <param name="resources"></param>
        /// <param name="pluginResourcesScope"></param>
        /// <returns></returns>
        private IList<IPluginContext> AddPluginResources(RestoreTask task, Resources resources, PluginResourcesScopeDo pluginResourcesScope)
        {
            // With a plugin scope, the contexts are built over a RemoteStorage that uses the
            // factory's PatchingBackupStrategy for files. Their logging and failure events are
            // subscribed, and the files they name are appended to resources. Without a scope, the
            // method returns null and leaves resources unchanged.
            IList<IPluginContext> pluginContextList = null;
            if (pluginResourcesScope != null)
            {
                var storage = new RemoteStorage(task.ComputerName, (PatchingBackupStrategy)this.BackupStrategyFactory.GetBackupStrategy(new CustomFileInfo()));
                pluginContextList = PluginsContextManager.Instance.GetContext(pluginResourcesScope, storage);
                foreach (var context in pluginContextList)
                {
                    context.ProcessLogging += this.PluginContextProcessLogging;
                    context.ProcessItemFailed += this.PluginContextProcessItemFailed;
                }

                // PreparePluginsRemoteResources is lazy, so its folder loading and option setting
                // happen while this loop enumerates it.
                foreach (var resource in this.PreparePluginsRemoteResources(task, pluginContextList))
                {
                    resources.Add(resource);
                }
            }

            return pluginContextList;
        }

        /// <summary>
        /// Invokes the finalize actions for all plugin contexts in restore mode
        /// </summary>
        /// <param name="pluginContextList">
        /// List of plugin contexts
        /// </param>
        /// <param name="succeeded"></param>
        /// <param name="skippedResourcesList">
        /// List of skipped resources to be reported
        /// </param>
        private void FinalizePluginRestoreProcess(IEnumerable<IPluginContext> pluginContextList, bool succeeded, IList<string> skippedResourcesList)
        {
            // Only contexts that can restore are finalized. Handlers are removed and added again
            // so each is attached exactly once during FinishRestore, whether or not
            // AddPluginResources subscribed earlier. The logging and failure handlers are removed
            // afterwards, while the RebootRequired handler stays attached.
            if (pluginContextList != null)
            {
                foreach (IPluginContext context in pluginContextList.Where(context => context.CanRestore()))
                {
                    try
                    {
                        context.ProcessLogging -= this.PluginContextProcessLogging;
                        context.ProcessItemFailed -= this.PluginContextProcessItemFailed;
                        context.RebootRequired -= RaiseRebootRequired;
                        context.ProcessLogging += this.PluginContextProcessLogging;
                        context.ProcessItemFailed += this.PluginContextProcessItemFailed;
                        context.RebootRequired += RaiseRebootRequired;
                        context.FinishRestore(succeeded, skippedResourcesList);
                    }
                    catch (Exception exc)
                    {
                        // An exception from FinishRestore is only logged as an Error through the
                        // plugin logging handler, so the remaining contexts are still finalized.
                        var message = string.Format("Finalizing plugin restore process failed.{0} Exception{0}{1}", Environment.NewLine, exc);
                        this.PluginContextProcessLogging(context, null, LoggingEventType.Error, message);
                    }
                    finally
                    {
                        context.ProcessLogging -= this.PluginContextProcessLogging;
                        context.ProcessItemFailed -= this.PluginContextProcessItemFailed;
                    }
                }
            }
        }

        /// <summary>
        /// Raises the reboot required event
        /// </summary>
        private static void RaiseRebootRequired()
        {
            // Static event, raised for the listeners attached at that moment; with no listeners
            // the call does nothing.
            if (RebootRequired != null)
            {
                RebootRequired();
            }
        }

        /// <summary>
        /// Plugins logging implementation.
        /// </summary>
        /// <param name="pluginContext">
        /// The plugin context.
        /// </param>
        /// <param name="node">
        /// The node.
        /// </param>
        /// <param name="eventType">
        /// The event type.
        /// </param>
        /// <param name="message">
        /// The message.
        /// </param>
        private void PluginContextProcessLogging(IPluginContext pluginContext, IPluginNode node, LoggingEventType eventType, string message)
        {
            // Plugin log lines go to diagnostics at Verbose level, with the context title, the
            // node title (empty without a node) and the event type.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[] { pluginContext.Title, node == null ? string.Empty : node.Title, eventType }, message);
        }

        /// <summary>
        /// Plugins logging implementation.
        /// </summary>
        /// <param name="pluginNode">
        /// The plugin node.
        /// </param>
        /// <param name="message">
        /// The message.
        /// </param>
        /// <param name="exception">
        /// The exception.
        /// </param>
        private void PluginContextProcessItemFailed(IPluginNode pluginNode, string message, Exception exception)
        {
            // The message is logged, and the plugin's exception is thrown again from the handler,
            // so the failure comes out of the context call that raised ProcessItemFailed.
            LoggerService.LogInformation(message);
            throw exception;
        }

        /// <summary>
        /// Transforms plugin resources' order (more specialized first) and prepares resources for restoring
        /// </summary>
        /// <param name="task">
        /// The restore task to be restored
        /// </param>
        /// <param name="pluginContextList">
        /// List of plugin context to be restored
        /// </param>
        /// <returns>
        /// Returns array of resources to be restored by RestoreTask
        /// </returns>
        private IEnumerable<Resource> PreparePluginsRemoteResources(RestoreTask task, IEnumerable<IPluginContext> pluginContextList)
        {
            // For each restorable context, options are set and its files are grouped by server
            // folder. Each folder is loaded as a ServerFolder, and only files whose names are in
            // the group, compared case-insensitively, are yielded; each is marked for delayed copy
            // and tagged with a plugin prefix its directory starts with.
            var pluginPrefixes = new HashSet<string>();
            foreach (var pluginContext in pluginContextList.Where(context => context.CanRestore()))
            {
                // Task is a super set of options needed for each plugin to restore their resources. Since many
                // plugins need different but specific data it is left to the derived restore task to know what to
                // pass to the plugin context.
                this.SetOptions(pluginContext, task);
                foreach (var pair in this.SeparateFilesPerFolders(pluginContext, ref pluginPrefixes))
                {
                    var serverFolder = new ServerFolder(pair.Key, task.ComputerName, string.Empty);
                    foreach (ServerFile serverFile in serverFolder.Files)
                    {
                        if (pair.Value.Contains(serverFile.FileName, StringComparer.OrdinalIgnoreCase))
                        {
                            serverFile.UseDelayCopy = true;
                            // pluginPrefixes grows as contexts are processed, so a file is matched
                            // against the prefixes of this context and all earlier ones.
                            foreach (string pluginPrefix in pluginPrefixes)
                            {
                                if (serverFile.Directory.StartsWith(Path.DirectorySeparatorChar + pluginPrefix))
                                {
                                    serverFile.PluginPrefix = pluginPrefix;
                                    break;
                                }
                            }

                            yield return serverFile;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Transforms plugin resources' order (more specialized first) and prepares resources for restoring
        /// </summary>
        /// <param name="task">
        /// The restore task to be restored
        /// </param>
        /// <param name="pluginContextList">
        /// List of plugin context to be restored
        /// </param>
        /// <param name="computerFolder">
        /// Local computer folder
        /// </param>
        /// <returns>
        /// Returns array of resources to be restored by RestoreTask
        /// </returns>
        private IDictionary<string, Business.Backuper.LocalTransfer.LocalFileVersions> PreparePluginsLocalResources(RestoreTask task, IEnumerable<IPluginContext> pluginContextList, string computerFolder)
        {
            /*
             The keys of the dictionary are paths where the file will be restored.
             They are a concatenation between original path and file's name in the source machine
            */
            IDictionary<string, Business.Backuper.LocalTransfer.LocalFileVersions> dictionay = new Dictionary<string, Business.Backuper.LocalTransfer.LocalFileVersions>();
            // Local counterpart of the remote preparation. Grouped files are looked up under
            // computerFolder, falling back to TruncatedDirectoriesPool when the folder is not
            // found directly, and each file with stored versions is added under its
            // original-location path. Each context must be a BasePluginContext, since the foreach
            // casts it, and each key must be unique, or Dictionary.Add throws.
            var pluginPrefixes = new HashSet<string>();
            var truncatedFolderPool = new GarneVio.Entities.TruncatedDirectoriesPool(computerFolder);
            foreach (BasePluginContext pluginContext in pluginContextList.Where(context => context.CanRestore()))
            {
                // Task is a super set of options needed for each plugin to restore their resources. Since many
                // plugins need different but specific data it is left to the derived restore task to know what to
                // pass to the plugin context.
                this.SetOptions(pluginContext, task);
                foreach (var pair in this.SeparateFilesPerFolders(pluginContext, ref pluginPrefixes))
                {
                    // originalPath is LocationPath combined with the folder path stripped of its
                    // plugin prefix.
                    var originalPath = Path.Combine(task.LocationPath, this.ExtactOriginalPath(pair.Key, pluginPrefixes));

                    // local path to folder with server files
                    var pluginFileFolder = Path.Combine(computerFolder, pair.Key);

                    // pluginFileFolder can be truncated, so try to find real directory
                    if (!Directory.Exists(pluginFileFolder))
                    {
                        pluginFileFolder = truncatedFolderPool[pluginFileFolder];
                        if (!Directory.Exists(pluginFileFolder))
                        {
                            continue;
                        }
                    }

                    foreach (string fileName in pair.Value)
                    {
                        // Versions are requested from the context's storage with the folder path
                        // relative to computerFolder; files with no versions are left out.
                        var versions = pluginContext.Storage.GetFileVersions<LocalFileVersion>(pluginFileFolder.Replace(computerFolder, string.Empty), fileName);
                        if (versions.Count != 0)
                        {
                            dictionay.Add(Path.Combine(originalPath, fileName), new Business.Backuper.LocalTransfer.LocalFileVersions(versions));
                        }
                    }
                }
            }

            return dictionay;
        }

        /// <summary>
        /// extracts the original path for plugins with quacthing keywords into file name
        /// for example exchange on path C:\Program Files\MSExchangeStore\db1 will be transformed into db1
        /// </summary>
        /// <param name="path">
        /// The path of plugin file
        /// </param>
        /// <param name="pluginPrefixes">
        /// Hash set of plugin prefixes to be tested (for example MSExchangeStore)
        /// </param>
        /// <returns>
        /// Returns file's original Path
        /// </returns>
        private string ExtactOriginalPath(string path, HashSet<string> pluginPrefixes)
        {
            // The first prefix in the set that the path starts with is removed, and String.Replace
            // removes every occurrence of it; then a leading separator is dropped. With prefix
            // PFX, PFX\C_Root\VMs becomes C_Root\VMs. A path with no matching prefix is returned
            // unchanged.
            var originalPath = path;
            foreach (var pluginPrefix in pluginPrefixes)
            {
                if (path.StartsWith(pluginPrefix))
                {
                    originalPath = path.Replace(pluginPrefix, string.Empty);
                    if (!originalPath.StartsWith(Path.DirectorySeparator))
                    {
                        break;
                    }

                    originalPath = originalPath.Substring(1);
                    break;
                }
            }

            return originalPath;
        }

        /// <summary>
        /// Method helper for restore operation recognition which file relongs to concrete plugin
        /// </summary>
        /// <param name="pluginContext">
        /// plugin context to be restored
        /// </param>
        /// <param name="pluginPrefixes">
        /// Hash set of plugin prefixes to be tested (for example MSExchangeStore)
        /// </param>
        /// <returns>
        /// Returns hashed ist where key is folder and Value is list of files under folder
        /// </returns>
        private IDictionary<string, IList<string>> SeparateFilesPerFolders(IPluginContext pluginContext, ref HashSet<string> pluginPrefixes)
        {
            // Builds each plugin file's server-side path from the prefix (trailing separators
            // trimmed) and the local path with :\ turned into _Root\, then splits it at the last
            // separator. For example, prefix PFX\ and C:\VMs\disk.vhdx give folder PFX\C_Root\VMs
            // and file disk.vhdx. Each prefix is also added to the shared set.
            var dictionary = new Dictionary<string, IList<string>>();
            var resources = pluginContext.PrepareForRestore();
            foreach (var pluginData in resources)
            {
                pluginPrefixes.Add(pluginData.PluginPrefix);
                var pluginSpecificPath =
                    pluginData.PluginPrefix.TrimEnd('\\')
                    + Path.DirectorySeparatorChar
                    + pluginData.LocalPath.Replace(":\\", "_Root\\");
                var pluginSpecificFolder = pluginSpecificPath.Substring(
                        0, pluginSpecificPath.LastIndexOf(Path.DirectorySeparator, StringComparison.OrdinalIgnoreCase));
                var pluginSpecificFile = pluginSpecificPath.Substring(
                        pluginSpecificPath.LastIndexOf(Path.DirectorySeparator, StringComparison.OrdinalIgnoreCase) + 1);
                if (!dictionary.ContainsKey(pluginSpecificFolder))
                {
                    dictionary.Add(pluginSpecificFolder, new List<string>());
                }

                dictionary[pluginSpecificFolder].Add(pluginSpecificFile);
            }

            return dictionary;
        }

        /// <summary>
        /// Sets options for plugins for restoring. The options are specific to plugins latest revision number (for specific version)
        /// date date (for date restore), and restore from server or local backup (fith flag and path)
        /// </summary>
        /// <param name="pluginContext">
        /// The plugin context
        /// </param>
        /// <param name="task">
        /// Restore task
        /// </param>
        private void SetOptions(IPluginContext pluginContext, RestoreTask task)
        {
            // Only system-state and HyperVPluginContext contexts receive options. Both get the
            // location path and type and the restore date, HyperV also MountVHD, and a file
            // revision only when a version is set and the restore type is not Default. Other
            // contexts get no options.
            if (pluginContext is SystemstatePluginContext)
            {
                if (task.RestoreFileVersion != null && task.RestoreType != RestoreMethod.Default)
                {
                    pluginContext.SetOption(SystemstatePluginOptions.LocalFileRevision, task.RestoreFileVersion.versionNumber);
                }

                pluginContext.SetOption(SystemstatePluginOptions.LocalLocationPath, task.LocationPath);
                pluginContext.SetOption(SystemstatePluginOptions.LocalRestoreLocationType, task.LocationType);
                pluginContext.SetOption(SystemstatePluginOptions.RestoreDataTime, task.RestoreDate);
            }
            else if (pluginContext is HyperVPluginContext)
            {
                if (task.RestoreFileVersion != null && task.RestoreType != RestoreMethod.Default)
                {
                    pluginContext.SetOption(HyperVPluginOptions.LocalFileRevision, task.RestoreFileVersion.versionNumber);
                }

                pluginContext.SetOption(HyperVPluginOptions.LocalLocationPath, task.LocationPath);
                pluginContext.SetOption(HyperVPluginOptions.LocalRestoreLocationType, task.LocationType);
                pluginContext.SetOption(HyperVPluginOptions.MountVHD, task.MountVHD);
                pluginContext.SetOption(HyperVPluginOptions.RestoreDataTime, task.RestoreDate);
            }
        }

        /// <summary>
        /// Reinitializes plugins service instances
        /// </summary>
        private void ReinitializePlugins()
        {
            // Reinitialize exchange and sql backends
            if (PluginConstants.ExchServBackend != null)
            {
                // Runs at the end of every server run; null backends and null entries in the SQL
                // plugin list are skipped.
                PluginConstants.ExchServBackend.Initialize(PluginConstants.ExchServConf);
            }

            if (PluginConstants.SqlServerPluginList != null)
            {
                foreach (var plugin in PluginConstants.SqlServerPluginList.Values)
                {
                    if (plugin != null)
                    {
                        plugin.SqlServerBackend.Initialize(plugin.SqlServerConfig);
                    }
                }
            }
        }

        /// <summary>
        /// The restore specific version.
        /// </summary>
        /// <param name="task">
        /// The task.
        /// </param>
        /// <param name="information">
        /// The information.
        /// </param>
        /// <param name="resources">
        /// The resources.
        /// </param>
        /// <param name="restoreDate">
        /// The restore date.
        /// </param>
        /// <param name="restoreLocation">
        /// The restore location.
        /// </param>
        /// <exception cref="ApplicationException">
        /// </exception>
        private void RestoreSpecificVersion(RestoreTask task, RestoreMemento information, Resources resources, DateTime restoreDate, string restoreLocation)
        {
            // Without plugins exactly one resource is allowed; otherwise an ApplicationException
            // ends the run as Failed. With plugins the memento is flagged as a VSS plugin restore.
            // Every resource is cast to ServerFile and restored through RestoreFileEx with
            // SpecificVersion set on the memento.
            if (task.PluginResourcesScope == null && resources.Count != 1)
            {
                throw new ApplicationException("Only plugins support restore specific version for many files");
            }

            if (task.PluginResourcesScope != null)
            {
                information.IsVssPlugin = true;
            }

            information.SpecificVersion = task.RestoreFileVersion;
            
            foreach (ServerFile resource in resources)
            {
                this.RestoreFileEx(task, information, restoreDate, restoreLocation, resource);
            }
        }

        /// <summary>
        /// The calculate resources size.
        /// </summary>
        /// <param name="task">
        /// The task.
        /// </param>
        /// <param name="information">
        /// The information.
        /// </param>
        /// <param name="resources">
        /// The resources.
        /// </param>
        private void CalculateResourcesSize(RestoreTask task, RestoreMemento information, Resources resources)
        {
            // Counting pass before the restore. The process state is switched to RestoreCounting
            // and set back to its previous value in the finally block, even when counting stops
            // early. Each resource is counted with its own strategy, and its errors go to that
            // strategy's ProcessException, so one failing resource does not stop the count.
            var currentBackupState = this.ProcessState.State;
            try
            {
                this.Subject.Notify("restorecounting-started", null);
                this.ProcessState.State = BackuperState.RestoreCounting;
                var versionOfAlgorithm = BackupAlgorithmVersion.Version_2004_01;

                foreach (Resource resource in resources)
                {
                    var strategy = BackupVersionsManager.Instance.GetBackupStrategy(versionOfAlgorithm, this.Subject, this.ProcessState);

                    try
                    {
                        // When CheckProcessCanceled returns false, the whole count stops; the
                        // finally block still restores the state.
                        if (!strategy.CheckProcessCanceled())
                        {
                            return;
                        }

                        if (resource is ServerFile)
                        {
                            var file = (ServerFile)resource;
                            // Single files count only when the filter matches and they are not
                            // MAPI files. TotalBytes takes SizeOnServer from the last entry in
                            // Versions, so Versions must not be empty.
                            if (FilterProcessor.MatchFilter(task.FilterType, task.Filter, file.Name) && !file.ForMAPI)
                            {
                                information.TotalRestoreFiles += 1;
                                information.TotalRestoreSize += file.Size;
                                information.TotalBytes += file.Versions[file.Versions.Length - 1].SizeOnServer;
                            }
                        }

                        if (resource is ServerFolder)
                        {
                            var serverFolder = (ServerFolder)resource;
                            this.GetResourceFolderInformation(serverFolder, information, task);
                        }

                        if (resource is Computer)
                        {
                            var computer = resource as Computer;
                            this.GetComputerInformation(computer, information, task);
                        }

                        // TotalFiles is set to the restore-file count after each resource.
                        information.TotalFiles = information.TotalRestoreFiles;
                    }
                    catch (Exception ex)
                    {
                        DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.FunctionsInput, new object[] { string.Empty }, "Thread name: " + Thread.CurrentThread.Name, ex.ToString(), ex.StackTrace);
                        strategy.ProcessException(ex, information.CurrentFileBeingProcessed.Name, null, information, ResourceFileType.LocalFile);
                    }
                }
            }
            finally
            {
                this.ProcessState.State = currentBackupState;
            }
        }

        /// <summary>
        /// The restore computer.
        /// </summary>
        /// <param name="task">
        /// The task.
        /// </param>
        /// <param name="information">
        /// The information.
        /// </param>
        /// <param name="restoreLocation">
        /// The restore location.
        /// </param>
        /// <param name="computer">
        /// The computer.
        /// </param>
        private void RestoreComputer(RestoreTask task, RestoreMemento information, string restoreLocation, Computer computer)
        {
            // Refreshes the computer's folders, makes the computer the root resource, and restores
            // it under restoreLocation, which is empty for original-location restores.
            computer.Folders.Refresh(true, information);
            information.RootResource = computer.Name;
            this.RestoreComputer(restoreLocation, computer, information, task);
        }

        /// <summary>
        /// The restore folder.
        /// </summary>
        /// <param name="task">
        /// The task.
        /// </param>
        /// <param name="information">
        /// The information.
        /// </param>
        /// <param name="restoreLocation">
        /// The restore location.
        /// </param>
        /// <param name="folder">
        /// The folder.
        /// </param>
        private void RestoreFolder(RestoreTask task, RestoreMemento information, string restoreLocation, ServerFolder folder)
        {
            // For the original location, a path matching the _Root pattern is cut from the drive
            // letter on and turned into a drive path. For PC1\C_Root\Docs, xPosition is 4 and the
            // cut gives C_Root\Docs; removing RootSuffix.Length characters after the letter and
            // inserting a colon gives C:\Docs when the suffix is _Root. Other paths go to a folder
            // named by the current time under RestoreDirectory.
            folder.Refresh(true, information);
            information.RootResource = folder.FullPath;
            if (restoreLocation == string.Empty)
            {
                // if original location, remove part of path from the beginning
                if (FilterProcessor.MatchPattern(@"\?_Root", folder.FullPath))
                {
                    var parsedFolder = folder.FullPath;
                    var xPosition = parsedFolder.ToLower().IndexOf("_root", StringComparison.OrdinalIgnoreCase) - 1;
                    parsedFolder = parsedFolder.Substring(xPosition, folder.FullPath.Length - xPosition);
                    parsedFolder = parsedFolder.Remove(1, Backuper.BackupHelper.RootSuffix.Length).Insert(1, @":");
                    this.RestoreFolder(parsedFolder, folder, information, false, task);
                }
                else
                {
                    this.RestoreFolder(
                        Win32Helper.MapPath(
                            SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.RestoreDirectory, 
                            DateTime.Now.ToString(ResourceStrings.DateFormatString)), 
                        folder, 
                        information, 
                        true, 
                        task);
                }
            }
            else
            {
                // Alternative locations restore with buildPath, so the folder is recreated by name
                // under restoreLocation.
                this.RestoreFolder(restoreLocation, folder, information, true, task);
            }
        }

        /// <summary>
        /// The restore file.
        /// </summary>
        /// <param name="task">
        /// The task.
        /// </param>
        /// <param name="information">
        /// The information.
        /// </param>
        /// <param name="restoreDate">
        /// The restore date.
        /// </param>
        /// <param name="restoreLocation">
        /// The restore location.
        /// </param>
        /// <param name="file">
        /// The file.
        /// </param>
        private void RestoreFile(RestoreTask task, RestoreMemento information, DateTime restoreDate, string restoreLocation, ServerFile file)
        {
            // Files outside the task filter are skipped without being counted; matching files
            // become the root resource and go through RestoreFileEx.
            if (FilterProcessor.MatchFilter(task.FilterType, task.Filter, file.Name))
            {
                information.RootResource = file.Name;

                this.RestoreFileEx(task, information, restoreDate, restoreLocation, file);
            }
        }

        /// <summary>
        /// The restore file ex.
        /// </summary>
        /// <param name="task">
        /// The task.
        /// </param>
        /// <param name="information">
        /// The information.
        /// </param>
        /// <param name="restoreDate">
        /// The restore date.
        /// </param>
        /// <param name="restoreLocation">
        /// The restore location.
        /// </param>
        /// <param name="file">
        /// The file.
        /// </param>
        private void RestoreFileEx(RestoreTask task, RestoreMemento information, DateTime restoreDate, string restoreLocation, ServerFile file)
        {
            // Chooses the target folder for one file. For the original location, the file's
            // directory becomes a drive path again: \C_Root\Docs\ gives C:\Docs\ when RootSuffix
            // is _Root. A directory without the _Root form goes to a time-named folder in
            // RestoreDirectory. Any other location is used as is, with buildPath.
            if (restoreLocation == string.Empty)
            {
                var directory = file.Directory + "\\";
                // For plugin files, doubled separators are collapsed and the plugin prefix length
                // is cut from the front, so the rest starts at the original directory.
                if (!string.IsNullOrEmpty(file.PluginPrefix))
                {
                    // for plugins directories can have '\\' starting and it should be omitted
                    directory = directory.Replace("\\\\", "\\").Substring(file.PluginPrefix.Length);
                }

                // if original location, remove part of path from the beginning
                if (FilterProcessor.MatchPattern(@"\?_Root\", directory))
                {
                    var restorePath = directory.Substring(1, directory.Length - 1);
                    var rootPosition = restorePath.IndexOf("_root", StringComparison.OrdinalIgnoreCase);
                    restorePath = restorePath.Remove(rootPosition, Backuper.BackupHelper.RootSuffix.Length).Insert(rootPosition, ":");
                    this.RestoreFile(restorePath, file, information, false, restoreDate, task);
                }
                else
                {
                    this.RestoreFile(
                        Win32Helper.MapPath(
                            SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.RestoreDirectory, 
                            DateTime.Now.ToString(ResourceStrings.DateFormatString)), 
                        file, 
                        information, 
                        true, 
                        restoreDate, 
                        task);
                }
            }
            else
            {
                this.RestoreFile(restoreLocation, file, information, true, restoreDate, task);
            }
        }

        /// <summary>
        /// The restore computer.
        /// </summary>
        /// <param name="localRootPath">
        /// The local root path.
        /// </param>
        /// <param name="computer">
        /// The computer.
        /// </param>
        /// <param name="information">
        /// The information.
        /// </param>
        /// <param name="task">
        /// The task.
        /// </param>
        private void RestoreComputer(string localRootPath, Computer computer, RestoreMemento information, RestoreTask task)
        {
            // With a local root, each server folder is restored under it by name. With an empty
            // root, each folder goes back to its drive path (colon and separator inserted after
            // the drive letter) or, without the _Root form, to a time-named folder in
            // RestoreDirectory. Every folder is refreshed before it is restored.
            BackupService.Instance.ComputerName = computer.Name;

            CustomDirectoryInfo computerFolder = null;
            if (localRootPath != string.Empty)
            {
                computerFolder = new CustomDirectoryInfo(localRootPath);
                if (!computerFolder.Exists)
                {
                    computerFolder.Create();
                }
            }

            computer.Folders.Refresh(true, information);
            foreach (ServerFolder serverFolder in computer.Folders)
            {
                serverFolder.Refresh(true, information);
                if (computerFolder != null)
                {
                    this.RestoreFolder(computerFolder.FullName, serverFolder, information, true, task);
                }
                else
                {
                    // if original location, remove part of path from the beginning
                    if (FilterProcessor.MatchPattern(@"\?_Root", serverFolder.FullPath))
                    {
                        var parsedFolder = serverFolder.FullPath;
                        var xPosition = parsedFolder.ToLower().IndexOf("_root", StringComparison.OrdinalIgnoreCase) - 1;
                        parsedFolder = parsedFolder.Substring(xPosition, serverFolder.FullPath.Length - xPosition);
                        parsedFolder = parsedFolder.Remove(1, Backuper.BackupHelper.RootSuffix.Length).Insert(1, @":\");
                        this.RestoreFolder(parsedFolder, serverFolder, information, false, task);
                    }
                    else
                    {
                        this.RestoreFolder(
                            Win32Helper.MapPath(
                                SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.RestoreDirectory, 
                                DateTime.Now.ToString(ResourceStrings.DateFormatString)), 
                            serverFolder, 
                            information, 
                            true, 
                            task);
                    }
                }
            }
        }

        /// <summary>
        /// The restore computer in thread.
        /// </summary>
        /// <param name="localRootPath">
        /// The local root path.
        /// </param>
        /// <param name="computer">
        /// The computer.
        /// </param>
        /// <param name="processId">
        /// The process id.
        /// </param>
        public void RestoreComputerInThread(string localRootPath, Computer computer, long processId)
        {
            try
            {
                // Thread entry called by name from RestoreComputerThreaded. It runs without a
                // task, so no filter or date applies, and errors are only logged.
                this.RestoreComputer(localRootPath, computer, null, processId);
            }
            catch (Exception ex)
            {
                EventLogWriter.WriteError("Error during execution of the threaded method 'RestoreComputerInThread'", ex, LogAction.Restore, LogType.Restore);
            }
        }

        /// <summary>
        /// The restore computer.
        /// </summary>
        /// <param name="localRootPath">
        /// The local root path.
        /// </param>
        /// <param name="computer">
        /// The computer.
        /// </param>
        /// <param name="task">
        /// The task.
        /// </param>
        /// <param name="processId">
        /// The process id.
        /// </param>
        public void RestoreComputer(string localRootPath, Computer computer, RestoreTask task, long processId)
        {
            // Whole-computer run under the engine lock, with its own memento named after the
            // computer. Unlike RestoreResources it runs no scripts and no key check, and its
            // finally block does not lower the status for skipped resources. A null task is
            // allowed: the batch then gets no date and the folder restore applies no filter.
            lock (this)
            {
                var information = new RestoreMemento(computer.Name);

                this.ProcessState.ProcessInformation = information;
                BackupReportSystem.Instance.InitReport(
                    SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.Account.ToString(),
                    BackupService.Instance.MachineName,
                    Win32Helper.GetOsName(),
                    null,
                    localRootPath,
                    false,
                    processId);

                try
                {
                    this.EngineCommon.SetRestoreState(BackuperState.Restoring, BackuperStateStatus.SuccessfullyCompleted, task);
                    this.InitializeRestoreBatch(information, task);

                    this.RestoreComputer(localRootPath, computer, information, task);
                    this.RestoreBatch.RestoreLocation = localRootPath;
                    // Files queued during the walk are downloaded here into localRootPath.
                    this.RestoreBatch.DownloadBatch(information);
                }
                catch (Exception ex)
                {
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.FunctionsInput, new object[] { string.Empty }, "Thread name: " + Thread.CurrentThread.Name, ex.ToString(), ex.StackTrace);
                    this.ProcessState.Status = BackuperStateStatus.Failed;
                }
                finally
                {
                    BackupReportSystem.Instance.UpdateReport(
                        information.TotalFiles,
                        information.TotalRestoreSize > 0 ? information.TotalRestoreSize : information.FullFileSendBytes,
                        information.FullFileProcessedBytes,
                        information.FullFileSendBytes,
                        0);

                    if (this.ProcessState.Canceled)
                    {
                        BackupReportSystem.Instance.CompleteReport(this.ProcessState.CancelReason);
                    }
                    else
                    {
                        BackupReportSystem.Instance.CompleteReport(this.ProcessState.Status);
                    }

                    this.FinalizeRestoreProcess();
                    this.ProcessState.Clear();
                }
            }
        }

        /// <summary>
        /// Reads metadata
        /// </summary>
        /// <param name="metadataDirectory">
        /// Folders with metadata
        /// </param>
        /// <param name="destination">
        /// genertion directory (used for recognition of root backup directory and portable computer backup)
        /// </param>
        /// <param name="accountUserName">
        /// user name which is an owner of metadata
        /// </param>
        /// <returns>
        /// Returns dictionary with file versions for each file
        /// </returns>
        private Dictionary<string, List<LocalFileVersion>> ReadMetadata(string metadataDirectory, string destination = null, string accountUserName = null)
        {
            // A null destination becomes the empty string, and a null user name becomes the
            // configured account's user name, before the metadata reader runs.
            var metadataReader = new MetadataReaderUniversal(metadataDirectory, destination ?? string.Empty, accountUserName ?? SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings.Account.UserName);
            return metadataReader.ReadMetadata();
        }

        /// <summary>
        /// Invokes the private RestoreResourcesInThread method in separate thread
        /// </summary>
        /// <param name="localRootPath">
        /// Path to local directory the data to be restored to
        /// </param>
        /// <param name="resources">
        /// List of resource to be restores. Could contain files folders and plugins
        /// </param>
        /// <param name="restoreInformation">
        /// Restore Memento which contains current process state (progress bar values for example)
        /// </param>
        /// <param name="task">
        /// Restore task to be performed. Contains String to restore to and PointInTime date to restore for (when restore by date is perormed)
        /// </param>
        /// <param name="processId">
        /// Id of backup process (used for debug purposes)
        /// </param>
        public void RestoreResourcesThreaded(
            string localRootPath, Resources resources, RestoreMemento restoreInformation, RestoreTask task, long processId)
        {
            // The method is invoked by name, so RestoreResourcesInThread must keep that name and
            // parameter list.
            ThreadCaller.CallThreadedMethod(this, "RestoreResourcesInThread", new object[] { localRootPath, resources, restoreInformation, task, processId });
        }

        /// <summary>
        /// The restore computer threaded.
        /// </summary>
        /// <param name="localRootPath">
        /// The local root path.
        /// </param>
        /// <param name="computer">
        /// The computer.
        /// </param>
        /// <param name="processId">
        /// The process id.
        /// </param>
        public void RestoreComputerThreaded(string localRootPath, Computer computer, long processId)
        {
            // Invoked by name as well, so RestoreComputerInThread must keep that name and
            // parameter list.
            ThreadCaller.CallThreadedMethod(this, "RestoreComputerInThread", new object[] { localRootPath, computer, processId });
        }

        /// <summary>
        /// The is exchange 2010.
        /// </summary>
        /// <param name="resource">
        /// The resource.
        /// </param>
        /// <returns>
        /// The is exchange 2010.
        /// </returns>
        public static bool IsExchange2010(Resource resource)
        {
            // Starts from true and clears it when the resource is not under MSExchange, when its
            // path lacks the information-store text it looks for, or when anything throws. So only
            // a ServerFile or ServerFolder path of that form can return true.
            var isExchange2010 = true;
            try
            {
                string resourceFullPath = string.Empty;
                if (IsExchangeItem(resource, ref resourceFullPath))
                {
                    if (!resourceFullPath.Contains("Microsoft Information Store"))
                    {
                        isExchange2010 = false;
                    }
                }
                else
                {
                    isExchange2010 = false;
                }
            }
            catch (Exception)
            {
                isExchange2010 = false;
            }

            return isExchange2010;
        }

        /// <summary>
        /// The is exchange item.
        /// </summary>
        /// <param name="resource">
        /// The resource.
        /// </param>
        /// <param name="resourceFullPath">
        /// The resource full path.
        /// </param>
        /// <returns>
        /// The is exchange item.
        /// </returns>
        private static bool IsExchangeItem(Resource resource, ref string resourceFullPath)
        {
            // Other resource types keep the caller's empty path, which splits into one part, so
            // they are never treated as store items.
            if (resource is ServerFile)
            {
                resourceFullPath = (resource as ServerFile).Name;
            }
            else if (resource is ServerFolder)
            {
                resourceFullPath = (resource as ServerFolder).FullPath;
            }

            string[] folders = resourceFullPath.Split(System.IO.Path.DirectorySeparatorChar);

            return folders.Length > 1 && folders[1].Equals("MSExchange");
        }

        #endregion

        /// <summary>
        /// The factory is asked with an empty CustomFileInfo for its file strategy, which is cast
        /// to PatchingBackupStrategy; the cast throws InvalidCastException if the factory returns
        /// another kind. The version is wrapped in a RestoreFileState, and the temp file path from
        /// the strategy is returned as is.
        /// </summary>
        public string DownloadFileVersionContent(GarneVio.GarneVioWebService.GarneVioServiceReference.FileVersion version)
        {
            var strategy = (PatchingBackupStrategy)this.BackupStrategyFactory.GetBackupStrategy(new CustomFileInfo());

            var restoreFileState = new RestoreFileState() { FileVersion = version };

            // The method downloads and unpacks the file version content to a temporary file and returns its path.
            string contentFileLocation = strategy.DownloadAndUnpackTemporaryFile(restoreFileState, null);

            return contentFileLocation;
        }

        #endregion
    }
}
