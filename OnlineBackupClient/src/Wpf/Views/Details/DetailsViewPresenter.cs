/*
 * Keeps a set of detail views in step with the application's processing state. OnViewReady
 * subscribes to status changes and applies the current status. Each status maps to backup,
 * restore, delete or none. SetStatus then either stops polling and clears the views, or lays the
 * views out for the new action and starts the shared ProgressUpdaterThread. The last applied
 * action is kept in ActionType, and Finilize unsubscribes and stops polling.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using GarneVio.Business.Helpers;
using GarneVio.Business.Unity;
using static GarneVio.Client.Forms.Facade.Controller;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Entities;
using GarneVio.Entities.Progress;
using GarneVio.KnownObjects.Framework;
using GarneVio.RemoteServices;

using Microsoft.Practices.Unity;

#endregion Using Directives

namespace GarneVio.Client.Wpf.Views.Details
{
    using GarneVio.Client.Facade;

    public class DetailsViewPresenter
    {
        private readonly IList<IDetailsView> views;

        private readonly ProgressUpdaterThread updaterThread;

        [DefaultValue(ActionType.None)]
        private ActionType ActionType { get; set; }

        public DetailsViewPresenter(IList<IDetailsView> views, IProgressObserver observer)
        {
            this.views = views;

            updaterThread = new ProgressUpdaterThread(views, observer);
        }

        public void Finilize()
        {
            ApplicationManager.Proxy.Callbacks.AppStatusChanged -= AppStatusManagerAppStatusChanged;

            updaterThread.StopUpdating();
        }

        /// <summary>
        /// True when at least one view has its shutdown option checked, and false for an empty
        /// list.
        /// </summary>
        private bool IsShutdownChecked()
        {
            return views.Any(detailsView => detailsView.IsShutdownChecked);
        }

        private void AppStatusManagerAppStatusChanged(IAppStatus newStatus)
        {
            SetStatus(newStatus);
        }

        /// <summary>
        /// Stops the timer first so that no poll writes into the views while they are cleared. All
        /// views are batched between BeginUpdate and EndUpdate. On failure every batch is cancelled
        /// and the error is reported rather than thrown.
        /// </summary>
        private void StopUpdating()
        {
            updaterThread.StopUpdating();

            foreach (var detailsView in views)
            {
                detailsView.ViewUpdater.BeginUpdate();
            }

            try
            {
                foreach (var detailsView in views)
                {
                    detailsView.CancelBackupEnabled = false;
                    detailsView.ClearProgress();
                }

                // ActionType still holds the action that just ended, because SetStatus assigns it
                // only afterwards. So the local and remote tasks are re-enabled when a backup ends
                // or is replaced.
                if (ActionType == ActionType.Backup)
                {
                    TasksController.EnableTask("local");
                    TasksController.EnableTask("remote");
                }

                foreach (var detailsView in views)
                {
                    detailsView.ViewUpdater.EndUpdate();
                }
            }
            catch (Exception e)
            {
                foreach (var detailsView in views)
                {
                    detailsView.ViewUpdater.CancelUpdate();
                }

                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Error, new object[0], e);
            }
        }

        /// <summary>
        /// Any new action restarts polling. For example, going from backup to restore stops the
        /// backup polling, which re-enables the tasks, and then starts restore. The stop is needed
        /// because StartUpdating ignores a start while a timer exists.
        /// </summary>
        private void SetStatus(IAppStatus newStatus)
        {
            var newActionType = ToActionType(newStatus);

            if (newActionType == ActionType.None)
            {
                StopUpdating();
            }
            else
            {
                if (ActionType != ActionType.None)
                {
                    StopUpdating();
                }

                StartUpdating(newActionType);
            }

            // The shutdown checkboxes are reset only on the change from a running action to none.
            // A change from none to none leaves them as they are.
            if ((ActionType != ActionType.None) && (newActionType == ActionType.None))
            {
                foreach (var detailsView in views)
                {
                    detailsView.IsShutdownChecked = false;
                }
            }

            ActionType = newActionType;
        }

        private void StartUpdating(ActionType theActionType)
        {
            PrepareViewForProcess(theActionType);

            updaterThread.StartUpdating(theActionType);
        }

        /// <summary>
        /// Subscribes and then applies the current status, so a process already running when the
        /// view opens is shown at once. Failures are reported, not thrown.
        /// </summary>
        public void OnViewReady()
        {
            try
            {
                ApplicationManager.Proxy.Callbacks.AppStatusChanged += AppStatusManagerAppStatusChanged;

                SetStatus(ApplicationManager.Proxy.RemoteService.GetAppStatus());
            }
            catch (Exception e)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Error, new object[0], e);
            }
        }

        /// <summary>
        /// Backup or restore takes precedence over delete. For example, IsProcessingBackupOrRestore
        /// true with IsBackuping false gives Restore whatever IsDeleting says, and no flags set
        /// gives None.
        /// </summary>
        public static ActionType ToActionType(IAppStatus status)
        {
            ActionType actionType = ActionType.None;

            if (status.IsProcessingBackupOrRestore)
            {
                actionType = status.IsBackuping ? ActionType.Backup : ActionType.Restore;
            }
            else if (status.IsDeleting)
            {
                actionType = ActionType.Delete;
            }

            return actionType;
        }

        /// <summary>
        /// Only asks the remote service to cancel, giving the user as the reason; the views are not
        /// changed here.
        /// </summary>
        public static void OnCanceled()
        {
            ApplicationManager.Proxy.RemoteService.CancelProcess(Business.Backuper.BackuperCancelReason.UserCanceled);
        }

        /// <summary>
        /// Visibility follows the action. Restore shows only the restore details. Delete hides the
        /// common info and both progress bars, and disables cancel and show details.
        /// </summary>
        private void PrepareViewForProcess(ActionType actionType)
        {
            foreach (var detailsView in views)
            {
                detailsView.ViewUpdater.BeginUpdate();

                detailsView.ClearProgress();
                ActionType = actionType;
                detailsView.ActionType = ActionType;
                detailsView.RestoreDetailsVisible = ActionType == ActionType.Restore;
                detailsView.BackupDetailsVisible = ActionType == ActionType.Backup;
                detailsView.CommonInfoVisible = ActionType != ActionType.Delete;
                detailsView.TotalProgressVisible = ActionType != ActionType.Delete;
                detailsView.FileProgressVisible = ActionType != ActionType.Delete;
                detailsView.CancelBackupEnabled = ActionType != ActionType.Delete;
                detailsView.ShowDetailsEnable = ActionType != ActionType.Delete;

                detailsView.ViewUpdater.EndUpdate();
            }
        }
    }
}
