/*
 * Defines the session-based WCF contract through which a client drives the service. Its operations
 * cover backup plugins and their nodes, destinations and accounts, backup, restore, delete and
 * retention jobs, logs, reports, progress and settings, updates, scheduled tasks and MAPI
 * resources. Each call goes from client to service, and the service pushes notifications back over
 * the IRemoteServiceCallbacks contract named as the callback, so the binding must be duplex and
 * able to hold a session. Arguments and results cross the channel serialized, so each side works
 * on its own copy. Any concrete runtime type behind an abstract, interface or object-typed member
 * must be in the known-type list.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.ServiceModel;
using GarneVio.Business.BackupPluginTasks.ExchangeVss;
using GarneVio.Business.BackupPluginTasks.File;
using GarneVio.Business.BackupPluginTasks.Sql;
using GarneVio.Business.BackupPluginTasks.SystemState;
using GarneVio.Business.Backuper;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.LocalTransfer;
using GarneVio.Business.Reporter;
using GarneVio.Business.RestoreTask;
using GarneVio.Business.ResourceModel;
using GarneVio.Business.Scheduler;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Business.Scheduler.Schedulers;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.DomainObjects.Plugins;
using GarneVio.DomainObjects.Resources;
using GarneVio.DomainObjects.ScheduleTime;
using GarneVio.DomainObjects.ScheduleTime.Base;
using GarneVio.DomainObjects.SchedultTasks;
using GarneVio.Entities;
using GarneVio.Entities.Progress;
using GarneVio.Entities.Settings;
using GarneVio.KnownObjects;
using GarneVio.Plugins.Common.Implementation;
using GarneVio.Plugins.MAPI;
using GarneVio.RemoteServices.DataTransferObjects;
using GarneVio.RemoteServices.Exceptions;
using GarneVio.Service.Business.Impl;
using GarneVio.Service.Communication;

namespace GarneVio.RemoteServices
{
    // SessionMode.Required makes WCF reject a binding that cannot keep a session, and the callback
    // contract gives each client session its own channel back. The ServiceKnownType list tells the
    // data contract serializer which concrete types it may meet where the declared type is
    // abstract or an interface, such as AbstractSchedulePluginTask, IAccountInfo or IAppStatus. An
    // instance whose type is neither listed nor otherwise known fails to serialize, so a new task,
    // scheduler or resource type needs an entry here.
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IRemoteServiceCallbacks))]
    [ServiceKnownType(typeof(TimeDo))]
    [ServiceKnownType(typeof(OnceSchedulerDo))]
    [ServiceKnownType(typeof(StartTimeSchedulerDo))]
    [ServiceKnownType(typeof(BaseSchedulerDo))]
    [ServiceKnownType(typeof(MonthlyScheduler))]
    [ServiceKnownType(typeof(MonthlySchedulerDo))] 
    [ServiceKnownType(typeof(OnceScheduler))]
    [ServiceKnownType(typeof(WeeklyScheduler))]
    [ServiceKnownType(typeof(WeeklySchedulerDo))]
    [ServiceKnownType(typeof(MultipleDailyScheduler))]
    [ServiceKnownType(typeof(MultipleDailySchedulerDo))]
    [ServiceKnownType(typeof(AccountInfoImpl))]
    [ServiceKnownType(typeof(ApplicationStatus))]
    [ServiceKnownType(typeof(FileProgressText))]
    [ServiceKnownType(typeof(FolderResource))]
    [ServiceKnownType(typeof(ResourceDo))]
    [ServiceKnownType(typeof(FileResource))]
    [ServiceKnownType(typeof(CustomDirectoryInfo))]
    [ServiceKnownType(typeof(CustomFileInfo))]
    [ServiceKnownType(typeof(MapiResourceDo))]
    [ServiceKnownType(typeof(LocalFileVersion))]
    [ServiceKnownType(typeof(ClientExchangeStore))]
    [ServiceKnownType(typeof(ClientFile))]
    [ServiceKnownType(typeof(ClientFolder))]
    [ServiceKnownType(typeof(ClientMAPIResource))]
    [ServiceKnownType(typeof(ClientSQLDatabase))]
    [ServiceKnownType(typeof(VERSION))]
    [ServiceKnownType(typeof(ReportEvent))]
    [ServiceKnownType(typeof(CommonPluginTask))]
    [ServiceKnownType(typeof(SchedulePluginTask))]
    [ServiceKnownType(typeof(NtSystemStatePluginTask))]
    [ServiceKnownType(typeof(FilePluginTask))]
    [ServiceKnownType(typeof(SqlPluginTask))]
    [ServiceKnownType(typeof(ExchangePluginTaskDo))]
    [ServiceKnownType(typeof(MapiPluginTaskDo))]
    [ServiceKnownType(typeof(ExchangeVssPluginTask))]
    [ServiceKnownType(typeof(ScheduleTasks))]
    [ServiceKnownType(typeof(WebException))]
    [ServiceKnownType(typeof(CommunicationException))]
    public interface IRemoteService
    {
        #region Proxy

        // Ping carries no data in either direction, so a caller can use it to check that the
        // channel and session still work. A fault declared as RemoteServiceProxyFaultException
        // reaches the client as a typed fault.
        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void Ping();

        #endregion

        #region Backup Business Methods

        // This operation, GetChildNodes, ChangeAccount and SendEMail declare no FaultContract, so
        // RemoteServiceProxyFaultException is not part of their contract, and a client cannot
        // catch it from them as a typed fault.
        [OperationContract]
        List<BackupPluginTransferObject> GetBackupPluginList();

        // The plugin object obtained from GetBackupPluginList is sent back together with a path,
        // and the result is a list of nodes for that plugin and path, one call per path.
        [OperationContract]
        List<NodeTransferObject> GetChildNodes(BackupPluginTransferObject pluginType, string path);

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void AddDestination(Account account);

        // Unlike AddDestination and RemoveDestination, which send only the account, this call also
        // sends a separate string guid.
        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void EditDestination(string guid, Account account);

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void RemoveDestination(Account account);

        // The result is declared as an interface, so the object the service returns must be of a
        // type the serializer knows, such as the listed AccountInfoImpl, or the reply cannot be
        // written.
        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        IAccountInfo GetCurrentAccountInfo();

        [OperationContract]
        void ChangeAccount(Account account);

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        string GetCurrentUserName();

        // IAppStatus is interface-typed as well; the concrete object returned must be one of the
        // contract's known types.
        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        IAppStatus GetAppStatus();

        // The task is serialized by value, so its runtime type must be one of the registered
        // plugin task types. Changes the service makes to its copy are not seen through the
        // caller's object.
        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void StartBackup(AbstractSchedulePluginTask task, string computerName);

        // Only the task name crosses the channel here, whereas StartBackup sends a whole task
        // object plus a computer name.
        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void StartBackupByName(string taskName);

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void StartRestore(RestoreTask task, string computerName);

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void StartDelete(Business.ResourceModel.Resources resources, string computerName, DeleteCriteria criteria);

        // Unlike StartDelete, this takes a PluginResourcesScopeDo and an int version instead of a
        // resource set, together with the same computer name and DeleteCriteria.
        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void StartDeletePluginResources(PluginResourcesScopeDo pluginResourcesScope, string computerName, DeleteCriteria criteria, int version);

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void StartAlterRetention(Business.ResourceModel.Resources resources, string computerName, int retentionValue);

        // The call carries only a BackuperCancelReason and no job or task identifier.
        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void CancelProcess(BackuperCancelReason reason);

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        string DownloadFileVersionContent(FileVersion version);

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void RestoreLocalFileVersionContent(LocalFileVersion version, string sourcePath, string sourceRoot, string destinationPath);

        // The outcome comes back as a ChangePasswordResult value, so a caller must inspect the
        // result and not rely only on the declared fault.
        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        ChangePasswordResult TryChangePassword(string userName, string oldPassword, string newPassword);

        #endregion

        #region Common Business Methods

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        Version GetServerVersion();

        // InitEmailService takes the language, an int timeout, credentials and a URL in one call.
        // SendPasswordByEmail and SendKeyByEmail each take a user name and a service URL.
        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void InitEmailService(string language, int timeout, string userName, string password, string url);

        // The callback contract has matching RaisePasswordByEmailSent and RaiseKeyByEmailSent
        // notifications.
        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void SendPasswordByEmail(string userName, string serviceUrl);

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void SendKeyByEmail(string userName, string serviceUrl);

        [OperationContract]
        void SendEMail(string subject, string body);

        // Log events and report events share the same shape: a get that returns the collection, a
        // remove that sends one entry back as an argument, and a save with no arguments. The
        // callback contract carries RaiseLogQueueChanged and RaiseReportAdded.
        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        LogEvents GetLogEvents();

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void RemoveLogEvent(LogEvent log);

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void SaveLogEvents();

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void LogInformation(string message);

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void LogWarningMessage(string message);

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        string TryMapDrive(MapDriveInfo mapInfo);

        // The bool argument is the only input; it is passed straight to the service's choice of
        // which progress data to return.
        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        ProgressData GetProgressData(bool current);

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        ReportEvents GetReportEvents();

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void RemoveReportEvent(ReportEvent report);

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void SaveReportEvents();

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        ServiceSettings GetServiceSettings();

        // The callback contract carries RaiseServiceSettingsChanged with a ServiceSettings
        // argument.
        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void UpdateServiceSettings(ServiceSettings settings);

        #endregion

        #region Update Business Methods

        // The update operations take at most a Version. The callback contract has
        // RaiseUpdateAvailable, RaiseUpdateProcessChanged with a status, downloaded bytes and
        // total length, RaiseUpdateNotificationOccurred and RaiseUpdateErrorOccurred.
        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void StartUpdate();

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void SkipUpdate(Version version);

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        Version GetNewVersion();

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        string GetTempDirectoryPath();

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        bool IsUpdateSkipped();

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        bool IsUpdateAvailable();

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        bool IsUpdateInProgress();

        #endregion

        #region Scheduler Business Methods

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        string CreateNewTaskName();

        // The task object and originalTaskName are sent as separate values, so the name inside the
        // task and the name passed here need not be the same.
        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void AddOrUpdatePluginTask(AbstractSchedulePluginTask task, string originalTaskName);

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void RemoveTask(string taskName);

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        string GetCurrentTaskName();

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        AbstractSchedulePluginTask GetTaskByName(string name);

        // Like GetTaskByName, the result is typed as AbstractSchedulePluginTask, so the returned
        // concrete task must be a registered known type.
        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        AbstractSchedulePluginTask GetNextStartTask();

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        ScheduleTasks GetAllTasks();

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        List<string> GetAllTaskNames();

        // SetTaskStatus and SetEditingStatus have identical signatures, a task name and a bool
        // named editing.
        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void SetTaskStatus(string taskName, bool editing);

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void DeleteTask(string taskName);

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void SetEditingStatus(string taskName, bool editing);

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        bool IsAllTasksActive();

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        bool IsTasksLoaded();

        // The callback contract reports counting through RaiseTaskCounting, with a task name, size
        // and file count, and RaiseTaskCounted, with the task object.
        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void ResetCounting(AbstractSchedulePluginTask task);

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        void ResetUsnJournalData(AbstractSchedulePluginTask task);

        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        string GetTestCompleteDataAsXml();

        #endregion

        #region Mapi requests

        // All three arguments are plain path and file name strings; the result comes back as a
        // ServerMAPIResources object.
        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        ServerMAPIResources GetMapiResourcesLocal(string computerFolderFullPath, string localBackupRoot, string localBackupZipFileName);

        #endregion
    }
}
