/*
 * Polls the remote service for progress data every 100 ms on a thread-pool timer while an action
 * runs. Each result is pushed into all detail views and the progress observer. StartUpdating and
 * StopUpdating create and dispose the timer under one lock. Each tick takes a second lock with
 * TryEnter, so a tick that finds the previous one still running is skipped. SetProgress batches
 * the view updates, and the CurrentProgressData setter decides what each view and the observer
 * receive.
 */
namespace GarneVio.Client.Wpf.Views.Details
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.Timers;

    using GarneVio.Business.Helpers;
    using GarneVio.Business.Unity;
    using GarneVio.Client.Facade;
    using GarneVio.Diagnostics.Interfaces;
    using GarneVio.Entities;
    using GarneVio.Entities.Progress;
    using GarneVio.KnownObjects.Framework;
    using GarneVio.RemoteServices;
    using GarneVio.RemoteServices.Exceptions;

    using Microsoft.Practices.Unity;

    using Timer = System.Threading.Timer;

    #endregion Using Directives

    internal class ProgressUpdaterThread
    {
        /// <summary>
        /// Timer period in milliseconds; the first tick is due immediately.
        /// </summary>
        private const int UpdatePeriod = 100;

        private readonly IList<IDetailsView> views;

        private readonly object syncObject = new object();

        private readonly object callbackSyncObject = new object();

        private ActionType actionType;

        private Timer processProgressTimer;

        /// <summary>
        /// Passed to the first poll after each start. It stays true until a poll request succeeds,
        /// so a failed first request is retried with true on the next tick.
        /// </summary>
        private bool isFirstCall;

        /// <summary>
        /// Throws ArgumentNullException for a null view list or observer. The list is the one the
        /// presenter holds.
        /// </summary>
        public ProgressUpdaterThread(IList<IDetailsView> views, IProgressObserver observer)
        {
            if (views == null)
            {
                throw new ArgumentNullException("views");
            }
            if (observer == null)
            {
                throw new ArgumentNullException("observer");
            }
            this.views = views;
            Observer = observer;
        }

        private IProgressObserver Observer { get; set; }

        /// <summary>
        /// Write-only. The text sent to the observer is the file name when one is given, else the
        /// folder name, else empty. For example, folder Docs with file a.txt reports a.txt, and
        /// folder Docs with an empty file name reports Docs.
        /// </summary>
        private ProgressData CurrentProgressData
        {
            set
            {
                string text = string.Empty;

                if (value.Folder != null)
                {
                    foreach (var detailsView in views)
                    {
                        detailsView.FolderProgressText = value.Folder;
                    }

                    text = value.Folder.Name;

                    if (value.Folder.State == "BACKUP_PERFORM_TASK")
                    {
                        Observer.UpdateOperationTaskName(value.Folder.Name);
                    }
                }

                if ((value.File != null) && !string.IsNullOrEmpty(value.File.Name))
                {
                    // For a new file, the file progress is zeroed before the new file text is set.
                    if (value.File.Action == SharedAction.NEW_FILE)
                    {
                        foreach (var detailsView in views)
                        {
                            detailsView.ZeroizeFileProgress();
                        }
                    }

                    foreach (var detailsView in views)
                    {
                        detailsView.FileProgressText = value.File;
                    }

                    text = value.File.Name;
                }

                if (value.Progress != null)
                {
                    foreach (var detailsView in views)
                    {
                        detailsView.ShowSizeProgress(value.Progress, actionType);
                    }

                    // The calculator is resolved from the Unity container on every update that
                    // carries size progress.
                    var progressCalc = Microsoft.Practices.Unity.UnityContainerExtensions.Resolve<IProgressCalcucator>(Singleton<GarneVio.Business.Unity.Unity>.Instance.Container);
                    var percent = progressCalc.GetTotalProgressPercentage(value.Progress, actionType);

                    Observer.UpdateOperationPercent(percent);
                }

                // Called on every update, even when the text is empty.
                Observer.UpdateOperationFileName(text);
            }
        }

        public void StartUpdating(ActionType theActionType)
        {
            lock (syncObject)
            {
                // While a timer exists, a second start is ignored, including its action type.
                // Callers stop first to switch actions.
                if (processProgressTimer == null)
                {
                    actionType = theActionType;
                    isFirstCall = true;
                    processProgressTimer = new Timer(ProcessProgressTimerCallback, null, 0, UpdatePeriod);
                }
            }
        }

        public void StopUpdating()
        {
            lock (syncObject)
            {
                if (processProgressTimer != null)
                {
                    processProgressTimer.Dispose();
                    processProgressTimer = null;
                }
            }
        }

        private void ProcessProgressTimerCallback(object state)
        {
            // Ticks overlap when a poll takes longer than the period. A tick that cannot take the
            // lock returns at once instead of waiting.
            if (!System.Threading.Monitor.TryEnter(callbackSyncObject))
            {
                return;
            }

            try
            {
                var progressData = ApplicationManager.Proxy.RemoteService.GetProgressData(isFirstCall);

                SetProgress(progressData);

                isFirstCall = false;
            }
            catch (FaultException<RemoteServiceProxyFaultException> exception)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Error, new object[0], exception);
            }
            catch (Exception exception)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Error, new object[0], exception);
            }
            finally
            {
                System.Threading.Monitor.Exit(callbackSyncObject);
            }
        }

        /// <summary>
        /// A null result changes nothing. All views are batched, and if applying the data throws,
        /// each batch is cancelled and the error is reported along with the data.
        /// </summary>
        private void SetProgress(ProgressData progress)
        {
            if (progress != null)
            {
                foreach (var detailsView in views)
                {
                    detailsView.ViewUpdater.BeginUpdate();
                }

                try
                {
                    CurrentProgressData = progress;

                    foreach (var detailsView in views)
                    {
                        detailsView.ViewUpdater.EndUpdate();
                    }
                }
                catch (Exception exception)
                {
                    foreach (var detailsView in views)
                    {
                        detailsView.ViewUpdater.CancelUpdate();
                    }

                    DiagnosticsService.Instance.ReportDiagnosticsInfo(
                        DiagnosticLevel.Error, new object[] {progress}, exception);
                }
            }
        }
    }
}
