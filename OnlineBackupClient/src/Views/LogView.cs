/*
 * Shows the client's log events in a sortable list view, built from the remote service's event
 * list and rebuilt whenever the proxy reports that the log queue changed. The constructor wires
 * hosted WPF buttons, localized text, the sorter and the log-queue subscription, and disposal
 * removes that subscription. Selection drives which buttons are enabled; Clear and Send Report
 * both act on the selected items after a confirmation query. Sending copies the selected events
 * into a shared list on the UI thread, then a background method builds one text report from them,
 * sends it and clears the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using GarneVio.Client.Common.Controls;
using GarneVio.Client.Facade;
using GarneVio.Client.Facade.Wpf.Facade.Dialogs;
using GarneVio.Client.Forms.Facade;
using GarneVio.Client.Forms.Interfaces;
using GarneVio.Client.Properties;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Client.WpfForms.SimpleControls;
using GarneVio.Entities;
using GarneVio.KnownObjects;
using Button = GarneVio.Client.WpfForms.SimpleControls.SecondaryButton;

namespace GarneVio.Client.Views
{
    public class LogView : Form, IView, IViewIdle
    {
        private IContainer components;
        public Panel pnlMain;
        private Panel panel2;
        private CustomPanel panel3;
        private ColumnHeader clhMessage;
        private ColumnHeader clhType;
        private ColumnHeader clhDate;
        private ColumnHeader clhTime;
        private CustomListView TasksView;
        private ElementHost hostView;
        private ElementHost hostClear;
        private ElementHost hostSendReport;
        private MethodInvoker callbackUpdateLogs;
        /// <summary>
        /// Filled on the UI thread by SendReportThreaded and read and cleared by
        /// DoSendReportInThread on the background thread.
        /// </summary>
        private ArrayList logsToSend;
        private Button btnView;
        private SecondaryButton btnSendReport;
        private SecondaryButton btnClear;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            pnlMain = new Panel();
            panel3 = new CustomPanel();
            TasksView = new CustomListView();
            clhType = new ColumnHeader();
            clhDate = new ColumnHeader();
            clhTime = new ColumnHeader();
            clhMessage = new ColumnHeader();
            panel2 = new Panel();
            hostClear = new ElementHost();
            hostSendReport = new ElementHost();
            hostView = new ElementHost();
            pnlMain.SuspendLayout();
            panel3.SuspendLayout();
            panel2.SuspendLayout();
            SuspendLayout();
            // 
            // pnlMain
            // 
            pnlMain.BackColor = Color.White;
            pnlMain.Controls.Add(panel3);
            pnlMain.Controls.Add(panel2);
            pnlMain.Dock = DockStyle.Fill;
            pnlMain.Location = new Point(0, 0);
            pnlMain.Name = "pnlMain";
            pnlMain.Padding = new Padding(0, 5, 0, 5);
            pnlMain.Size = new Size(464, 333);
            pnlMain.TabIndex = 1;
            // 
            // panel3
            // 
            panel3.BackColor = Color.White;
            panel3.BorderColor = Color.FromArgb(199, 211, 213);
            panel3.Controls.Add(TasksView);
            panel3.Dock = DockStyle.Fill;
            panel3.Location = new Point(0, 5);
            panel3.Margin = new Padding(0);
            panel3.Name = "panel3";
            panel3.Padding = new Padding(1);
            panel3.Size = new Size(464, 281);
            panel3.TabIndex = 28;
            // 
            // TasksView
            // 
            TasksView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            TasksView.BorderStyle = BorderStyle.None;
            TasksView.Columns.AddRange(new ColumnHeader[] { clhType, clhDate, clhTime, clhMessage });
            TasksView.Font = new Font("Segoe UI", 13f, FontStyle.Regular, GraphicsUnit.Pixel);
            TasksView.ForeColor = Color.Black;
            TasksView.FullRowSelect = true;
            TasksView.HideSelection = false;
            TasksView.Location = new Point(1, 1);
            TasksView.Margin = new Padding(0);
            TasksView.Name = "TasksView";
            TasksView.Size = new Size(462, 279);
            TasksView.TabIndex = 20;
            TasksView.UseCompatibleStateImageBehavior = false;
            TasksView.View = View.Details;
            TasksView.ColumnClick += TasksViewColumnClick;
            TasksView.SelectedIndexChanged += TasksViewSelectedIndexChanged;
            TasksView.VisibleChanged += TasksViewVisibleChanged;
            TasksView.DoubleClick += TasksViewDoubleClick;
            // 
            // clhType
            // 
            clhType.Text = "Type";
            clhType.Width = 81;
            // 
            // clhDate
            // 
            clhDate.Text = "Date";
            clhDate.Width = 69;
            // 
            // clhTime
            // 
            clhTime.Text = "Time";
            clhTime.Width = 73;
            // 
            // clhMessage
            // 
            clhMessage.Text = "Message";
            clhMessage.Width = 250;
            // 
            // panel2
            // 
            panel2.BackColor = Color.White;
            panel2.Controls.Add(hostClear);
            panel2.Controls.Add(hostSendReport);
            panel2.Controls.Add(hostView);
            panel2.Dock = DockStyle.Bottom;
            panel2.Location = new Point(0, 286);
            panel2.Name = "panel2";
            panel2.Size = new Size(464, 42);
            panel2.TabIndex = 26;
            // 
            // hostClear
            // 
            hostClear.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            hostClear.Location = new Point(314, 6);
            hostClear.Name = "hostClear";
            hostClear.Size = new Size(150, 30);
            hostClear.TabIndex = 16;
            hostClear.Child = null;
            // 
            // hostSendReport
            // 
            hostSendReport.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            hostSendReport.Location = new Point(164, 6);
            hostSendReport.Name = "hostSendReport";
            hostSendReport.Size = new Size(140, 30);
            hostSendReport.TabIndex = 19;
            hostSendReport.Child = null;
            // 
            // hostView
            // 
            hostView.Location = new Point(0, 6);
            hostView.Name = "hostView";
            hostView.Size = new Size(150, 30);
            hostView.TabIndex = 17;
            hostView.Child = null;
            // 
            // LogView
            // 
            AutoScaleBaseSize = new Size(5, 13);
            BackColor = Color.White;
            ClientSize = new Size(464, 333);
            Controls.Add(pnlMain);
            Name = "LogView";
            Text = "LogView";
            pnlMain.ResumeLayout(false);
            panel3.ResumeLayout(false);
            panel2.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion

        public LogView()
        {
            InitializeComponent();
            InitializeButtons();
            Localize();
            ApplyTextColor();
            callbackUpdateLogs = UpdateLogs;
            TasksView.DeleteAction += TasksViewDeleteAction;
            // Starts sorted on column 1, the date column, newest first; TasksViewColumnClick later
            // changes this same comparer instance.
            TasksView.ListViewItemSorter = new LogEventComparer(SortOrder.Descending, 1);
            SubscribeOnLoggingEvents();
            // Unsubscribing on dispose stops later log-queue callbacks from reaching this form.
            Disposed += LogViewDisposed;
        }

        private void ApplyTextColor()
        {
            TasksView.ForeColor = Style.TextColor;
        }

        private void InitializeButtons()
        {
            // Must run before Localize, which sets the text of these buttons.
            btnView = new Button();
            hostView.Child = btnView;
            // View shares the double-click handler, so it likewise opens details only for a single
            // selected item.
            btnView.OnClick += TasksViewDoubleClick;

            btnSendReport = new SecondaryButton();
            hostSendReport.Child = btnSendReport;
            btnSendReport.OnClick += SendReportButtonClick;

            btnClear = new SecondaryButton();
            hostClear.Child = btnClear;
            btnClear.OnClick += ClearButtonClick;
        }

        private void LogViewDisposed(object sender, EventArgs e)
        {
            UnSubscribeOnLoggingEvents();
        }

        private void TasksViewDeleteAction()
        {
            // The list view's delete action goes through the same confirmation and removal path as
            // the Clear button.
            ClearButtonClick(btnClear, new EventArgs());
        }

        private void SubscribeOnLoggingEvents()
        {
            ApplicationManager.Proxy.Callbacks.LogQueueChanged += EventsChanged;
        }

        private void UnSubscribeOnLoggingEvents()
        {
            ApplicationManager.Proxy.Callbacks.LogQueueChanged -= EventsChanged;
        }

        private void EventsChanged()
        {
            // Invoke needs a window handle; without this check a change arriving before the list
            // is created would throw, so such changes are skipped.
            if (TasksView.IsHandleCreated)
            {
                // Invoke runs UpdateLogs on the thread that owns the list view's handle and waits
                // for it to finish.
                TasksView.Invoke((Action)UpdateLogs);
            }
        }

        #region IView Members
        public bool CanActivate(bool onActivation)
        {
            return true;
        }

        public void BeforeActivate()
        {
            UpdateLogs();
            // Tag is typed as object, so the == below compares references; an item is selected
            // only if it holds this exact LogEvent instance.
            LogEvent log = Controller.State.Data as LogEvent;
            if (log != null)
            {
                foreach (ListViewItem item in TasksView.Items)
                    if (item.Tag == log)
                    {
                        item.Selected = true;
                        break;
                    }
            }
        }

        public void Activated()
        {
            // Runs before the details dialog opens, so the buttons already match the selection
            // made in BeforeActivate.
            UpdateView();

            LogEvent log = Controller.State.Data as LogEvent;
            if (log != null)
            {
                foreach (ListViewItem item in TasksView.Items)
                    if (item.Tag == log)
                    {
                        // Opens the details dialog modally for the matching item when the view is
                        // activated with a LogEvent in the controller state.
                        ShowLog(item.Index);
                        break;
                    }
            }
        }

        public bool CanDeactivate(bool onDeactivation)
        {
            return true;
        }

        public void Deactivated()
        {
        }

        void IViewIdle.DoIdle()
        {
            // Re-evaluated on idle because Send Report also depends on online status, which can
            // change without any change in selection.
            UpdateView();
        }
        #endregion

        #region Class Helpers
        /// <summary>
        /// Enable or disable the buttons according to the selection.
        /// </summary>
        private void EnableButtons()
        {
            // For example, two selected items while online enable Send Report and Clear but not
            // View; offline, only Clear is enabled.
            int selected_items = TasksView.SelectedItems.Count;

            btnView.IsEnabled = selected_items == 1;
            btnSendReport.IsEnabled = selected_items > 0 && ClientApplicationStatus.Status.IsStatusOnline;
            btnClear.IsEnabled = selected_items > 0;
        }

        /// <summary>
        /// Update the current view.
        /// </summary>
        private void UpdateView()
        {
            EnableButtons();
        }

        /// <summary>
        /// Update the logs to be displayed.
        /// </summary>
        public void UpdateLogs()
        {
            // The list is rebuilt from scratch, so any selection is lost and must be restored by
            // the caller, as BeforeActivate does.
            TasksView.Items.Clear();
            foreach (LogEvent logEvent in ApplicationManager.Proxy.RemoteService.GetLogEvents())
            {
                // The four visible columns take severity, short date, short time and message in
                // header order; the two trailing subitems are empty strings.
                ListViewItem lvi = new ListViewItem(new string[] { logEvent.SeverityText, logEvent.EventDate.ToShortDateString(), logEvent.EventDate.ToShortTimeString(), logEvent.Message, String.Empty, String.Empty });
                switch (logEvent.Severity)
                {
                    case Severity.Error:
                        lvi.ImageIndex = 3;
                        break;
                    case Severity.Warning:
                        lvi.ImageIndex = 1;
                        break;
                    case Severity.Information:
                        lvi.ImageIndex = 2;
                        break;
                }
                // The event object is kept in Tag; details, delete, send and reselection all read
                // it from there.
                lvi.Tag = logEvent;
                TasksView.Items.Add(lvi);
            }

            EnableButtons();
        }

        /// <summary>
        /// Create report for send.
        /// </summary>
        /// <param name="logEvent">The log event object.</param>
        /// <returns>The report.</returns>
        private string GetLogEventReport(LogEvent logEvent)
        {
            // The report takes MessageForServer rather than the displayed Message, and uses the
            // long date with no time of day.
            return String.Format("* Severity: {0}\r\n* Date: {1}\r\n* Message:\r\n{2}\r\n", logEvent.SeverityText, logEvent.EventDate.ToLongDateString(), logEvent.MessageForServer);
        }

        /// <summary>
        /// Send the selected audit logs.
        /// </summary>
        public void DoSendReportInThread()
        {
            try
            {
                string content = String.Empty;
                foreach (LogEvent log in logsToSend)
                {
                    // Each event's block is followed by a dashed separator line, so N selected
                    // events give N blocks in selection order.
                    content += String.Format("{0}\r\n-------------------------------------------\r\n", GetLogEventReport(log));
                }

                bool sent = true;
                try
                {
                    ApplicationManager.Proxy.RemoteService.SendEMail("logs", content);
                }
                catch
                {
                    sent = false;
                    MessageDialogs.ShowInformationMessage(Resources.ResourceStrings.GetString("EMAIL_SEND_FAILED"), true);
                }

                // The completion message is shown only after a successful send and while the main
                // panel still has a window handle.
                if (sent && pnlMain.IsHandleCreated)
                {
                    EndSendReport();
                }

                // Emptied after the send so the collected events are not kept until the next send.
                logsToSend.Clear();
            }
            catch (Exception e)
            {
                Logging.LoggerService.LogError("Error during execution of the threaded method 'DoSendReportInThread'", e);
            }
        }

        private void EndSendReport()
        {
            MessageDialogs.ShowInformationMessage(Resources.ResourceStrings.GetString("NOTIFICATION_REPORT_SUCCESS"), true);
        }

        /// <summary>
        /// Start thread for sending audit logs.
        /// </summary>
        private void SendReportThreaded()
        {
            // A fresh list is built here, so the background method reads these copied Tags and
            // never the list view's selection.
            logsToSend = new ArrayList();
            foreach (ListViewItem item in TasksView.SelectedItems)
            {
                logsToSend.Add(item.Tag);
            }
            // The target method is passed by name as a string, so that string must stay in step
            // with DoSendReportInThread's name.
            ThreadCaller.CallThreadedMethod(this, ThreadCaller.InstanceMethodFlags, "DoSendReportInThread");
        }

        /// <summary>
        /// Show log event.
        /// </summary>
        /// <param name="logIndex">The index of the log event</param>
        private void ShowLog(int logIndex)
        {
            // The dialog receives the whole item collection together with the index of the item to
            // show.
            EventDetailsDlg detailsDialog = new EventDetailsDlg(TasksView.Items, logIndex);
            detailsDialog.ShowDialog();
            // Focus goes back to the list once the modal dialog closes.
            TasksView.Focus();
        }

        /// <summary>
        /// Initialize localized resources
        /// </summary>
        protected void Localize()
        {
            btnView.Text = Resources.ResourceStrings.GetString("VIEWBUTTON");
            btnSendReport.Text = Resources.ResourceStrings.GetString("SENDREPORTBUTTON");
            btnClear.Text = Resources.ResourceStrings.GetString("CLEARBUTTON");

            clhType.Text = Resources.ResourceStrings.GetString("TYPEHEADER");
            clhDate.Text = Resources.ResourceStrings.GetString("DATEHEADER");
            clhTime.Text = Resources.ResourceStrings.GetString("TIMEHEADER");
            clhMessage.Text = Resources.ResourceStrings.GetString("MESSAGEHEADER");

            // The order of these images sets the ImageIndex values used in UpdateLogs: 0 report, 1
            // information, 2 warning, 3 error.
            TasksView.SmallImageList = new ImageList();
            TasksView.SmallImageList.Images.Add(Properties.Resources.report_icon_small);
            TasksView.SmallImageList.Images.Add(Properties.Resources.information_icon_small);
            TasksView.SmallImageList.Images.Add(Properties.Resources.warninig_icon_small);
            TasksView.SmallImageList.Images.Add(Properties.Resources.error_icon_small);
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Handle TasksViewDoubleClick event. Show log event.
        /// </summary>
        private void TasksViewDoubleClick(object sender, EventArgs e)
        {
            // Requires exactly one selected item with a non-null Tag; with zero or several
            // selected, nothing opens.
            if (TasksView.SelectedItems.Count == 1 && TasksView.SelectedItems[0].Tag != null)
            {
                ShowLog(TasksView.SelectedItems[0].Index);
            }
        }

        /// <summary>
        /// Handle ClearButtonClick event. Remove selected logs.
        /// </summary>
        private void ClearButtonClick(object sender, EventArgs e)
        {
            if (!MessageDialogs.QueryMessage(Resources.ResourceStrings.GetString("CLEAR_LOG_QUERY"), true))
            {
                return;
            }

            // Each selected event is removed both from the remote service and from the list view.
            foreach (ListViewItem item in TasksView.SelectedItems)
            {
                LogEvent logEvent = (LogEvent) item.Tag;
                ApplicationManager.Proxy.RemoteService.RemoveLogEvent(logEvent);
                TasksView.Items.Remove(item);
            }

            // Saved once after the whole loop rather than after each removal.
            ApplicationManager.Proxy.RemoteService.SaveLogEvents();
        }

        /// <summary>
        /// Handle SendReportButtonClick event. Start sending report in a new thread.
        /// </summary>
        private void SendReportButtonClick(object sender, EventArgs e)
        {
            if (!MessageDialogs.QueryMessage(Resources.ResourceStrings.GetString("NOTIFICATION_REPORT_QUERY"), true))
            {
                return;
            }

            SendReportThreaded();
        }

        private void TasksViewSelectedIndexChanged(object sender, EventArgs e)
        {
            EnableButtons();
        }

        private void TasksViewVisibleChanged(object sender, EventArgs e)
        {
            TasksView.Focus();
        }

        private void TasksViewColumnClick(object sender, ColumnClickEventArgs e)
        {
            // For example, clicking Date while the sort is Date descending switches to ascending;
            // clicking Message sets column 3, ascending.
            LogEventComparer sorter = (LogEventComparer)TasksView.ListViewItemSorter;
            if (e.Column == sorter.SortColumn)
            {
                sorter.Order = (sorter.Order == SortOrder.Ascending) ? SortOrder.Descending : SortOrder.Ascending;
            }
            else
            {
                sorter.SortColumn = e.Column;
                sorter.Order = SortOrder.Ascending;
            }

            // Sort reorders the existing items with the updated comparer and does not reload them
            // from the service.
            TasksView.Sort();
        }
        #endregion
    }
}
