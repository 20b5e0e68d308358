/*
 * Relays every IRemoteServiceCallbacks call to all registered subscribers, which are held in one
 * static set shared by every instance of the class. Subscribe and Unsubscribe change that set
 * under a lock on the set itself. Each broadcast copies the set under the same lock and then calls
 * the subscribers outside it. Notification methods pass their arguments unchanged to each
 * subscriber. The question methods ask every subscriber and return the answer of the last one
 * asked, or a default value when none is registered. Dispose and the SubscriberClosed handler take
 * subscribers out of the set.
 */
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
        /// <summary>
        /// The set is a HashSet, so a subscriber registered twice is stored once and gets each
        /// broadcast once. It also serves as the lock object for all access.
        /// </summary>
        private static readonly HashSet<IRemoteServiceCallbacks> Subscribers = new HashSet<IRemoteServiceCallbacks>();

        /// <summary>
        /// The copy is made under the lock so the loops walk a list no other thread changes. A
        /// Subscribe or Unsubscribe during a broadcast, even from inside a subscriber's callback,
        /// neither breaks the enumeration nor waits on a lock held while subscribers run. A
        /// subscriber removed after the copy is taken still gets that one broadcast.
        /// </summary>
        private static List<IRemoteServiceCallbacks> GetSubscribersSnapshot()
        {
            lock (Subscribers)
            {
                return new List<IRemoteServiceCallbacks>(Subscribers);
            }
        }
 
        /// <summary>
        /// Subscribers are called one after another on the calling thread, in the HashSet's
        /// enumeration order, which is not defined. An exception thrown by a subscriber leaves the
        /// loop, so subscribers later in the copy do not receive that call.
        /// </summary>
        public void RaiseAccountInfoChanged(IAccountInfo accountInfo)
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                subscriber.RaiseAccountInfoChanged(accountInfo);
            }
        }

        public void RaiseAppStatusChanged(IAppStatus appStatus)
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                subscriber.RaiseAppStatusChanged(appStatus);
            }
        }

        public void RaiseRebootRequired()
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                subscriber.RaiseRebootRequired();
            }
        }

        public void RaisePasswordByEmailSent()
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                subscriber.RaisePasswordByEmailSent();
            }
        }

        public void RaiseKeyByEmailSent()
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                subscriber.RaiseKeyByEmailSent();
            }
        }

        public void RaiseLogQueueChanged()
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                subscriber.RaiseLogQueueChanged();
            }
        }

        public void RaiseClientMessageReceived(ClientMessage message)
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                subscriber.RaiseClientMessageReceived(message);
            }
        }

        public void RaiseReportAdded()
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                subscriber.RaiseReportAdded();
            }
        }

        public void RaiseServiceSettingsChanged(ServiceSettings changed)
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                subscriber.RaiseServiceSettingsChanged(changed);
            }
        }

        public void RaiseUpdateAvailable(Version version)
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                subscriber.RaiseUpdateAvailable(version);
            }
        }

        /// <summary>
        /// The three values go to each subscriber exactly as given; for example, a status with 512
        /// downloaded bytes of a 2048 length reaches every subscriber as those same numbers.
        /// </summary>
        public void RaiseUpdateProcessChanged(UpdateStatus status, long downloadBytes, long length)
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                subscriber.RaiseUpdateProcessChanged(status, downloadBytes, length);
            }
        }

        public void RaiseUpdateNotificationOccurred(string message)
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                subscriber.RaiseUpdateNotificationOccurred(message);
            }
        }

        public void RaiseUpdateErrorOccurred()
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                subscriber.RaiseUpdateErrorOccurred();
            }
        }

        public void RaiseTasksSaved()
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                subscriber.RaiseTasksSaved();
            }
        }

        public void RaiseTasksLoaded()
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                subscriber.RaiseTasksLoaded();
            }
        }

        public void RaiseTaskCounted(AbstractSchedulePluginTask task)
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                subscriber.RaiseTaskCounted(task);
            }
        }

        public void RaiseTaskCounting(string taskName, long size, long filesCount)
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                subscriber.RaiseTaskCounting(taskName, size, filesCount);
            }
        }

        public void RaiseTestCompleteDataUpdated(Dictionary<string, object> data)
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                subscriber.RaiseTestCompleteDataUpdated(data);
            }
        }

        public void RaiseBackupProcessStarted(object value)
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                subscriber.RaiseBackupProcessStarted(value);
            }
        }

        public void RaiseBackupProcessFinished(object value)
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                subscriber.RaiseBackupProcessFinished(value);
            }
        }

        public void RaiseBackupProgressUpdated(object value)
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                subscriber.RaiseBackupProgressUpdated(value);
            }
        }

        public void RaiseRestoreProcessStarted(object value)
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                subscriber.RaiseRestoreProcessStarted(value);
            }
        }

        public void RaiseRestoreProcessFinished(object value)
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                subscriber.RaiseRestoreProcessFinished(value);
            }
        }

        public void RaiseRestoreProgressUpdated(object value)
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                subscriber.RaiseRestoreProgressUpdated(value);
            }
        }

        public void RaiseDeleteProcessStarted(object value)
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                subscriber.RaiseDeleteProcessStarted(value);
            }
        }

        public void RaiseDeleteProcessFinished(object value)
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                subscriber.RaiseDeleteProcessFinished(value);
            }
        }

        public void RaiseDeleteProgressUpdated(object value)
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                subscriber.RaiseDeleteProgressUpdated(value);
            }
        }

        public BackupRunAnswers GetRunExpiredTaskAnswer(string taskName)
        {
            // Every subscriber is asked and result is overwritten each time, so only the last
            // answer survives. With no subscribers the method returns default(BackupRunAnswers).
            // Because HashSet order is not defined, which subscriber's answer wins is not fixed
            // when several are registered.
            BackupRunAnswers result = default(BackupRunAnswers);
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                result = subscriber.GetRunExpiredTaskAnswer(taskName);
            }
            return result;
        }

        public OverwriteState GetOverwriteResourceState(string fileName, ResourceFileType resourceFileType)
        {
            // This follows the same last-answer rule as GetRunExpiredTaskAnswer; with no
            // subscribers it returns default(OverwriteState).
            OverwriteState state = default(OverwriteState);
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                state = subscriber.GetOverwriteResourceState(fileName, resourceFileType);
            }
            return state;
        }

        public bool IsShutdownNeeded()
        {
            // If two subscribers answer true and then false in enumeration order, the result is
            // false, and with no subscribers it is false as well. One subscriber returning true is
            // therefore not enough unless it is the last one asked.
            bool result = false;
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                result = subscriber.IsShutdownNeeded();
            }
            
            return result;
        }

        public bool IsShutdownChecked()
        {
            // This uses the same last-answer rule as IsShutdownNeeded and returns false when
            // nobody is subscribed.
            bool result = false;
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                result = subscriber.IsShutdownChecked();
            }

            return result;
        }

        #region Static Methods

        public static void Subscribe(IRemoteServiceCallbacks subscriber)
        {
            // HashSet.Add leaves the set unchanged when an equal subscriber is already present, so
            // repeated subscription is harmless.
            lock (Subscribers)
            {
                Subscribers.Add(subscriber);
            }
        }

        public static void Unsubscribe(IRemoteServiceCallbacks subscriber)
        {
            // Removing a subscriber that is not in the set does nothing.
            lock (Subscribers)
            {
                Subscribers.Remove(subscriber);
            }
        }

        /// <summary>
        /// The signature matches EventHandler, so this can be attached to an event whose sender is
        /// the subscriber itself. If sender does not implement IRemoteServiceCallbacks, the as cast
        /// yields null, and removing null changes nothing unless null was added.
        /// </summary>
        public static void SubscriberClosed(object sender, EventArgs e)
        {
            IRemoteServiceCallbacks subscriber = sender as IRemoteServiceCallbacks;
            Unsubscribe(subscriber);
        }

        #endregion

        /// <summary>
        /// Because the set is static, disposing any one instance removes the subscribers of every
        /// instance. Only subscribers present when the snapshot is taken are removed, so one added
        /// meanwhile stays registered. Each removal takes the lock separately.
        /// </summary>
        public void Dispose()
        {
            foreach (IRemoteServiceCallbacks subscriber in GetSubscribersSnapshot())
            {
                Unsubscribe(subscriber);
            }
        }
    }
}
