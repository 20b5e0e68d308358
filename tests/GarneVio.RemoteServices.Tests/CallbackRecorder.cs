/*
 * Implements the service's callback contract on the client by recording each notification in a
 * concurrent dictionary under the event's name. Tests then call WaitFor to poll for a name and
 * consume it. The CallbackBehavior lets callbacks arrive concurrently on any thread, with no
 * synchronization context, which is why the store is a ConcurrentDictionary. The question-style
 * callbacks return fixed answers: don't run an expired task, overwrite resources, and no shutdown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using GarneVio.Business.Backuper;
using GarneVio.Business.Common;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Client.Shared.Update;
using GarneVio.Entities;
using GarneVio.Entities.Settings;
using GarneVio.GarneVioWebService.GarneVioServiceReference;

namespace GarneVio.RemoteServices.Tests
{
    /// <summary>The client's side of the callback contract: it notes each callback by name, with its argument.</summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class CallbackRecorder : IRemoteServiceCallbacks
    {
        /// <summary>
        /// Only the latest value per name is kept, so a repeated callback overwrites the earlier
        /// one until it is consumed.
        /// </summary>
        public readonly ConcurrentDictionary<string, object> Received = new ConcurrentDictionary<string, object>();

        public object WaitFor(string name, int milliseconds = 20000)
        {
            object value;
            // TryRemove is tried before each check of the deadline, so an entry already present
            // returns at once, and reading it removes it. A later WaitFor for the same name needs
            // a new callback. On timeout the failed TryRemove leaves value null, after polling
            // every 50 ms; for example, the default 20000 ms allows about 400 polls.
            for (var end = DateTime.Now.AddMilliseconds(milliseconds); !Received.TryRemove(name, out value) && DateTime.Now < end;) Thread.Sleep(50);
            return value;
        }

        /// <summary>
        /// A null argument is stored as the name itself, so a callback that arrived with null is
        /// told apart from a timeout, which returns null.
        /// </summary>
        private void Note(string name, object value = null) { Received[name] = value ?? name; }

        public void RaiseAccountInfoChanged(IAccountInfo accountInfo) { Note("AccountInfoChanged", accountInfo); }
        public void RaiseAppStatusChanged(IAppStatus appStatus) { Note("AppStatusChanged", appStatus); }
        public void RaiseRebootRequired() { Note("RebootRequired"); }
        public void RaisePasswordByEmailSent() { Note("PasswordByEmailSent"); }
        public void RaiseKeyByEmailSent() { Note("KeyByEmailSent"); }
        public void RaiseLogQueueChanged() { Note("LogQueueChanged"); }
        public void RaiseClientMessageReceived(ClientMessage message) { Note("ClientMessageReceived", message); }
        public void RaiseReportAdded() { Note("ReportAdded"); }
        public void RaiseServiceSettingsChanged(ServiceSettings changed) { Note("ServiceSettingsChanged", changed); }
        public void RaiseUpdateAvailable(Version version) { Note("UpdateAvailable", version); }
        /// <summary>
        /// Only the status is kept; the byte counts are dropped.
        /// </summary>
        public void RaiseUpdateProcessChanged(UpdateStatus status, long downloadBytes, long length) { Note("UpdateProcessChanged", status); }
        public void RaiseUpdateNotificationOccurred(string message) { Note("UpdateNotificationOccurred", message); }
        public void RaiseUpdateErrorOccurred() { Note("UpdateErrorOccurred"); }
        public void RaiseTasksSaved() { Note("TasksSaved"); }
        public void RaiseTasksLoaded() { Note("TasksLoaded"); }
        public void RaiseTaskCounted(AbstractSchedulePluginTask task) { Note("TaskCounted", task); }
        /// <summary>
        /// Only the task name is kept; size and file count are dropped.
        /// </summary>
        public void RaiseTaskCounting(string taskName, long size, long filesCount) { Note("TaskCounting", taskName); }
        public void RaiseTestCompleteDataUpdated(Dictionary<string, object> data) { Note("TestCompleteDataUpdated", data); }
        public void RaiseBackupProcessStarted(object value) { Note("BackupProcessStarted", value); }
        public void RaiseBackupProcessFinished(object value) { Note("BackupProcessFinished", value); }
        public void RaiseBackupProgressUpdated(object value) { Note("BackupProgressUpdated", value); }
        public void RaiseRestoreProcessStarted(object value) { Note("RestoreProcessStarted", value); }
        public void RaiseRestoreProcessFinished(object value) { Note("RestoreProcessFinished", value); }
        public void RaiseRestoreProgressUpdated(object value) { Note("RestoreProgressUpdated", value); }
        public void RaiseDeleteProcessStarted(object value) { Note("DeleteProcessStarted", value); }
        public void RaiseDeleteProcessFinished(object value) { Note("DeleteProcessFinished", value); }
        public void RaiseDeleteProgressUpdated(object value) { Note("DeleteProgressUpdated", value); }
        /// <summary>
        /// Answers No, so an expired task is not run.
        /// </summary>
        public BackupRunAnswers GetRunExpiredTaskAnswer(string taskName) { return BackupRunAnswers.No; }
        /// <summary>
        /// Answers Overwrite with the flag set to true.
        /// </summary>
        public OverwriteState GetOverwriteResourceState(string fileName, ResourceFileType resourceFileType) { return new OverwriteState(OverwriteStatus.Overwrite, true); }
        /// <summary>
        /// Reports that no shutdown is needed.
        /// </summary>
        public bool IsShutdownNeeded() { return false; }
        public bool IsShutdownChecked() { return false; }
    }
}
