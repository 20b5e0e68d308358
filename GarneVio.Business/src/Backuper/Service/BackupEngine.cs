/*
 * Runs one backup task from start to report, under a lock on the engine and optionally on a
 * background thread. BackupTask sets the shared memento and process state, checks the encryption
 * key for online backups and runs the pre-script. It then prepares retention, loop detection, the
 * batch and the uploader before each resource's plug-in first counts and then backs up its
 * resource. The new-generation plug-in contexts, the final batch upload, the skipped files, the
 * retention flush and the post-script follow in that order. FinishBackup runs however the try
 * ends, writes the report and resets the shared services for the next task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.Common;
using GarneVio.Business.Backuper.Plugins.File;
using GarneVio.Business.Backuper.ProducerConsumer;
using GarneVio.Business.Backuper.Retention;
using GarneVio.Business.Backuper.Stategies;
using GarneVio.Business.BackupPluginTasks.SystemState;
using GarneVio.Business.Common;
using GarneVio.Business.Framework;
using GarneVio.Business.Reporter;
using GarneVio.Business.ResourceModel;
using GarneVio.Business.ResourceModel.Exchange;
using GarneVio.Business.Scheduler;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Entities.Filtering;
using GarneVio.Entities.Settings;
using GarneVio.KnownObjects;
using GarneVio.Logging;
using GarneVio.Plugins.Common.Interfaces;
using GarneVio.Plugins.Management;
using GarneVio.Service.Communication;

namespace GarneVio.Business.Backuper.Service
{
    /// <summary>
    /// Runs the backup of a task: the pre-script, counting and backup of every resource by its plug-in, the batch,
    /// the files skipped on the way, retention, the post-script and the report.
    /// </summary>
    public class BackupEngine
    {
        private const int RetentionItemsPerCall = 500;

        public BackupEngine(DiagnosticsService diagnosticsService, IBackupService backupService, QuickFactory<Type, IBackupPlugin, AbstractSchedulePluginTask> pluginsFactory,
            FileBackupPlugin fileBackupPlugin, BatchProcessor batchProcessor)
        {
            DiagnosticsService = diagnosticsService;
            BackupService = backupService;
            PluginsFactory = pluginsFactory;
            FileBackupPlugin = fileBackupPlugin;
            BatchProcessor = batchProcessor;
            // EngineCommon gets the subject and process state once here, while the ProcessState
            // property below reads the service on every use.
            EngineCommon = new EngineCommon(backupService.Subject, backupService.ProcessState);
        }

        private DiagnosticsService DiagnosticsService { get; set; }

        private IBackupService BackupService { get; set; }

        private QuickFactory<Type, IBackupPlugin, AbstractSchedulePluginTask> PluginsFactory { get; set; }

        private FileBackupPlugin FileBackupPlugin { get; set; }

        private BatchProcessor BatchProcessor { get; set; }

        private EngineCommon EngineCommon { get; set; }

        private BackupProcessState ProcessState { get { return BackupService.ProcessState; } }

        public void BackupResources(AbstractSchedulePluginTask task, bool incremental, bool runInThread, long processId)
        {
            if (runInThread)
            {
                // With runInThread the call returns at once and the backup runs on a named
                // background thread, which does not keep the process alive; otherwise the caller
                // waits for the whole backup.
                new Thread(() => BackupTask(task, incremental, processId)) { Name = "Backup of " + task.TaskName, IsBackground = true }.Start();
            }
            else
            {
                BackupTask(task, incremental, processId);
            }
        }

        private void BackupTask(AbstractSchedulePluginTask task, bool incremental, long processId)
        {
            // Locking on the engine makes a second task wait until the first one, including
            // FinishBackup, is done, since both use the same process state, batch and shared
            // services.
            lock (this)
            {
                var settings = SettingsEngine<ServiceSettingsEngine, ServiceSettings>.Instance.Settings;
                var backupType = new BackupType(task.LocalBackupActive ? BackupStorageType.Local : BackupStorageType.Online);
                // ServerBackupStartTime, in UTC, is also the reference time given to the retention
                // manager below.
                var information = new BackupMemento(incremental, task.TaskName)
                {
                    IsLocalBackup = backupType.IsLocal,
                    LocalBackupLocation = task.LocalBackupPath ?? string.Empty,
                    ServerBackupStartTime = DateTime.UtcNow
                };
                // The resources are listed once, so counting, backup and the report all see the
                // same set.
                var resources = GetResources(task).ToList();
                BackupService.Processing = true;
                // From here the process state carries this memento; FinishBackup clears it.
                ProcessState.ProcessInformation = information;
                SchedulerService.Instance.SetRunningTask(task.TaskName);
                if (task.RealScheduler != null)
                {
                    task.RealScheduler.LastStart = DateTime.Now;
                }

                BackupReportSystem.Instance.InitReport(settings.Account.ToString(), BackupService.MachineName, Win32Helper.GetOsName(), task,
                    string.Join(", ", resources.Select(r => r.Name)), false, processId);
                try
                {
                    if (backupType.IsOnline)
                    {
                        // Only online backups check the encryption key; if the check throws, the
                        // general catch marks the backup Failed.
                        BackupHelper.ValidateEncryptionKey(CommunicationService.Service, LogAction.Backup);
                    }

                    // The status starts as successful; later steps here lower it to Completed,
                    // UserCanceled or Failed.
                    EngineCommon.SetBackupState(task, BackuperState.BackupCounting, BackuperStateStatus.SuccessfullyCompleted);
                    // The script result is kept on the task, where the later script check reads
                    // both results.
                    task.PreScriptRunResult = ScriptHelper.ExecuteScript(task.PreScript, "pre_script_running", BackupService.Subject);
                    ScriptHelper.ProcessScriptRunResult(task, ScriptHelper.PreScriptName, task.PreScriptRunResult);

                    // A new retention manager for each task is placed on the service; it is
                    // flushed only after the skipped files have been handled.
                    BackupService.Retention = new RetentionManager(DiagnosticsService, BackupService.ComputerName, task.RetentionValue,
                        information.ServerBackupStartTime, RetentionItemsPerCall, new RetentionCommunication());
                    BackupService.InitializeLoopDetector();
                    // The batch, its memento and filters, and the uploader are set up before any
                    // plug-in runs; the filters come from the task's serialized Filter property.
                    BatchProcessor.InitializeBatch();
                    BatchProcessor.SetBackupMemento(information);
                    BatchProcessor.SetFilters(ObjectSerializer.DeserializeObject<List<FilterItem>>(task.PluginTask.Get("Filter")));
                    ProducerConsumerUploader.Initialize(NewPatchingStrategy(), information);

                    BackupService.Subject.Notify("counting-started", task);
                    // Every resource is prepared before any is backed up, so totals are known when
                    // sending starts; the plug-in is looked up by the resource's runtime type.
                    foreach (var resource in resources)
                    {
                        PluginsFactory.Create(resource.GetType(), task).PrepareForBackup(resource, information, task, incremental, ProcessState.Status, backupType);
                    }

                    BackupService.Subject.Notify("counting-finished", task);
                    ProcessState.State = BackuperState.Backuping;
                    foreach (var resource in resources)
                    {
                        // Cancellation is checked only between resources; a resource already in
                        // progress is not interrupted here.
                        if (ProcessState.IsCanceled)
                        {
                            break;
                        }

                        PluginsFactory.Create(resource.GetType(), task).Backup(resource, information, task, incremental, ProcessState.Status, backupType);
                    }

                    // After all resources, the plug-in contexts run, the rest of the batch is
                    // uploaded and the uploader is awaited, so queued uploads end before skipped
                    // files and retention are handled.
                    BackupPluginContexts(task, information, backupType);
                    BatchProcessor.UploadBatch(information, null);
                    ProducerConsumerUploader.WaitForBackupIsFinished();
                    // Skipped resources are backed up only when the collector is a
                    // SkipResourcesBackuper.
                    var skipped = BackupService.SkipResouresCollector as SkipResourcesBackuper;
                    if (skipped != null)
                    {
                        skipped.BackupSkippedResources(information);
                    }

                    BackupService.Retention.Flush();

                    task.PostScriptRunResult = ScriptHelper.ExecuteScript(task.PostScript, "post_script_running", BackupService.Subject);
                    ScriptHelper.ProcessScriptRunResult(task, ScriptHelper.PostScriptName, task.PostScriptRunResult);
                    EngineCommon.WritePrePostScriptErrorsToLog(task, resources.FirstOrDefault());
                    // A failed pre-script or post-script turns a fully successful run into
                    // Completed; a worse status stays.
                    if (!EngineCommon.IsPrePostScriptCompletedSuccessfully(task) && ProcessState.Status == BackuperStateStatus.SuccessfullyCompleted)
                    {
                        ProcessState.Status = BackuperStateStatus.Completed;
                    }
                }
                catch (UserCancelException ex)
                {
                    // A user cancellation is logged as debug only and gives UserCanceled; any
                    // other exception goes to the event log and gives Failed.
                    DiagnosticsService.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { task }, ex);
                    ProcessState.Status = BackuperStateStatus.UserCanceled;
                }
                catch (Exception ex)
                {
                    EventLogWriter.WriteError(string.Format("Backup of the task '{0}' failed.", task.TaskName), ex, LogAction.Backup, LogType.Backup);
                    ProcessState.Status = BackuperStateStatus.Failed;
                }
                finally
                {
                    // Runs after success, cancellation and failure alike, still under the lock.
                    FinishBackup(task, information, processId);
                }
            }
        }

        /// <summary>
        /// Backs up the data of the new-generation plug-ins the task selected (system state over VSS, Hyper-V).
        /// </summary>
        private void BackupPluginContexts(AbstractSchedulePluginTask task, BackupMemento information, BackupType backupType)
        {
            var pluginTask = task.PluginTask as CommonPluginTask;
            // Nothing runs without a CommonPluginTask that has a scope, or for a local backup,
            // since these contexts store only on the server.
            if (pluginTask == null || pluginTask.CommonPluginTaskDo.PluginResourcesScope == null || backupType.IsLocal)
            {
                return;
            }

            // The contexts get a RemoteStorage on this computer, with its own patching strategy,
            // to reach their data on the server.
            var contexts = PluginsContextManager.Instance.GetContext(pluginTask.CommonPluginTaskDo.PluginResourcesScope, new RemoteStorage(BackupService.ComputerName, NewPatchingStrategy()));
            foreach (var context in contexts.Where(c => c.CanBackup()))
            {
                // A context counts as succeeded only if every file succeeds; &= keeps sending
                // later files after a failure, while an exception stops the context's remaining
                // files.
                bool succeeded = true;
                try
                {
                    foreach (IPluginData data in context.PrepareForBackup())
                    {
                        var file = new CustomFileInfo(data.LocalPath) { PluginData = new PluginData(data) };
                        // These files were not part of the counting loop, so the totals grow here
                        // as each file is prepared.
                        information.TotalFiles++;
                        information.TotalBytes += file.Length;
                        succeeded &= FileBackupPlugin.BackupFile(file, information, true);
                    }
                }
                catch (Exception ex)
                {
                    succeeded = false;
                    EventLogWriter.WriteError(string.Format("Backup of '{0}' failed.", context.Title), ex, LogAction.Backup, LogType.Backup);
                }

                // Called for every context that could back up, with its outcome, whether or not it
                // threw.
                context.FinishBackup(succeeded);
            }
        }

        private PatchingBackupStrategy NewPatchingStrategy()
        {
            // Built for a plain CustomFileInfo; the cast requires the factory to return a
            // PatchingBackupStrategy for it.
            return (PatchingBackupStrategy)new BackupStrategyFactory(BackupService.Subject, ProcessState).GetBackupStrategy(new CustomFileInfo());
        }

        private void FinishBackup(AbstractSchedulePluginTask task, BackupMemento information, long processId)
        {
            try
            {
                // A successful, uncanceled run with any skipped resource is reported as Completed
                // rather than SuccessfullyCompleted.
                if (!ProcessState.Canceled && ProcessState.Status == BackuperStateStatus.SuccessfullyCompleted && BackupReportSystem.Instance.SkippedResourceCount > 0)
                {
                    ProcessState.Status = BackuperStateStatus.Completed;
                }

                // Full-file and patch figures are summed; for example, 100 full bytes and 40 patch
                // bytes sent are reported as 140 bytes sent.
                BackupReportSystem.Instance.UpdateReport(information.TotalFiles, information.TotalBytes, information.FullFileProcessedBytes + information.PatchFileProcessedBytes,
                    information.FullFileSendBytes + information.PatchFileSendBytes, information.FullFileProcessedFiles + information.PatchFileProcessedFiles);
                if (ProcessState.Canceled && ProcessState.CancelReason != null)
                {
                    BackupReportSystem.Instance.CompleteReport(ProcessState.CancelReason);
                }
                else
                {
                    BackupReportSystem.Instance.CompleteReport(ProcessState.Status);
                }

                BackupTaskReport.Instance.AddBackupReport(BackupReportSystem.Instance.GetReport(true), task, BackupReportSystem.Instance.ReportStatus, processId);
            }
            catch (Exception ex)
            {
                // A reporting error is only logged, so the reset below still happens.
                EventLogWriter.WriteError("Cannot finalize the backup process", ex, LogAction.Backup, LogType.Backup);
            }
            finally
            {
                // The reset always runs: the task is marked not started and saved, the loop
                // detector, archive writer, batch and process state are cleared, and the
                // backup-finished notifications go out last with the report status.
                task.Started = false;
                SchedulerService.Instance.Save();
                BackupService.ClearLoopDetector();
                BackupService.ArchiveWriter = null;
                BatchProcessor.Reset();
                ProcessState.Clear();
                BackupService.Processing = false;
                ApplicationStatus.Instance.IsBackuping = false;
                BackupService.Subject.Notify("backup-finished", task);
                BackupService.OnBackupFinished(task.Id, processId, BackupReportSystem.Instance.ReportStatus);
            }
        }

        /// <summary>
        /// The resources the task's plug-in selected, as the backup plug-ins take them.
        /// </summary>
        private static IEnumerable<Resource> GetResources(AbstractSchedulePluginTask task)
        {
            var pluginTask = task.PluginTask;
            // Files and folders use their VSS name when one is set, else their name; the sequence
            // is built lazily and enumerated once by BackupTask through ToList.
            return Get<ClientFile>(pluginTask, "Files").Select(f => (Resource)new CustomFileInfo(f.VssName ?? f.Name))
                .Concat(Get<ClientFolder>(pluginTask, "Folders").Select(f => new CustomDirectoryInfo(f.VssName ?? f.Name)))
                .Concat(Get<ClientSQLDatabase>(pluginTask, "SqlDatabases"))
                .Concat(GetExchangeResources(pluginTask))
                .Concat(Get<ClientMAPIResource>(pluginTask, "MAPIResources"))
                .Concat(Get<ClientSystemstate>(pluginTask, "NtSystemstates"));
        }

        /// <summary>
        /// The stores that the Exchange streaming back end knows by their path are joined, database by database, in one
        /// server for its plug-in; the others are VSS stores.
        /// </summary>
        private static IEnumerable<Resource> GetExchangeResources(BackupPluginTasks.AbstractPluginTask pluginTask)
        {
            var stores = Get<ClientExchangeStore>(pluginTask, "ExchangeVssStores").ToList();
            var backend = PluginConstants.ExchServBackend;
            var server = new ClientExchangeServer { Name = Environment.MachineName, TruncateLogs = ObjectSerializer.DeserializeObject<bool>(pluginTask.Get("ExchangeTruncateLogs")),
                ForeBackupMethod = ObjectSerializer.DeserializeObject<DomainObjects.ForceFullBackupType>(pluginTask.Get("ForceFullBackupMethod")) };
            // A store moves to the server only if the streaming back end exists and knows its name
            // as a path; ToList lets the loop remove stores from the list it filters.
            foreach (var store in stores.Where(s => backend != null && backend.GetItemFromPath(s.Name) != null).ToList())
            {
                stores.Remove(store);
                foreach (string path in backend.GetValidPaths(store.Name))
                {
                    // Each valid path of the store becomes one database element that carries the
                    // server's truncate-logs setting.
                    server.AddExchangeElement(new ClientExchangeDatabaseElement(path) { TruncateLogs = server.TruncateLogs });
                }
            }

            // The server is added, after the remaining VSS stores, only when it received at least
            // one database.
            return server.ExchangeStoreElement.Count > 0 ? stores.Concat(new[] { server }) : stores;
        }

        private static IEnumerable<Resource> Get<T>(BackupPluginTasks.AbstractPluginTask pluginTask, string property) where T : Resource
        {
            // A null result becomes an empty list, so a task without that selection adds no
            // resources.
            return ObjectSerializer.DeserializeObject<List<T>>(pluginTask.Get(property)) ?? new List<T>();
        }
    }
}
