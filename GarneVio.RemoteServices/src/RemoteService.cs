/*
 * Exposes the backup service's operations to remote WCF clients through one shared instance and
 * forwards each call to business singletons such as the scheduler, backup service, updater, logger
 * and settings engine. Most operations run their work through one of the two Execute helpers.
 * These log a failure to the diagnostics service and rethrow it as a FaultException that carries a
 * RemoteServiceProxyFaultException, so clients get a typed fault with a reason specific to the
 * operation. GetBackupPluginList, GetChildNodes, IsTasksLoaded and TryMapDrive bypass Execute, so
 * their exceptions reach WCF unwrapped. Ping registers the caller's duplex callback channel with
 * RemoteServiceCallbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using GarneVio.Business.Backuper;
using GarneVio.Business.Backuper.LocalTransfer;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.NetworkDriveMap;
using GarneVio.Business.ResourceModel;
using GarneVio.Business.Reporter;
using GarneVio.Business.RestoreTask;
using GarneVio.Business.Scheduler;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.DomainObjects.Plugins;
using GarneVio.Entities;
using GarneVio.Entities.Progress;
using GarneVio.Entities.Settings;
using GarneVio.KnownObjects;
using GarneVio.KnownObjects.Framework;
using GarneVio.Logging;
using GarneVio.Plugins.Management;
using GarneVio.RemoteServices.DataTransferObjects;
using GarneVio.RemoteServices.Exceptions;
using GarneVio.Service.Business;
using GarneVio.Service.Business.Progress;
using GarneVio.Service.Communication;
using GarneVio.Diagnostics.Interfaces;

namespace GarneVio.RemoteServices
{
    /// <summary>
    /// InstanceContextMode.Single makes WCF use one object for every client and call, so the
    /// constructor runs once and the two properties are shared by all sessions.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class RemoteService : IRemoteService
    {
        /// <summary>
        /// Resolves the backup service and software updater singletons. A failure is logged and
        /// turned into a FaultException whose detail holds the original exception object; Execute,
        /// by contrast, passes on only the message text.
        /// </summary>
        public RemoteService()
        {
            try
            {
                BackupService = GarneVio.Business.Backuper.Service.BackupService.Instance;
                SoftwareUpdater = Singleton<SoftwareUpdater>.Instance;
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex);
                throw new FaultException<RemoteServiceProxyFaultException>(new RemoteServiceProxyFaultException(ex),
                    "Can not initialize RemoteService");
            }
        }

        /// <summary>
        /// Takes both dependencies from the caller instead of the singletons, with no null checks,
        /// so a null argument only fails later, when an operation uses it.
        /// </summary>
        public RemoteService(IBackupService backupService, SoftwareUpdater softwareUpdater)
        {
            Execute(() =>
                {
                    BackupService = backupService;
                    SoftwareUpdater = softwareUpdater;
                }
            , "Failed RemoteService");
        }

        /// <summary>
        /// Target of the backup, restore, delete, retention and cancel operations; it is assigned
        /// only in the constructors.
        /// </summary>
        protected IBackupService BackupService { get; private set; }

        /// <summary>
        /// Supplies version checks, skipping, update start and the temp directory path.
        /// </summary>
        protected SoftwareUpdater SoftwareUpdater { get; private set; }

        /// <summary>
        /// Not wrapped in Execute, so a failure in the plugin manager reaches WCF as a raw
        /// exception rather than as the typed fault.
        /// </summary>
        public List<BackupPluginTransferObject> GetBackupPluginList()
        {
            var resultList = new List<BackupPluginTransferObject>();

            var backupPluginsFromManager = Singleton<PluginManager>.Instance.GetPluginList();
            // Each plugin the manager reports is listed with IsEnabled forced to true; only the
            // collection's values are read.
            foreach (var plugin in backupPluginsFromManager.Values)
            {
                resultList.Add(new BackupPluginTransferObject(plugin.Name, plugin.Uid, true));
            }

            return resultList;
        }

        /// <summary>
        /// Looks up the children of path inside the plugin identified by backupPlugin.Id, so Id is
        /// the only field of the argument that matters. A null backupPlugin throws before the
        /// manager is asked, and nothing here is wrapped in Execute.
        /// </summary>
        public List<NodeTransferObject> GetChildNodes(BackupPluginTransferObject backupPlugin, String path)
        {
            var childNodes = Singleton<PluginManager>.Instance.GetChildNodes(backupPlugin.Id, path);
            var resultList = new List<NodeTransferObject>();
            foreach (var node in childNodes)
            {
                resultList.Add(NodeTransferObject.ConvertFromPluginNode(node));
            }

            return resultList;
        }

        #region IRemoteService Members

        public void AddOrUpdatePluginTask(AbstractSchedulePluginTask task, String originalTaskName)
        {
            Execute(() => Singleton<SchedulerService>.Instance.AddOrUpdateTask(task, originalTaskName), "Failed AddOrUpdateTask");
        }

        public void CancelProcess(BackuperCancelReason reason)
        {
            Execute(() => BackupService.CancelProcess(reason), "Failed CancelProcess");
        }

        public string CreateNewTaskName()
        {
            return Execute(() => Singleton<SchedulerService>.Instance.Tasks.GenerateNewTaskName(), "Failed CreateNewTaskName");
        }

        public void DeleteTask(String taskName)
        {
            Execute(() => Singleton<SchedulerService>.Instance.DeleteTask(taskName), "Failed DeleteTask");
        }

        public String DownloadFileVersionContent(FileVersion version)
        {
            return Execute(() => BackupService.DownloadFileVersionContent(version), "Failed DownloadFileVersionContent");
        }

        public List<String> GetAllTaskNames()
        {
            // Cast throws InvalidCastException if any scheduled task is not an
            // AbstractSchedulePluginTask, and Execute turns that into a fault.
            return Execute(
                () =>
                Singleton<SchedulerService>.Instance.Tasks.Cast<AbstractSchedulePluginTask>().Select(task => task.TaskName).ToList(),
                "Failed GetAllTaskNames");
        }

        public ScheduleTasks GetAllTasks()
        {
            return Execute(() => Singleton<SchedulerService>.Instance.Tasks, "Failed GetAllTasks");
        }

        public IAppStatus GetAppStatus()
        {
            return Execute(() => ApplicationStatus.Instance.GetCurrentStatus(), "Fail to GetAppStatus");
        }

        public IAccountInfo GetCurrentAccountInfo()
        {
            // The as cast yields null, not a fault, when the account is null or does not implement
            // IAccountInfo.
            return Execute(() => Singleton<AccountInfoEngineService>.Instance.Account as IAccountInfo, "Fail to GetCurrentAccount");
        }

        public void ChangeAccount(Account account)
        {
            Execute(() => Singleton<ServiceSettingsEngine>.Instance.ChangeCurrentAccount(account), "Fail to ChangeAccount");
        }

        public String GetCurrentTaskName()
        {
            // Returns an empty string, not null, when the scheduler has no current task.
            return Execute(
                () => Singleton<SchedulerService>.Instance.CurrentTask != null
                           ? Singleton<SchedulerService>.Instance.CurrentTask.TaskName
                           : String.Empty,
                "Failed GetCurrentTaskName");
        }

        public String GetCurrentUserName()
        {
            // Returns the account's AccountTypeName; a null Account throws, and Execute turns that
            // into a fault.
            return Execute(
                () => Singleton<AccountInfoEngineService>.Instance.Account.AccountTypeName, "Fail to GetCurrentUserName");
        }

        public LogEvents GetLogEvents()
        {
            return Execute(() => LoggerService.Instance.GetItems(), "Failed GetLogEvents");
        }

        public ServerMAPIResources GetMapiResourcesLocal(String computerFolderFullPath, String localBackupRoot,
                                                         String localBackupZipFileName)
        {
            return
                Execute(
                    () =>
                    {
                        var res = new ServerMAPIResources(computerFolderFullPath, localBackupRoot, localBackupZipFileName);
                        // Refresh runs with the present service settings before the object is
                        // returned, so the caller never receives it unrefreshed.
                        res.Refresh(Singleton<ServiceSettingsEngine>.Instance.Settings);
                        return res;
                    },
                    "Failed GetMapiResourcesLocal");
        }

        public Version GetNewVersion()
        {
            return Execute(() => SoftwareUpdater.GetAvailableVersion(), "Failed GetNewVersion");
        }

        public AbstractSchedulePluginTask GetNextStartTask()
        {
            return Execute(() =>
                               {
                                   AbstractSchedulePluginTask task = null;

                                   // While tasks are not loaded the scheduler is not asked and
                                   // null is returned; otherwise the result is whatever
                                   // GetNextStartedTask writes to its out parameter.
                                   if (Singleton<SchedulerService>.Instance.IsTasksLoaded)
                                   {
                                       Singleton<SchedulerService>.Instance.Tasks.GetNextStartedTask(out task);
                                   }


                                   return task;
                               }, "Failed GetNextStartTask");
        }

        public ProgressData GetProgressData(Boolean current)
        {
            // The flag selects between the handler's current progress and its next progress; both
            // paths share one fault reason.
            return Execute(
                () =>
                current
                    ? Singleton<ProgressHandler>.Instance.GetCurrentProgress()
                    : Singleton<ProgressHandler>.Instance.GetNextProgress(), "Failed GetProgressData");
        }

        public ReportEvents GetReportEvents()
        {
            return Execute(() => ReporterService.Instance.GetItems(), "Failed GetReportEvents");
        }

        public ServiceSettings GetServiceSettings()
        {
            return Execute(() => Singleton<ServiceSettingsEngine>.Instance.GetSettings(), "Failed GetServiceSettings");
        }

        public void AddDestination(Account account)
        {
            Execute(() => DestinationSettingManager.AddDestination(account), "Failed to AddDestionation");
        }

        public void EditDestination(string guid, Account account)
        {
            Execute(() => DestinationSettingManager.EditDestination(guid, account), "Failed to EditDestination");
        }

        public void RemoveDestination(Account account)
        {
            Execute(() => DestinationSettingManager.RemoveDestination(account), "Failed to RemoveDestionation");
        }

        public AbstractSchedulePluginTask GetTaskByName(String name)
        {
            return
                Execute(
                    () => Singleton<SchedulerService>.Instance.Tasks.GetTask(name),
                    "Failed GetTaskByName");
        }

        public String GetTempDirectoryPath()
        {
            return Execute(() => SoftwareUpdater.TempDirectory, "Failed GetTempDirectoryPath");
        }

        public void InitEmailService(String language, Int32 timeout, String userName, String password, String url)
        {
            Execute(() => EMailService.InitService(language, timeout, userName, password, url), "Failed InitEmailService");
        }

        public Boolean IsAllTasksActive()
        {
            return Execute(() => Singleton<SchedulerService>.Instance.AllTaskActive, "Failed IsAllTasksActive");
        }

        /// <summary>
        /// Reads the flag directly without Execute, so an exception here is not turned into a
        /// RemoteServiceProxyFaultException.
        /// </summary>
        public Boolean IsTasksLoaded()
        {
            return Singleton<SchedulerService>.Instance.IsTasksLoaded;
        }

        public Boolean IsUpdateAvailable()
        {
            return Execute(() => SoftwareUpdater.IsUpdateAvailable(), "Failed IsUpdateAvailable");
        }

        public Boolean IsUpdateInProgress()
        {
            return Execute(() => SoftwareUpdater.IsUpdateInProgress, "Failed IsUpdateInProgress");
        }

        public Boolean IsUpdateSkipped()
        {
            return Execute(() => SoftwareUpdater.IsUpdateSkipped(), "Failed IsUpdateSkipped");
        }

        public void LogInformation(String message)
        {
            Execute(() => LoggerService.LogInformation(message), "Failed LogInformation");
        }

        public void LogWarningMessage(String message)
        {
            Execute(() => LoggerService.LogWarning(message), "Failed LogWarningMessage");
        }

        public void Ping()
        {
            Execute(() =>
                    {
                        // OperationContext.Current is set only while a WCF operation is executing,
                        // so this must stay inside the service call. The callback channel is
                        // viewed as an ICommunicationObject so that close events can be attached.
                        var comObj = OperationContext.Current.GetCallbackChannel<ICommunicationObject>();
                        // Both Faulted and Closed lead to SubscriberClosed, so a client whose
                        // connection breaks is handled the same way as one that closes it
                        // normally.
                        comObj.Faulted += RemoteServiceCallbacks.SubscriberClosed;
                        comObj.Closed += RemoteServiceCallbacks.SubscriberClosed;

                        RemoteServiceCallbacks.Subscribe(OperationContext.Current.GetCallbackChannel<IRemoteServiceCallbacks>());
                    }, "Failed to ping"
                );
        }

        public void RemoveLogEvent(LogEvent log)
        {
            Execute(() => LoggerService.Instance.RemoveLog(log), "Failed RemoveLogEvent");
        }

        public void RemoveReportEvent(ReportEvent report)
        {
            Execute(() => ReporterService.Instance.RemoveReport(report), "Failed RemoveReportEvent");
        }

        /// <summary>
        /// Makes the same scheduler call as DeleteTask; only the fault reason text differs.
        /// </summary>
        public void RemoveTask(String taskName)
        {
            Execute(() => Singleton<SchedulerService>.Instance.DeleteTask(taskName), "Failed RemoveTask");
        }

        public void ResetCounting(AbstractSchedulePluginTask task)
        {
            // A reset is done by starting a fresh size count for the task.
            Execute(() => Singleton<TaskSizeCounting>.Instance.StartCounting(task), "Failed ResetCounting");
        }

        public void ResetUsnJournalData(AbstractSchedulePluginTask task)
        {
            Execute(() =>
                    {
                        // Save runs after the reset, so the scheduler's stored state includes the
                        // change; if the reset throws, nothing is saved.
                        Singleton<SchedulerService>.Instance.ResetUsnJournalData(task);
                        Singleton<SchedulerService>.Instance.Save();
                    }, "Failed ResetUsnJournalData");
        }

        public void RestoreLocalFileVersionContent(LocalFileVersion version, String sourcePath, String sourceRoot,
                                                   String destinationPath)
        {
            Execute(() => BackupService.RestoreLocalFileVersionContent(version, sourcePath, sourceRoot, destinationPath),
                    "Failed RestoreLocalFileVersionContent");
        }

        public void SaveLogEvents()
        {
            Execute(() => LoggerService.Instance.Save(), "Failed SaveLogEvents");
        }

        public void SaveReportEvents()
        {
            Execute(() => ReporterService.Instance.Save(), "Failed SaveReportEvents");
        }

        public void SendEMail(String subject, String body)
        {
            Execute(() => EMailService.SendEmailThreaded(subject, body), "Failed SendEMail");
        }

        public void SendKeyByEmail(String userName, String serviceUrl)
        {
            Execute(() => EMailService.SendKeyByEmail(userName, serviceUrl), "Failed SendKeyByEmail");
        }

        public void SendPasswordByEmail(String userName, String serviceUrl)
        {
            Execute(() => EMailService.SendPasswordByEmail(userName, serviceUrl), "Failed SendPasswordByEmail");
        }

        public void SetEditingStatus(String taskName, Boolean editing)
        {
            Execute(() => Singleton<SchedulerService>.Instance.SetEditingStatus(taskName, editing), "Failed SetEditingStatus");
        }

        public void SetTaskStatus(String taskName, Boolean editing)
        {
            // Forwards to SetEditingStatus exactly as SetEditingStatus does, passing editing
            // through unchanged.
            Execute(() => Singleton<SchedulerService>.Instance.SetEditingStatus(taskName, editing), "Failed SetTaskStatus");
        }

        public void SkipUpdate(Version version)
        {
            Execute(() => SoftwareUpdater.SkipVersion(version), "Failed SkipUpdate");
        }

        public void StartAlterRetention(Business.ResourceModel.Resources resources, String computerName, Int32 retentionValue)
        {
            Execute(() => BackupService.StartAlterRetention(resources, computerName, retentionValue),
                    "Failed StartAlterRetention");
        }

        public void StartBackup(AbstractSchedulePluginTask task, String computerName)
        {
            Execute(() => BackupService.StartBackup(task, computerName), "Failed StartBackup");
        }

        public void StartBackupByName(String taskName)
        {
            Execute(() => BackupService.StartBackupByName(taskName), "Failed StartBackupByName");
        }

        public void StartDelete(Business.ResourceModel.Resources resources, String computerName, DeleteCriteria criteria)
        {
            Execute(() => BackupService.StartDelete(resources, computerName, criteria), "Failed StartDelete");
        }

        public void StartDeletePluginResources(PluginResourcesScopeDo pluginResourcesScope, String computerName,
                                               DeleteCriteria criteria,
                                               Int32 version)
        {
            Execute(() => BackupService.StartDeletePluginResources(pluginResourcesScope, computerName, criteria, version),
                    "Failed StartDeletePluginResources");
        }

        public void StartRestore(RestoreTask task, String computerName)
        {
            Execute(() =>
                    {
                        // Plugin initialization runs first on every restore request, before
                        // BackupService.StartRestore is reached; if it throws, the restore is not
                        // started.
                        BackupHelper.DoInitPlugins();
                        BackupService.StartRestore(task, computerName);
                    }, "Failed StartRestore");
        }

        public void StartUpdate()
        {
            Execute(() => SoftwareUpdater.StartUpdate(), "Failed StartUpdate");
        }

        public ChangePasswordResult TryChangePassword(String userName, String oldPassword, String newPassword)
        {
            return Execute(
                () =>
                {
                    var result = Singleton<CommunicationService>.Instance.TryChangePassword(userName, oldPassword, newPassword);

                    // Two results count as success here. In both, the new password is stored and
                    // the communication service is refreshed; any other result is returned without
                    // touching the stored password.
                    if (result == ChangePasswordResult.Success ||
                        result == ChangePasswordResult.PasswordWasChangedFileWasNotSaved)
                    {
                        Singleton<CommunicationService>.Instance.SetNewPassword(newPassword);
                        Singleton<CommunicationService>.Instance.RefreshService(true);
                    }
                    return result;
                }, "Failed TryChangePassword");
        }

        public Version GetServerVersion()
        {
            return Execute(() => Singleton<ServerService>.Instance.Version, "Failed GetServerVersion");
        }

        public string GetTestCompleteDataAsXml()
        {
            // Produces XML shaped like
            // <TestCompleteData><CurrentTask>…</CurrentTask><State>…</State><IsProcessing>true</IsProcessing><IsConnected>false</IsConnected></TestCompleteData>.
            // GetCurrentTaskName goes through its own Execute, so a failure there is wrapped
            // twice: the outer fault has reason "Failed GetTestCompleteDataAsXml" and detail
            // message "Failed GetCurrentTaskName".
            return Execute(
                () => new System.Xml.Linq.XElement("TestCompleteData",
                    new System.Xml.Linq.XElement("CurrentTask", GetCurrentTaskName()),
                    new System.Xml.Linq.XElement("State", BackupService.State),
                    new System.Xml.Linq.XElement("IsProcessing", BackupService.IsProcessing),
                    new System.Xml.Linq.XElement("IsConnected", ApplicationStatus.Instance.IsConnected)).ToString(),
                "Failed GetTestCompleteDataAsXml");
        }

        public String TryMapDrive(MapDriveInfo mapInfo)
        {
            // Not wrapped in Execute: exceptions from MapHelper are not converted into the typed
            // fault, and its string result is returned as is.
            return MapHelper.TryMapDrive(mapInfo);
        }

        public void UpdateServiceSettings(ServiceSettings settings)
        {
            Execute(
                () =>
                {
                    // Account info is refreshed only after UpdateSettings returns; if
                    // UpdateSettings throws, the refresh is skipped and the fault is raised.
                    Singleton<ServiceSettingsEngine>.Instance.UpdateSettings(settings);

                    Singleton<WebServiceChecker>.Instance.RefreshAccountInfo(true);
                }, "Failed UpdateServiceSettings");
        }

        #endregion

        /// <summary>
        /// Runs an action and converts any exception into
        /// FaultException&lt;RemoteServiceProxyFaultException&gt;. The exception message is logged
        /// on its own, then the reason text together with the full exception. The client receives
        /// only e.Message as the detail and message as the fault reason; for example, a failing
        /// DeleteTask yields the reason "Failed DeleteTask" with the scheduler's exception message
        /// as the detail.
        /// </summary>
        private void Execute(Action action, string message)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                DiagnosticsService.Instance.Log(e.Message);
                DiagnosticsService.Instance.Log(new object[] { message }, e);
                throw new FaultException<RemoteServiceProxyFaultException>(new RemoteServiceProxyFaultException(e.Message), message);
            }
        }


        /// <summary>
        /// Does the same conversion as the Action overload, for operations that return a value; on
        /// success the function's result is returned untouched.
        /// </summary>
        private TResult Execute<TResult>(Func<TResult> function, string message)
        {
            try
            {
                return function();
            }
            catch (Exception e)
            {
                DiagnosticsService.Instance.Log(e.Message);
                DiagnosticsService.Instance.Log(new object[] { message }, e);
                throw new FaultException<RemoteServiceProxyFaultException>(new RemoteServiceProxyFaultException(e.Message), message);
            }
        }
    }
}
