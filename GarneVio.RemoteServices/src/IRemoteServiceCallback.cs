/*
 * Defines the duplex WCF callback contract through which the service pushes notifications to a
 * connected client and asks that client questions, plus a matching set of .NET events for
 * client-side subscribers. Most operations are one-way notifications, and every one-way callback
 * has an event in IRemoteServiceEvents with the same parameter types. Four request-reply
 * operations have no event counterpart; they return the client's answer and declare
 * RemoteServiceProxyFaultException as a typed fault. The ServiceKnownType list on the callback
 * interface lets the serializer handle concrete types passed through object, interface or abstract
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Net;
using GarneVio.Business.ResourceModel;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Business.Backuper;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Common;
using GarneVio.Business.Reporter;
using GarneVio.Business.Scheduler;
using GarneVio.Business.Scheduler.Schedulers;
using GarneVio.Client.Shared.Update;
using GarneVio.DomainObjects.SchedultTasks;
using GarneVio.Entities;
using GarneVio.Entities.Progress;
using GarneVio.Entities.Settings;
using GarneVio.Plugins.Common.Implementation;
using GarneVio.Service.Business.Impl;
using System.ServiceModel;
using GarneVio.RemoteServices.Exceptions;

namespace GarneVio.RemoteServices
{
    /// <summary>
    /// Callback contract for WCF service.
    /// </summary>
    [ServiceKnownType(typeof(MonthlyScheduler))]
    [ServiceKnownType(typeof(MultipleDailyScheduler))]
    [ServiceKnownType(typeof(WeeklyScheduler))]
    [ServiceKnownType(typeof(OnceScheduler))]
    [ServiceKnownType(typeof(ScheduleTasks))]
    [ServiceKnownType(typeof(ClientExchangeStore))]
    [ServiceKnownType(typeof(ExchangePluginTaskDo))]
    [ServiceKnownType(typeof(ClientMAPIResource))]
    [ServiceKnownType(typeof(MapiPluginTaskDo))]
    [ServiceKnownType(typeof(ClientSQLDatabase))]
    [ServiceKnownType(typeof(ReportEvent))]
    [ServiceKnownType(typeof(ClientFolder))]
    [ServiceKnownType(typeof(ClientFile))]
    [ServiceKnownType(typeof(CustomDirectoryInfo))]
    [ServiceKnownType(typeof(CustomFileInfo))]
    [ServiceKnownType(typeof(SchedulePluginTask))]
    [ServiceKnownType(typeof(FileProgressText))]
    [ServiceKnownType(typeof(ApplicationStatus))]
    [ServiceKnownType(typeof(WebException))]
    [ServiceKnownType(typeof(FolderResource))]
    [ServiceKnownType(typeof(FileResource))]
    [ServiceKnownType(typeof(AccountInfoImpl))]
    public interface IRemoteServiceCallbacks
    {
        /// <summary>
        /// One-way operations return nothing and the service does not wait for the client to
        /// process them, so failures inside a client handler are not reported back to the caller.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RaiseAccountInfoChanged(IAccountInfo accountInfo);

        [OperationContract(IsOneWay = true)]
        void RaiseAppStatusChanged(IAppStatus appStatus);

        [OperationContract(IsOneWay = true)]
        void RaiseRebootRequired();

        [OperationContract(IsOneWay = true)]
        void RaisePasswordByEmailSent();

        [OperationContract(IsOneWay = true)]
        void RaiseKeyByEmailSent();

        [OperationContract(IsOneWay = true)]
        void RaiseLogQueueChanged();

        [OperationContract(IsOneWay = true)]
        void RaiseClientMessageReceived(ClientMessage message);

        [OperationContract(IsOneWay = true)]
        void RaiseReportAdded();

        [OperationContract(IsOneWay = true)]
        void RaiseServiceSettingsChanged(ServiceSettings changed);

        #region Update events

        [OperationContract(IsOneWay = true)]
        void RaiseUpdateAvailable(Version version);

        /// <summary>
        /// downloadBytes and length are passed as separate values rather than a ratio, leaving any
        /// percentage calculation to the receiver.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RaiseUpdateProcessChanged(UpdateStatus status, long downloadBytes, long length);

        [OperationContract(IsOneWay = true)]
        void RaiseUpdateNotificationOccurred(string message);

        [OperationContract(IsOneWay = true)]
        void RaiseUpdateErrorOccurred();

        #endregion

        #region Scheduler events

        [OperationContract(IsOneWay = true)]
        void RaiseTasksSaved();

        [OperationContract(IsOneWay = true)]
        void RaiseTasksLoaded();

        #endregion

        #region Dashboard callbacks

        /// <summary>
        /// The parameter is declared as the abstract task type, so the instance sent must be one of
        /// the registered known types, such as SchedulePluginTask, or serialization fails.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RaiseTaskCounted(AbstractSchedulePluginTask task);

        /// <summary>
        /// The task is identified by name only here, together with size and file count figures, in
        /// contrast to the full task object that RaiseTaskCounted sends.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RaiseTaskCounting(string taskName, long size, long filesCount);

        #endregion

        /// <summary>
        /// Values in the dictionary are typed as object, so each value must be a primitive or a
        /// registered known type to serialize.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RaiseTestCompleteDataUpdated(Dictionary<string, object> data);

        #region Operations callbacks
        /// <summary>
        /// The backup, restore and delete callbacks all take an untyped value, so whatever concrete
        /// type the service passes must appear in the ServiceKnownType list above.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RaiseBackupProcessStarted(object value);

        [OperationContract(IsOneWay = true)]
        void RaiseBackupProcessFinished(object value);

        [OperationContract(IsOneWay = true)]
        void RaiseBackupProgressUpdated(object value);

        [OperationContract(IsOneWay = true)]
        void RaiseRestoreProcessStarted(object value);

        [OperationContract(IsOneWay = true)]
        void RaiseRestoreProcessFinished(object value);

        [OperationContract(IsOneWay = true)]
        void RaiseRestoreProgressUpdated(object value);

        [OperationContract(IsOneWay = true)]
        void RaiseDeleteProcessStarted(object value);

        [OperationContract(IsOneWay = true)]
        void RaiseDeleteProcessFinished(object value);

        [OperationContract(IsOneWay = true)]
        void RaiseDeleteProgressUpdated(object value);

        /// <summary>
        /// A request-reply call: the service blocks until the client returns a BackupRunAnswers
        /// value or a RemoteServiceProxyFaultException fault arrives.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        BackupRunAnswers GetRunExpiredTaskAnswer(string taskName);

        /// <summary>
        /// Asks the client how to handle a resource that already exists, identified by file name
        /// and resource type, and waits for the OverwriteState reply.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        OverwriteState GetOverwriteResourceState(string fileName, ResourceFileType resourceFileType);

        #endregion

        /// <summary>
        /// Attribute order has no effect; like the other request-reply calls, this waits for the
        /// client's boolean answer.
        /// </summary>
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        [OperationContract]
        bool IsShutdownNeeded();

        /// <summary>
        /// Request-reply with a typed fault; unlike IsShutdownNeeded it is a separate query, and
        /// the contract imposes no call order between the two.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(RemoteServiceProxyFaultException))]
        bool IsShutdownChecked();
    }

    /// <summary>
    /// Object which represents remote service that can send events to the client.
    /// </summary>
    public interface IRemoteServiceEvents
    {
        #region Events

        /// <summary>
        /// Each event carries the same argument types as the callback of the same name without the
        /// Raise prefix, so handlers can be attached without any type conversion.
        /// </summary>
        event Action<IAccountInfo> AccountInfoChanged;
        event Action<IAppStatus> AppStatusChanged;
        event Action RebootRequired;
        event Action PasswordByEmailSent;
        event Action KeyByEmailSent;
        event Action LogQueueChanged;
        event Action<ClientMessage> ClientMessageReceived;
        event Action ReportAdded;
        event Action<ServiceSettings> ServiceSettingsChanged;

        event Action<Version> UpdateAvailable;
        /// <summary>
        /// Argument order follows RaiseUpdateProcessChanged: status, then downloaded bytes, then
        /// total length.
        /// </summary>
        event Action<UpdateStatus, long, long> UpdateProcessChanged;
        event Action<string> UpdateNotificationOccurred;
        event Action UpdateErrorOccurred;

        event Action TasksSaved;
        event Action TasksLoaded;

        event Action<AbstractSchedulePluginTask> TaskCounted;
        /// <summary>
        /// Arguments are task name, size and file count, in the order of RaiseTaskCounting.
        /// </summary>
        event Action<string, long, long> TaskCounting;

        event Action<Dictionary<string, object>> TestCompleteDataUpdated;

        /// <summary>
        /// Operation events pass the callback's untyped value through unchanged, so handlers must
        /// cast it to the concrete type they expect.
        /// </summary>
        event Action<object> BackupProcessStarted;
        event Action<object> BackupProcessFinished;
        event Action<object> BackupProgressUpdated;

        event Action<object> RestoreProcessStarted;
        event Action<object> RestoreProcessFinished;
        event Action<object> RestoreProgressUpdated;

        event Action<object> DeleteProcessStarted;
        event Action<object> DeleteProcessFinished;
        event Action<object> DeleteProgressUpdated;

        #endregion
    }
}
