/*
 * Forwards the service's business-layer events to the connected client. Each event goes through
 * Raise, which calls the matching method on the static Callbacks object and logs, rather than
 * throws, any failure. InitSubscribes runs once during startup, after settings are loaded. Three
 * of its subscriptions are removed again by UnsubscribeLoggingAndReporting when the service stops;
 * the rest stay attached. The three BackupService handlers point the other way: they let a running
 * backup ask the client for overwrite and shutdown decisions.
 */
using System;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Reporter;
using GarneVio.Business.Scheduler;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Entities.Settings;
using GarneVio.Logging;
using GarneVio.RemoteServices;
using GarneVio.Service.Business;
using GarneVio.Service.Business.Progress;
using GarneVio.Service.Communication;

namespace GarneVio.Service
{
    public partial class GarneVioClientService
    {
        private static void InitSubscribes()
        {
            SubscribeSettings();
            // This is an assignment, not +=, so it replaces any status handler set earlier.
            ApplicationStatus.Instance.OnApplicationStatusChanged = OnApplicationStatusChanged;
            ProgressHandler.Instance.Subscribe();

            // These three use named methods rather than lambdas, so UnsubscribeLoggingAndReporting
            // can remove the same delegates with -=.
            WebServiceChecker.SendMessage += OnClientMessage;
            LoggerService.LogsQueueChanged += OnLogsQueueChanged;
            ReporterService.Instance.ReportAddedHandler += OnReportAdded;

            // Each lambda passes the event's own arguments straight through to the matching client
            // method.
            EMailService.PasswordByEMailSent += () => Raise(c => c.RaisePasswordByEmailSent());
            EMailService.KeyByEMailSent += () => Raise(c => c.RaiseKeyByEmailSent());
            RestoreEngine.RebootRequired += () => Raise(c => c.RaiseRebootRequired());
            SchedulerService.Instance.TasksLoaded += (s, e) => Raise(c => c.RaiseTasksLoaded());
            SchedulerService.Instance.TasksSaved += (s, e) => Raise(c => c.RaiseTasksSaved());
            TaskSizeCounting.Instance.TaskCountingFinished += task => Raise(c => c.RaiseTaskCounted(task));
            TaskSizeCounting.Instance.TaskCounting += (name, size, count) => Raise(c => c.RaiseTaskCounting(name, size, count));
            SoftwareUpdater.Instance.UpdateAvailable += version => Raise(c => c.RaiseUpdateAvailable(version));
            SoftwareUpdater.Instance.UpdateProcessChanged += (status, bytes, length) => Raise(c => c.RaiseUpdateProcessChanged(status, bytes, length));
            SoftwareUpdater.Instance.UpdateErrorOccurred += () => Raise(c => c.RaiseUpdateErrorOccurred());

            // Unlike the forwarding above, these return the client's answer to the backup. They
            // call Callbacks directly rather than through Raise, so an exception from the client
            // reaches the calling code in BackupService.
            BackupService.Instance.SelectOverwriteStateByUserHandler += (file, type) => Callbacks.GetOverwriteResourceState(file, type);
            BackupService.Instance.AskShutdownNecessaryHandler += () => Callbacks.IsShutdownNeeded();
            BackupService.Instance.IsShutdownNecessaryHandler += () => Callbacks.IsShutdownChecked();
        }

        private static void UnsubscribeLoggingAndReporting()
        {
            WebServiceChecker.SendMessage -= OnClientMessage;
            LoggerService.LogsQueueChanged -= OnLogsQueueChanged;
            ReporterService.Instance.ReportAddedHandler -= OnReportAdded;
        }

        private static void OnClientMessage(GarneVio.GarneVioWebService.GarneVioServiceReference.ClientMessage message)
        {
            Raise(c => c.RaiseClientMessageReceived(message));
        }

        private static void OnLogsQueueChanged()
        {
            Raise(c => c.RaiseLogQueueChanged());
        }

        private static void OnReportAdded()
        {
            Raise(c => c.RaiseReportAdded());
        }

        private static void Raise(Action<IRemoteServiceCallbacks> raise)
        {
            try
            {
                // When no callbacks object is set, the event is dropped.
                if (Callbacks != null)
                    raise(Callbacks);
            }
            catch (Exception e)
            {
                // Failures are only logged as warnings, so a broken client connection does not
                // interrupt the business code that raised the event.
                DiagnosticsService.Instance.Log(DiagnosticLevel.Warning, "Client callback failed: " + e.Message);
            }
        }
    }
}
