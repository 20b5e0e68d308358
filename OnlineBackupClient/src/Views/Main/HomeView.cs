/*
 * Drives a home screen that shows the last backup status, recent tasks, the next scheduled run,
 * service messages, update availability and a migrated-user notice. The constructor builds the
 * controls and then attaches the view to the application subject, the proxy's message and settings
 * callbacks and the update manager. Disposal detaches the subject and the message callback.
 * Activation and "report-item-added" notifications rebuild the task list, and the status of the
 * first sorted report colours the banner. Incoming messages are written into the link label, and
 * the showMessage flag later decides whether the label is visible. The registry's migration flag
 * overrides the banner whenever it is set. Work that may arrive off the UI thread is marshalled
 * with Invoke or BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using GarneVio.KnownObjects.Framework;
using GarneVio.Client.Forms.Interfaces;
using GarneVio.Interfaces;
using GarneVio.Business.Backuper;
using GarneVio.Business.Reporter;
using GarneVio.Resources;
using Constants = GarneVio.Resources.Constants;
using GarneVio.Business.Scheduler;
using GarneVio.Client.Facade;
using GarneVio.Client.Forms.Facade;
using GarneVio.RemoteServices;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Client.Shared.Helpers;

namespace GarneVio.Client.Views.Main
{
    public partial class HomeView : UserControl, IView, IObserver
	{
        /// <summary>
        /// Lets ChangeLogoBoxVisibility re-invoke itself on the UI thread with both of its
        /// arguments.
        /// </summary>
        private delegate void PictureBoxVisibilityDelegate(PictureBox logo, bool visible);
        /// <summary>
        /// Parameterless signature that is queued with BeginInvoke for message visibility and also
        /// called directly in UpdateTaskStatuses.
        /// </summary>
        public delegate void UpdateMessageDelegate();

        #region Designer Variables

        /// <summary>
        /// Created only by ShowHideLogo, and only while the reseller uses the powered-by logo; it
        /// is null otherwise.
        /// </summary>
        private PictureBox logoBox = null;

        #endregion

        /// <summary>
        /// Outcome of the last ShowMessage call: true when that message had text.
        /// ShowHideInfoMessage reads it to toggle the label, so it is the only link between a
        /// message arriving and the label appearing.
        /// </summary>
        private bool showMessage;
        /// <summary>
        /// Points at ShowHideInfoMessage so ClientMessageReceived can queue it on the UI thread.
        /// </summary>
        private UpdateMessageDelegate updateMessage;
        /// <summary>
        /// Requested logo visibility. It is applied only when logoBox exists, and its default of
        /// false keeps a newly created logo hidden until IsLogoVisible is set.
        /// </summary>
        private Boolean LogoVisible { get; set; }
        /// <summary>
        /// Set on mouse down of the update link and cleared after each link click. A click that is
        /// not preceded by a left-button press, such as keyboard activation, therefore starts
        /// nothing.
        /// </summary>
        private Boolean AcceptLinkClick { get; set; }
        /// <summary>
        /// Status of the first kept report at the last UpdateTasksList, so SetConvertedToBaas can
        /// show the real status again for a user who is not migrated.
        /// </summary>
        private BackuperStateStatus lastBackupStatus = BackuperStateStatus.SuccessfullyCompleted;

        #region Constructors

        public HomeView()
        {
           
            try
            {
                

                // Must run first, because every later step touches designer controls.
                InitializeComponent();
                Localize();

                ShowHideLogo();
                ShowNewVersionAvailablePanel();
                ApplyCustomStyle();

                // Subscribes to the notifications handled in IObserver.Update. HomeViewDisposed
                // detaches it again.
                ApplicationManager.Subject.Attach(this);

                // The callback may fire off the UI thread; ClientMessageReceived marshals before
                // touching controls.
                ApplicationManager.Proxy.Callbacks.ClientMessageReceived += ClientMessageReceived;
                Singleton<UpdateManager>.Instance.Attach(this);
                
                showMessage = false;
                updateMessage = ShowHideInfoMessage;

                InitConvertedToBaaS();
            }
            catch (Exception exc)
            {
                // Exceptions are reported at System level and not rethrown, so the view is still
                // created, possibly with only part of the wiring done.
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.System, new object[] { }, exc);
            }
            finally
            {
                // Sits in finally so the cleanup handler is attached even when setup threw
                // partway.
                Disposed += new System.EventHandler(this.HomeViewDisposed);
            }
            
        }

        /// <summary>
        /// Hides the migrated row first; SetConvertedToBaas then shows it if the registry reports
        /// migration. The settings lambda ignores its argument and simply re-reads the registry on
        /// each change.
        /// </summary>
        private void InitConvertedToBaaS()
        {
            lblLinkZenbevelWebConsole.Click += new EventHandler(lblLinkZenbevelWebConsoleLinkClicked);
            tlpInfoMessageMigrated.Visible = false;
            SetConvertedToBaas();
            ApplicationManager.Proxy.Callbacks.ServiceSettingsChanged += (sett) => { SetConvertedToBaas(); };
        }

        /// <summary>
        /// Style colours replace the designer colours for the section heading and the task text.
        /// </summary>
        private void ApplyCustomStyle()
        {
            lblLastBackupPanel.ForeColor = Style.CustomColor;
            listViewTasks.ForeColor = Style.TextColor;
        }

        /// <summary>
        /// Stops message delivery and subject notifications to a disposed control.
        /// </summary>
        private void HomeViewDisposed(object sender, System.EventArgs e)
        {
            ApplicationManager.Proxy.Callbacks.ClientMessageReceived -= ClientMessageReceived;
            ApplicationManager.Subject.Detach(this);
        }

        /// <summary>
        /// ShowMessage updates the label text synchronously on the UI thread; visibility follows in
        /// a queued ShowHideInfoMessage. It is queued only when pnlMain has a handle, because
        /// BeginInvoke needs one; otherwise the next Activated applies it.
        /// </summary>
        private void ClientMessageReceived(GarneVioWebService.GarneVioServiceReference.ClientMessage message)
        {
            ShowMessage(message);
            if (pnlMain.IsHandleCreated)
                pnlMain.BeginInvoke(updateMessage);
        }
        
        #endregion

        #region Public Properties

        /// <summary>
        /// The getter returns false whenever the reseller has no powered-by logo, even after true
        /// was set. The setter stores the request and reconciles the PictureBox.
        /// </summary>
        public bool IsLogoVisible
        {
            get
            {
                return LogoVisible && ResellerResources.Instance.UsedPoweredByLogo;
            }
            set
            {
                LogoVisible = value;
                ShowHideLogo();
            }
        }
     
        /// <summary>
        /// Reads and writes the message label's Visible directly.
        /// </summary>
        public bool ShowMessageItems
	    {
		     get { return lblInfoMessageBox.Visible; }
		     set { lblInfoMessageBox.Visible = value; }
	    }

        #endregion

        #region Private Methods

        /// <summary>
        /// Keeps logoBox in step with the reseller setting: it adds a box when one is needed and
        /// missing, and removes it when it is not needed. With panel1 at its designer size of
        /// 647x414, the box lands at (529, 382) and measures 113x27, leaving a 5-pixel margin right
        /// and bottom; the anchor holds that corner on resize.
        /// </summary>
        private void ShowHideLogo()
        {
            bool usePoweredByLogo = ResellerResources.Instance.UsedPoweredByLogo;
            if (usePoweredByLogo && logoBox == null)
            {
                logoBox = new PictureBox();
                panel1.Controls.Add(logoBox);

                logoBox.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
                logoBox.Image = Resources.ResellerResources.Instance.GetPoweredByLogo();
                logoBox.Location = new System.Drawing.Point(panel1.Width - 118, panel1.Height - 32);
                logoBox.Name = "logoBox";
                logoBox.Size = new System.Drawing.Size(113, 27);
                logoBox.TabIndex = 40;
                logoBox.TabStop = false;
            }
            else if (!usePoweredByLogo && logoBox != null)
            {
                panel1.Controls.Remove(logoBox);
                logoBox = null;
            }

            if (logoBox != null)
                ChangeLogoBoxVisibility(logoBox, LogoVisible);
        }

        /// <summary>
        /// Marshals through Invoke when called off the UI thread, then sets Visible on the UI
        /// thread.
        /// </summary>
        private void ChangeLogoBoxVisibility(PictureBox logo, Boolean visible)
        {
            if (logo.InvokeRequired)
            {
                PictureBoxVisibilityDelegate del = new PictureBoxVisibilityDelegate(ChangeLogoBoxVisibility);
                logo.Invoke(del, logo, visible);
            }
            else
                logo.Visible = visible;
        }

	    /// <summary>
        /// Shows/hides the info message
        /// </summary>
        private void ShowHideInfoMessage()
        {
            // Touches Visible only when it differs from the recorded showMessage.
            if (showMessage && !ShowMessageItems)
            {
               ShowMessageItems = true;
            }
            else if (!showMessage && ShowMessageItems)
            {
                ShowMessageItems = false;
            }
        }

		/// <summary>
		/// Re-enters itself on the UI thread. Text plus link makes the whole text one link: a
		/// 20-character message gets range 0 to 20 carrying the link as LinkData. Text alone is
		/// shown plain. Empty text leaves the label unchanged but records false, so the next
		/// ShowHideInfoMessage hides it.
		/// </summary>
		private void ShowMessage(GarneVioWebService.GarneVioServiceReference.ClientMessage cmClientMessage)
        {
            if (lblInfoMessageBox.InvokeRequired)
            {
                lblInfoMessageBox.Invoke((MethodInvoker)(() => {ShowMessage(cmClientMessage);}));
                return;
            }

            bool show = false;
            string message = cmClientMessage.Message;
            if (!cmClientMessage.Link.Equals("") && !message.Equals(""))
            {
                // Links equal to the reference setting get green link colours.
                if (cmClientMessage.Link.Equals(RemoteServiceSettings.Settings.BorisReference))
                {
                    lblInfoMessageBox.LinkColor = System.Drawing.Color.Green;
                    lblInfoMessageBox.VisitedLinkColor = System.Drawing.Color.Green;
                }
                lblInfoMessageBox.Text = message;
                // Clears old ranges so only the new range applies to the new text.
                lblInfoMessageBox.Links.Clear();
                lblInfoMessageBox.Links.Add(0, message.Length, cmClientMessage.Link);
                show = true;
            
            }
            else if (cmClientMessage.Link.Equals("") && !message.Equals(""))
            {
				lblInfoMessageBox.Text = message;
                lblInfoMessageBox.Links.Clear();
                show = true;
            }

            // Only records the outcome; visibility is changed later by ShowHideInfoMessage.
            showMessage = show;          
        }

	    /// <summary>
	    /// Replaces designer placeholder texts with localized strings.
	    /// </summary>
	    protected void Localize()
        {
            lblNextTaskStart.Text = ResourceStrings.GetString("LBLNEXTTASKSTART").Trim();

            lblLastBackupPanel.Text = ResourceStrings.GetString("LBL_INFO_BACKUPS");

            // Insertion order fixes the image indexes: 0 error, 1 warning, 2 success. ShowItem
            // depends on this order.
            listViewTasks.SmallImageList = new ImageList();
            listViewTasks.SmallImageList.Images.Add(Client.Properties.Resources.error_icon_small);
            listViewTasks.SmallImageList.Images.Add(Client.Properties.Resources.warninig_icon_small);
            listViewTasks.SmallImageList.Images.Add(Client.Properties.Resources.success_icon_small);

            colTaskName.Text = ResourceStrings.GetString("LASTRUN_HOMEHEADER");
            colTaskDate.Text = ResourceStrings.GetString("DATE_HOMEHEADER");
            colTaskStatus.Text = ResourceStrings.GetString("STATUS_HOMEHEADER");
            lblLastBackup.Text = ResourceStrings.GetString("LBLSTATUS");
            lblUpdateInformation.Text = ResourceStrings.GetString("NEWVERSION");
            lblLinkDownloadUpdate.Text = ResourceStrings.GetString("NEWVERSIONAVAILABLE_LINK");
            lblNextDateTime.Text = ResourceStrings.GetString("NOBACKUPSCHEDULED");

            lblInfoMessageMigrated.Text = ResourceStrings.GetString(Constants.Messages.MANAGE_YOUR_BACKUP_TASKS);
			lblLinkZenbevelWebConsole.Text = ResourceStrings.GetString(Constants.Messages.NEW_WEB_CONSOLE);
        }

        /// <summary>
        /// Marshals because it is also called from the ServiceSettingsChanged callback.
        /// </summary>
        private void SetConvertedToBaas()
        {
            if (tlpInfoMessageMigrated.InvokeRequired)
            {
                tlpInfoMessageMigrated.Invoke((MethodInvoker)(SetConvertedToBaas));
                return;
            }

            bool isMigrated = RegistryHelper.IsUserMigrated();
            // When migrated is true, the status argument is ignored by ShowLastStatusMessage;
            // otherwise the last real status is shown again.
            ShowLastStatusMessage(lastBackupStatus, isMigrated);
            // Also hides the row when not migrated, since ShowLastStatusMessage only ever shows
            // it.
            tlpInfoMessageMigrated.Visible = isMigrated;
        }

        /// <summary>
        /// Sorts the reports with ReportEventsComparer, then walks them keeping the first report
        /// per task. Reports whose task id matches no task are skipped. Duplicates are judged by
        /// task Equals. Example: sorted reports for tasks A, B, A, C with a limit of 2 keep A and
        /// B, and the loop breaks before C. A limit of zero or less never matches the count, so no
        /// cap applies.
        /// </summary>
        private void UpdateTasksList()
        {
            ScheduleTasks scheduleTasksList = ApplicationManager.Proxy.RemoteService.GetAllTasks();    // collection of tasks
            ReportEvents ReportsList = ApplicationManager.Proxy.RemoteService.GetReportEvents();    // collection of reports
            ReportEventsComparer reportsComparer = new ReportEventsComparer(ReportsList);
            ReportsList.Sort(reportsComparer);

            List<AbstractSchedulePluginTask> Tasks = new List<AbstractSchedulePluginTask>();
            List<ReportEvent> Reports = new List<ReportEvent>();
			for (int i = 0; i < ReportsList.Count; i++)
			{
				AbstractSchedulePluginTask task = scheduleTasksList.GetTaskById(ReportsList[i].TaskId);
                if ((task != null) && (!Tasks.Exists(e=>e.Equals(task))))	// only the first report of each task is taken
                {
                    Tasks.Add(task);
                    Reports.Add(ReportsList[i]);
                    if (Tasks.Count == RemoteServiceSettings.Settings.ShowTasksOnHomePage) break;//show some defined number of tasks 
                }// if           
            }// for

            // Tasks and Reports stay parallel by index, so row i pairs the task with its own
            // report.
            for (int i = 0; i < Reports.Count; i++)
                ShowItem(Tasks[i], Reports[i]);

            // The banner reflects the first kept report; with no reports it shows the Ok state.
            // Migration overrides either.
            lastBackupStatus = Reports.Count > 0 ? Reports[0].Status : BackuperStateStatus.SuccessfullyCompleted;
            ShowLastStatusMessage(lastBackupStatus, RegistryHelper.IsUserMigrated());
        }
        
        /// <summary>
        /// Only appends; callers clear the list first. The date column comes from the scheduler's
        /// LastStart, not from the report. Tag keeps the report for ListViewTasksDoubleClick.
        /// </summary>
        private void ShowItem(AbstractSchedulePluginTask task, ReportEvent report)
        {
            ListViewItem lvi = new ListViewItem(task.TaskName);

            lvi.SubItems.Add(task.RealScheduler.LastStart.ToShortDateString() + " : " + task.RealScheduler.LastStart.ToLongTimeString());

            lvi.Tag = report;

            // Maps the status onto the image order set in Localize; every status other than Ok and
            // Error shows the warning icon.
            switch (report.Status)
            {
                case BackuperStateStatus.SuccessfullyCompleted:
                    lvi.ImageIndex = 2;
                    break;
                case BackuperStateStatus.Failed:
                    lvi.ImageIndex = 0;
                    break;
                default:
                    lvi.ImageIndex = 1;
                    break;
            }
            
            lvi.SubItems.Add(report.StatusCaption);
            listViewTasks.Items.Add(lvi);
        }

        /// <summary>
        /// In the migrated case the method sets white text and migration colours, shows the
        /// migrated row and returns before the status switch. Otherwise text goes back to black,
        /// undoing any earlier migrated call. The reseller Title is formatted into the Ok, warning
        /// and migrated messages, but not into the error message.
        /// </summary>
        private void ShowLastStatusMessage(BackuperStateStatus lastStatus, bool isUserMigrated)
        {
            if (isUserMigrated)
            {
                lblLastBackupStatus.Text = ResourceStrings.GetString(Constants.Messages.STATUS_CONVERTED);
                lblLastBackupStatusMsg.Text = String.Format(ResourceStrings.GetString(Constants.Messages.CLIENT_WAS_STOPPED_RESTORE_ONLY_AVAILABLE), ResellerResources.Instance.Title);
                lblLastBackupStatusMsg.ForeColor = System.Drawing.Color.White;
                lblLastBackup.ForeColor = System.Drawing.Color.White;
                lblLastBackupStatus.ForeColor = System.Drawing.Color.White;

                picLastBackupStatus.Image = Properties.Resources.status_migrated;

                panelStatusIn.BackColor = Style.MigratedToBaasColor;
                panelStatusIn.BorderColor = Style.MigratedToBaasColor;
                tlpInfoMessageMigrated.Visible = true;
                return;
            }
            lblLastBackupStatusMsg.ForeColor = System.Drawing.Color.Black;
            lblLastBackup.ForeColor = System.Drawing.Color.Black;
            lblLastBackupStatus.ForeColor = System.Drawing.Color.Black;

            switch (lastStatus)
            {
                case BackuperStateStatus.SuccessfullyCompleted:
                    lblLastBackupStatus.Text = ResourceStrings.GetString("APP_STATUS_SUCCESSFULLY_COMPLETED");
                    lblLastBackupStatusMsg.Text = String.Format(ResourceStrings.GetString("NEWDESIGN_HOME_OK"), ResellerResources.Instance.Title);
                    picLastBackupStatus.Image = Properties.Resources.status_good;

                    panelStatusIn.BackColor = Style.SuccessfullyCompletedColor;
                    panelStatusIn.BorderColor = Style.SuccessfullyCompletedColor;
                    break;
                case BackuperStateStatus.Failed:
                    lblLastBackupStatus.Text = ResourceStrings.GetString("REPORT_STATUS_FAILED");
                    lblLastBackupStatusMsg.Text = ResourceStrings.GetString("NEWDESIGN_HOME_ERROR");
                    picLastBackupStatus.Image = Properties.Resources.status_error;

                    panelStatusIn.BackColor = Style.FailedColor;
                    panelStatusIn.BorderColor = Style.FailedColor;
                    break;
                default:
                    lblLastBackupStatus.Text = ResourceStrings.GetString("WARNING_LOG_TYPE");
                    lblLastBackupStatusMsg.Text = String.Format(ResourceStrings.GetString("NEWDESIGN_HOME_PROBMSG"), ResellerResources.Instance.Title);
                    picLastBackupStatus.Image = Properties.Resources.status_warning;

                    panelStatusIn.BackColor = Style.WarningColor;
                    panelStatusIn.BorderColor = Style.WarningColor;
                    break;
            }
        }
		#endregion

		#region View Interface

        /// <summary>
        /// Clears the list and rebuilds it synchronously on the calling thread; Activated calls it
        /// directly and Update marshals it through Invoke.
        /// </summary>
        public void UpdateTaskStatuses()
        {
            listViewTasks.Items.Clear();
            UpdateTasksList();
        }

	    public bool CanActivate(bool onActivation)
        {
	        return true;
        }

        public void BeforeActivate()
        {
            
        }

	    /// <summary>
	    /// Each activation rebuilds the list and the next-run label, then applies any pending
	    /// message visibility. This covers messages that arrived before the handle existed.
	    /// </summary>
	    public void Activated()
        {
            UpdateTaskStatuses();
            AbstractSchedulePluginTask nextStartTask = ApplicationManager.Proxy.RemoteService.GetNextStartTask();
            if (nextStartTask != null)
            {
                lblNextDateTime.Text = nextStartTask.TaskName + ": " + nextStartTask.NextStart();
            }
            else
            {
                lblNextDateTime.Text = ResourceStrings.GetString("NOBACKUPSCHEDULED");
            }

            ShowHideInfoMessage();
        }

	    public bool CanDeactivate(bool onDeactivation)
        {
	        return true;
        }

	    public void Deactivated()
        {
           
        }

		#endregion

        #region IObserver Members

        /// <summary>
        /// Logs the mode at Debug level, then dispatches on it. Mode strings must match exactly;
        /// unknown modes are ignored. Two cases marshal through Invoke;
        /// ShowNewVersionAvailablePanel handles its own marshalling.
        /// </summary>
        void IObserver.Update(ISubject subject, String mode, Object data)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { this.GetType().ToString(), mode }, "");
            switch (mode)
            {
                case "backup-finished":
                    lblNextDateTime.Invoke((Action)(BackupFinished));
                    break;                
                case "newversion-available":
                    ShowNewVersionAvailablePanel();
                    break;
                case "report-item-added":
                    listViewTasks.Invoke((Action)(UpdateTaskStatuses));
                    break;
            }
        }
        
        /// <summary>
        /// Refreshes only the next-run label; the task list is refreshed by the "report-item-added"
        /// notification.
        /// </summary>
        private void BackupFinished()
        {
            AbstractSchedulePluginTask nextStartTask = ApplicationManager.Proxy.RemoteService.GetNextStartTask();
            if (nextStartTask != null)
            {
                lblNextDateTime.Text = nextStartTask.TaskName + ": " + nextStartTask.NextStart();
            }
            else
            {
                lblNextDateTime.Text = ResourceStrings.GetString("NOBACKUPSCHEDULED");
            }
        }

        #endregion

        #region Control EventHandlers

        private void LblInfoMessageBoxLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            lblInfoMessageBox.Links[lblInfoMessageBox.Links.IndexOf(e.Link)].Visited = true;
            // Determine if the link data is a string.
            String info = (e.Link.LinkData as String);

            if (info != null)
            {
                // Check for a Web address.
                if (info.StartsWith("www") || info.StartsWith("http://") || info.StartsWith("https://"))
                {
                    Process.Start(info);
                }
            }
        }

        private void LblLinkDownloadUpdateMouseDown(object sender, MouseEventArgs e)
        {
            AcceptLinkClick = (e.Button == MouseButtons.Left);
        }

        private void LblLinkDownloadUpdateLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (AcceptLinkClick)
                Singleton<UpdateManager>.Instance.StartUpdateProcess();

            AcceptLinkClick = false;
        }

		private void ListViewTasksDoubleClick(object sender, EventArgs e)
		{
            // Reads the report stored in Tag by ShowItem for the selected row. It navigates to the
            // logs-reports view first, then fetches that view and opens the report in it.
            ReportEvent report = (ReportEvent)listViewTasks.Items[listViewTasks.SelectedIndices[0]].Tag;
            if (report == null)
                return;

            Controller.GoTo("logs-reports", true);
            LogsAndReports logsAndReportsView = (LogsAndReports)Controller.GetViewInstance("logs-reports");
            logsAndReportsView.ViewReport(report);
		}
        
        /// <summary>
        /// Only ever shows the panel, never hides it. Off the UI thread with no handle yet, nothing
        /// happens, and the panel stays hidden until a later call.
        /// </summary>
        private void ShowNewVersionAvailablePanel()
        {
            if (Singleton<UpdateManager>.Instance.IsUpdateAvailable)
            {
                if (pnlMain.InvokeRequired)
                {
                    if (pnlMain.IsHandleCreated)
                        pnlMain.BeginInvoke((MethodInvoker)(() => { panelUpdateAvailable.Visible = true; }));

                }
                else
                {
                    panelUpdateAvailable.Visible = true;
                }
            }
        }

        /// <summary>
        /// Wired to Click in InitConvertedToBaaS, so any click on the label opens the settings
        /// reference through the shell.
        /// </summary>
        private void lblLinkZenbevelWebConsoleLinkClicked(object sender, EventArgs e)
        {
            Process.Start(RemoteServiceSettings.Settings.BorisReference);
        }
        #endregion
    }
}
