using System;
using System.Collections.Generic;
using GarneVio.Business.Backuper;
using GarneVio.Business.Common;
using GarneVio.Business.Reporter;
using GarneVio.Business.RestoreTask;
using GarneVio.Business.Scheduler;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Client.Shared.Update;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Entities;
using GarneVio.Entities.Progress;
using GarneVio.Entities.Settings;

namespace GarneVio.RemoteServices
{
    public class RemoteServiceCallbacks : IRemoteServiceCallbacks, IDisposable
    {
        private static readonly HashSet<IRemoteServiceCallbacks> Subscribers = new HashSet<IRemoteServiceCallbacks>();
 
        public void RaiseAccountInfoChanged(IAccountInfo accountInfo)
        {
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                subscriber.RaiseAccountInfoChanged(accountInfo);
            }
        }

        public void RaiseAppStatusChanged(IAppStatus appStatus)
        {
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                subscriber.RaiseAppStatusChanged(appStatus);
            }
        }

        public void RaiseRebootRequired()
        {
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                subscriber.RaiseRebootRequired();
            }
        }

        public void RaisePasswordByEmailSent()
        {
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                subscriber.RaisePasswordByEmailSent();
            }
        }

        public void RaiseKeyByEmailSent()
        {
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                subscriber.RaiseKeyByEmailSent();
            }
        }

        public void RaiseLogQueueChanged()
        {
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                subscriber.RaiseLogQueueChanged();
            }
        }

        public void RaiseClientMessageReceived(ClientMessage message)
        {
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                subscriber.RaiseClientMessageReceived(message);
            }
        }

        public void RaiseReportAdded()
        {
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                subscriber.RaiseReportAdded();
            }
        }

        public void RaiseServiceSettingsChanged(ServiceSettings changed)
        {
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                subscriber.RaiseServiceSettingsChanged(changed);
            }
        }

        public void RaiseUpdateAvailable(Version version)
        {
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                subscriber.RaiseUpdateAvailable(version);
            }
        }

        public void RaiseUpdateProcessChanged(UpdateStatus status, long downloadBytes, long length)
        {
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                subscriber.RaiseUpdateProcessChanged(status, downloadBytes, length);
            }
        }

        public void RaiseUpdateNotificationOccurred(string message)
        {
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                subscriber.RaiseUpdateNotificationOccurred(message);
            }
        }

        public void RaiseUpdateErrorOccurred()
        {
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                subscriber.RaiseUpdateErrorOccurred();
            }
        }

        public void RaiseTasksSaved()
        {
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                subscriber.RaiseTasksSaved();
            }
        }

        public void RaiseTasksLoaded()
        {
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                subscriber.RaiseTasksLoaded();
            }
        }

        public void RaiseTaskCounted(AbstractSchedulePluginTask task)
        {
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                subscriber.RaiseTaskCounted(task);
            }
        }

        public void RaiseTaskCounting(string taskName, long size, long filesCount)
        {
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                subscriber.RaiseTaskCounting(taskName, size, filesCount);
            }
        }

        public void RaiseTestCompleteDataUpdated(Dictionary<string, object> data)
        {
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                subscriber.RaiseTestCompleteDataUpdated(data);
            }
        }

        public void RaiseBackupProcessStarted(object value)
        {
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                subscriber.RaiseBackupProcessStarted(value);
            }
        }

        public void RaiseBackupProcessFinished(object value)
        {
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                subscriber.RaiseBackupProcessFinished(value);
            }
        }

        public void RaiseBackupProgressUpdated(object value)
        {
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                subscriber.RaiseBackupProgressUpdated(value);
            }
        }

        public void RaiseRestoreProcessStarted(object value)
        {
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                subscriber.RaiseRestoreProcessStarted(value);
            }
        }

        public void RaiseRestoreProcessFinished(object value)
        {
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                subscriber.RaiseRestoreProcessFinished(value);
            }
        }

        public void RaiseRestoreProgressUpdated(object value)
        {
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                subscriber.RaiseRestoreProgressUpdated(value);
            }
        }

        public void RaiseDeleteProcessStarted(object value)
        {
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                subscriber.RaiseDeleteProcessStarted(value);
            }
        }

        public void RaiseDeleteProcessFinished(object value)
        {
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                subscriber.RaiseDeleteProcessFinished(value);
            }
        }

        public void RaiseDeleteProgressUpdated(object value)
        {
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                subscriber.RaiseDeleteProgressUpdated(value);
            }
        }

        public BackupRunAnswers GetRunExpiredTaskAnswer(string taskName)
        {
            BackupRunAnswers result = default(BackupRunAnswers);
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                result = subscriber.GetRunExpiredTaskAnswer(taskName);
            }
            return result;
        }

        public OverwriteState GetOverwriteResourceState(string fileName, ResourceFileType resourceFileType)
        {
            OverwriteState state = default(OverwriteState);
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                state = subscriber.GetOverwriteResourceState(fileName, resourceFileType);
            }
            return state;
        }

        public bool IsShutdownNeeded()
        {
            bool result = false;
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                result = subscriber.IsShutdownNeeded();
            }
            
            return result;
        }

        public bool IsShutdownChecked()
        {
            bool result = false;
            foreach (IRemoteServiceCallbacks subscriber in Subscribers)
            {
                result = subscriber.IsShutdownChecked();
            }

            return result;
        }

        #region Static Methods

        public static void Subscribe(IRemoteServiceCallbacks subscriber)
        {
            lock (Subscribers)
            {
                Subscribers.Add(subscriber);
            }
        }

        public static void Unsubscribe(IRemoteServiceCallbacks subscriber)
        {
            lock (Subscribers)
            {
                Subscribers.Remove(subscriber);
            }
        }

        public static void SubscriberClosed(object sender, EventArgs e)
        {
            IRemoteServiceCallbacks subscriber = sender as IRemoteServiceCallbacks;
            Unsubscribe(subscriber);
        }

        #endregion

        public void Dispose()
        {
            foreach (IRemoteServiceCallbacks subscriber in new List<IRemoteServiceCallbacks>(Subscribers))
            {
                Unsubscribe(subscriber);
            }
        }
    }
}
