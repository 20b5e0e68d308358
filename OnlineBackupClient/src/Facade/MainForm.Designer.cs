using GarneVio.Client.Common.Aero;
using GarneVio.Client.Forms.Facade;
using GarneVio.Client.WpfForms;
using GarneVio.Resources;
using Microsoft.Practices.Unity;
using System;
using System.Threading;
using System.Windows.Forms;

namespace GarneVio.Client.Facade
{
    [GarneVio.Client.Forms.Attributes.TasksContainerAttribute("pnlCommonTasks")]
    public class MainForm : ScaledForm, GarneVio.Client.Forms.Interfaces.IMainForm, GarneVio.Interfaces.IObserver
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer tmrUpdate;
        public System.Windows.Forms.NotifyIcon NotifyIcon;
        private System.Windows.Forms.ContextMenu mnuTray;
        private System.Windows.Forms.MenuItem mniSeparator;
        private System.Windows.Forms.MenuItem mniShowHide;
        private System.Windows.Forms.MenuItem mniExit;

        public delegate void DelegateDetailsTasksStateChanged(GarneVio.Client.XPTaskBar.ExpandoEventArgs e);
        private delegate void DelegateDisplayAccountInfo(GarneVio.Entities.IAccountInfo accountInfo);

        public GarneVio.Client.Common.Controls.PaintPanel pnlMain;
        public GarneVio.Client.Common.Controls.PaintPanel Tasks;
        public GarneVio.Client.Common.Controls.PaintPanel ViewsParent;
        private GarneVio.Client.Common.Controls.PaintPanel pnlViews;
        private GarneVio.Client.Common.Controls.PaintPanel pnlSplit3;
        private GarneVio.Client.Common.Controls.PaintPanel pnlTopSplitLine;
        private System.Windows.Forms.Splitter splTasks;
        private GarneVio.Client.Common.Controls.PaintPanel pnlTasks;
        private System.Windows.Forms.SplitContainer LeftPanelSplitContainer;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.Windows.Forms.Integration.ElementHost AccountInfoElementHost;
        private System.Windows.Forms.Integration.ElementHost MenuElementHost;
        private System.Windows.Forms.Integration.ElementHost OperationElementHost;
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mnuTray = new System.Windows.Forms.ContextMenu();
            this.mniShowHide = new System.Windows.Forms.MenuItem();
            this.mniSeparator = new System.Windows.Forms.MenuItem();
            this.mniExit = new System.Windows.Forms.MenuItem();
            this.NotifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.tmrUpdate = new System.Windows.Forms.Timer(this.components);
            this.pnlMain = new GarneVio.Client.Common.Controls.PaintPanel();
            this.ViewsParent = new GarneVio.Client.Common.Controls.PaintPanel();
            this.pnlViews = new GarneVio.Client.Common.Controls.PaintPanel();
            this.pnlSplit3 = new GarneVio.Client.Common.Controls.PaintPanel();
            this.pnlTopSplitLine = new GarneVio.Client.Common.Controls.PaintPanel();
            this.splTasks = new System.Windows.Forms.Splitter();
            this.Tasks = new GarneVio.Client.Common.Controls.PaintPanel();
            this.pnlTasks = new GarneVio.Client.Common.Controls.PaintPanel();
            this.LeftPanelSplitContainer = new System.Windows.Forms.SplitContainer();
            this.AccountInfoElementHost = new System.Windows.Forms.Integration.ElementHost();
            this.MenuElementHost = new System.Windows.Forms.Integration.ElementHost();
            this.OperationElementHost = new System.Windows.Forms.Integration.ElementHost();
            this.pnlTop = new GarneVio.Client.Common.Controls.PaintPanel();
            this.panelLogoControlHost = new System.Windows.Forms.Integration.ElementHost();
            this.panelLogoControl = new GarneVio.Client.WpfForms.PanelLogoControl();
            this.pnlMain.SuspendLayout();
            this.ViewsParent.SuspendLayout();
            this.Tasks.SuspendLayout();
            this.pnlTasks.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LeftPanelSplitContainer)).BeginInit();
            this.LeftPanelSplitContainer.Panel1.SuspendLayout();
            this.LeftPanelSplitContainer.Panel2.SuspendLayout();
            this.LeftPanelSplitContainer.SuspendLayout();
            this.pnlTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // mnuTray
            // 
            this.mnuTray.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] 
            {
				this.mniShowHide,
				this.mniSeparator,
				this.mniExit
			});
            this.mnuTray.Popup += new System.EventHandler(this.TrayMenuPopup);
            // 
            // mniShowHide
            // 
            this.mniShowHide.DefaultItem = true;
            this.mniShowHide.Index = 0;
            this.mniShowHide.Text = "Show/Hide";
            this.mniShowHide.Click += new System.EventHandler(this.ShowHideMenuItem_Click);
            // 
            // mniSeparator
            // 
            this.mniSeparator.Index = 1;
            this.mniSeparator.Text = "-";
            // 
            // mniExit
            // 
            this.mniExit.Index = 2;
            this.mniExit.Text = "Exit";
            this.mniExit.Click += new System.EventHandler(this.ExitMenuItem_Click);
            // 
            // NotifyIcon
            // 
            this.NotifyIcon.ContextMenu = this.mnuTray;
            this.NotifyIcon.Visible = true;
            this.NotifyIcon.DoubleClick += new System.EventHandler(this.NotifyIconDoubleClick);
            // 
            // tmrUpdate
            // 
            this.tmrUpdate.Interval = 65536;
            this.tmrUpdate.Tick += new System.EventHandler(this.UpdateTimerTick);
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.ViewsParent);
            this.pnlMain.Controls.Add(this.splTasks);
            this.pnlMain.Controls.Add(this.Tasks);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 70);
            this.pnlMain.Margin = new System.Windows.Forms.Padding(0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Padding = new System.Windows.Forms.Padding(0, 0, 8, 5);
            this.pnlMain.Size = new System.Drawing.Size(792, 527);
            this.pnlMain.TabIndex = 3;
            // 
            // ViewsParent
            // 
            this.ViewsParent.AutoScroll = true;
            this.ViewsParent.Controls.Add(this.pnlTopSplitLine);
            this.ViewsParent.Controls.Add(this.pnlViews);
            this.ViewsParent.Controls.Add(this.pnlSplit3);
            this.ViewsParent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ViewsParent.Location = new System.Drawing.Point(213, 0);
            this.ViewsParent.Name = "ViewsParent";
            this.ViewsParent.Size = new System.Drawing.Size(571, 522);
            this.ViewsParent.TabIndex = 3;
            // 
            // pnlViews
            // 
            this.pnlViews.BackColor = System.Drawing.Color.White;
            this.pnlViews.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlViews.Location = new System.Drawing.Point(0, 9);
            this.pnlViews.Margin = new System.Windows.Forms.Padding(0);
            this.pnlViews.Name = "pnlViews";
            this.pnlViews.Size = new System.Drawing.Size(571, 518);
            this.pnlViews.TabIndex = 8;
            // 
            // pnlSplit3
            // 
            this.pnlSplit3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlSplit3.Location = new System.Drawing.Point(0, 518);
            this.pnlSplit3.Name = "pnlSplit3";
            this.pnlSplit3.Size = new System.Drawing.Size(571, 4);
            this.pnlSplit3.TabIndex = 7;
            // 
            // pnlTopSplitLine
            // 
            this.pnlTopSplitLine.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTopSplitLine.Location = new System.Drawing.Point(0, 0);
            this.pnlTopSplitLine.Name = "pnlTopSplitLine";
            this.pnlTopSplitLine.Size = new System.Drawing.Size(571, 9);
            this.pnlTopSplitLine.TabIndex = 6;
            // 
            // splTasks
            // 
            this.splTasks.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.splTasks.Location = new System.Drawing.Point(210, 0);
            this.splTasks.MinExtra = 210;
            this.splTasks.MinSize = 210;
            this.splTasks.Name = "splTasks";
            this.splTasks.Size = new System.Drawing.Size(1, 522);
            this.splTasks.TabIndex = 4;
            this.splTasks.TabStop = false;
            // 
            // Tasks
            // 
            this.Tasks.Controls.Add(this.pnlTasks);
            this.Tasks.Dock = System.Windows.Forms.DockStyle.Left;
            this.Tasks.Location = new System.Drawing.Point(0, 0);
            this.Tasks.MinimumSize = new System.Drawing.Size(210, 0);
            this.Tasks.Name = "Tasks";
            this.Tasks.Size = new System.Drawing.Size(210, 522);
            this.Tasks.TabIndex = 2;
            // 
            // pnlTasks
            // 
            this.pnlTasks.AutoScroll = true;
            this.pnlTasks.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(104)))), ((int)(((byte)(107)))));
            this.pnlTasks.Controls.Add(this.LeftPanelSplitContainer);
            this.pnlTasks.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlTasks.Location = new System.Drawing.Point(0, 0);
            this.pnlTasks.Margin = new System.Windows.Forms.Padding(0);
            this.pnlTasks.Name = "pnlTasks";
            this.pnlTasks.Size = new System.Drawing.Size(210, 522);
            this.pnlTasks.TabIndex = 2;
            // 
            // LeftPanelSplitContainer
            // 
            this.LeftPanelSplitContainer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(73)))), ((int)(((byte)(75)))));
            this.LeftPanelSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LeftPanelSplitContainer.IsSplitterFixed = true;
            this.LeftPanelSplitContainer.Location = new System.Drawing.Point(0, 0);
            this.LeftPanelSplitContainer.Name = "LeftPanelSplitContainer";
            this.LeftPanelSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // LeftPanelSplitContainer.Panel1
            // 
            this.LeftPanelSplitContainer.Panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(104)))), ((int)(((byte)(107)))));
            this.LeftPanelSplitContainer.Panel1.Controls.Add(this.AccountInfoElementHost);
            this.LeftPanelSplitContainer.Panel1.Controls.Add(this.MenuElementHost);
            // 
            // LeftPanelSplitContainer.Panel2
            // 
            this.LeftPanelSplitContainer.Panel2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(104)))), ((int)(((byte)(107)))));
            this.LeftPanelSplitContainer.Panel2.Controls.Add(this.OperationElementHost);
            this.LeftPanelSplitContainer.Size = new System.Drawing.Size(210, 522);
            this.LeftPanelSplitContainer.SplitterDistance = 414;
            this.LeftPanelSplitContainer.SplitterWidth = 2;
            this.LeftPanelSplitContainer.TabIndex = 0;
            this.LeftPanelSplitContainer.FixedPanel = FixedPanel.Panel2;
            // 
            // AccountInfoElementHost
            // 
            this.AccountInfoElementHost.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.AccountInfoElementHost.BackColor = System.Drawing.Color.Transparent;
            this.AccountInfoElementHost.Location = new System.Drawing.Point(0, 284);
            this.AccountInfoElementHost.Name = "AccountInfoElementHost";
            this.AccountInfoElementHost.Size = new System.Drawing.Size(210, 125);
            this.AccountInfoElementHost.TabIndex = 4;
            this.AccountInfoElementHost.Text = "elementHost1";
            this.AccountInfoElementHost.Child = null;
            // 
            // MenuElementHost
            // 
            this.MenuElementHost.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.MenuElementHost.BackColor = System.Drawing.Color.Transparent;
            this.MenuElementHost.Location = new System.Drawing.Point(0, 0);
            this.MenuElementHost.Name = "MenuElementHost";
            this.MenuElementHost.Size = new System.Drawing.Size(210, 250);
            this.MenuElementHost.TabIndex = 3;
            this.MenuElementHost.Text = "elementHost1";
            this.MenuElementHost.Child = null;
            // 
            // OperationElementHost
            // 
            this.OperationElementHost.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.OperationElementHost.BackColor = System.Drawing.Color.Transparent;
            this.OperationElementHost.Location = new System.Drawing.Point(4, 10);
            this.OperationElementHost.Name = "OperationElementHost";
            this.OperationElementHost.Size = new System.Drawing.Size(205, 90);
            this.OperationElementHost.TabIndex = 6;
            this.OperationElementHost.Text = "OperationElementHost";
            this.OperationElementHost.Child = null;
            // 
            // pnlTop
            // 
            this.pnlTop.BackColor = System.Drawing.Color.WhiteSmoke;
            this.pnlTop.Controls.Add(this.panelLogoControlHost);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Margin = new System.Windows.Forms.Padding(0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.pnlTop.Size = new System.Drawing.Size(792, 70);
            this.pnlTop.TabIndex = 1;
            // 
            // panelLogoControlHost
            // 
            this.panelLogoControlHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelLogoControlHost.Location = new System.Drawing.Point(0, 0);
            this.panelLogoControlHost.Name = "panelLogoControlHost";
            this.panelLogoControlHost.Size = new System.Drawing.Size(792, 70);
            this.panelLogoControlHost.TabIndex = 0;
            this.panelLogoControlHost.Text = "elementHost1";
            this.panelLogoControlHost.Child = this.panelLogoControl;
            // 
            // MainForm
            // 
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(792, 597);
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(this.pnlTop);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(808, 635);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BackupOnlineClient";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MainFormClosing);
            this.Load += new System.EventHandler(this.MainFormLoad);
            this.Shown += new System.EventHandler(this.MainFormShown);
            this.SizeChanged += new System.EventHandler(this.MainFormSizeChanged);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MainFormKeyUp);
            this.pnlMain.ResumeLayout(false);
            this.ViewsParent.ResumeLayout(false);
            this.Tasks.ResumeLayout(false);
            this.pnlTasks.ResumeLayout(false);
            this.LeftPanelSplitContainer.Panel1.ResumeLayout(false);
            this.LeftPanelSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.LeftPanelSplitContainer)).EndInit();
            this.LeftPanelSplitContainer.ResumeLayout(false);
            this.pnlTop.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
        public static bool ActivateDebugWindow;
        public static bool IsMessageDisplayed;
        public GarneVio.Client.Common.Controls.PaintPanel pnlTop;
        private System.Windows.Forms.Integration.ElementHost panelLogoControlHost;
        private PanelLogoControl panelLogoControl;

        public MainForm()
        {
            try
            {
                GarneVio.KnownObjects.Framework.Singleton<Business.Unity.Unity>.Instance.Container.RegisterInstance(System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
                this.Icon = GarneVio.Resources.ResellerResources.Instance.GetTrayIcon("App.ico");
                this.Subject = new GarneVio.Interfaces.Subject(GetType().ToString());
                this.SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
                InitializeComponent();
                this.InitializeCustomControls();
                this.SetBackgroundColor();
                this.DoInitialize();
                this.SetNotifyIcon();
                this.SetTaskbarProgressState(Common.Aero.Interop.ThumbnailProgressState.Normal);
                this.SetViewDescriptions();
                Application.Idle += this.OnIdle;

                CreateControl();

                new System.Threading.Thread(delegate()
                {
                    this.detailsViewWindow.ShowView(this.operationControl);
                }).Start();
                if (ActivateDebugWindow)
                {
                    this.testCompleteExtraInfoForm = new TestCompleteExtraInfo();
                    this.testCompleteExtraInfoForm.Show();
                }
            }
            catch
            {
                throw;
            }
        }

        private void SetBackgroundColor()
        {
            this.pnlMain.BackColor = Style.MainFormColor;
            this.ViewsParent.BackColor = Style.MainFormColor;
            this.pnlSplit3.BackColor = Style.MainFormColor;
            this.pnlTopSplitLine.BackColor = Style.MainFormColor;
            this.splTasks.BackColor = Style.MainFormColor;
            this.Tasks.BackColor = Style.MainFormColor;
            this.pnlTasks.BackColor = Style.MainFormColor;
            this.pnlTop.BackColor = Style.TopFormColor;
        }

        private void InitializeCustomControls() {
            this.menuControl = new GarneVio.Client.WpfForms.MenuControl() {
                Margin = new System.Windows.Thickness(0)
            };
            this.MenuElementHost.Child = this.menuControl;

            this.accountInformationControl = new GarneVio.Client.WpfForms.AccountInformationControl();
            this.AccountInfoElementHost.Child = this.accountInformationControl;

            this.accountInformationControl.AppStatusChanged(ApplicationManager.Proxy.RemoteService.GetAppStatus());

            this.operationControl = new GarneVio.Client.WpfForms.OperationControl();
            this.OperationElementHost.Child = this.operationControl;
            this.LeftPanelSplitContainer.Panel2Collapsed = true;

            this.detailsViewWindow = new GarneVio.Client.Facade.Wpf.Views.Details.DetailsView();
        }

        private readonly object updateProgressionSyncRoot = new object();

        #region IMainForm Members

        public void ActivateView(string view) {
            if (InvokeRequired) {
                Invoke(new MethodInvoker(() => ((Forms.Interfaces.IMainForm)this).ActivateView(view)));
                return;
            }
            SuspendLayout();
            UpdateView();
            Refresh();
            ResumeLayout(true);

            this.menuControl.SetView(view);
        }

        public bool CanExecuteTask(GarneVio.Client.Forms.Facade.Task task)
        {
            return GarneVio.Business.Common.TaskConstants.OPTIONS_TASK == task.View;
        }

        public void DeactivateView(string view)
        {
        }

        public void ExecuteTask(GarneVio.Client.Forms.Facade.Task task)
        {
            if (GarneVio.Business.Common.TaskConstants.OPTIONS_TASK == task.View)
            {
                DoShowOptions();
            }
        }

        public void SetViewEnabled(string viewName, bool enabled)
        {
            this.menuControl.SetEnabled(viewName, enabled);
        }

        #endregion

        public readonly GarneVio.Interfaces.INotifier Subject;

        private readonly TestCompleteExtraInfo testCompleteExtraInfoForm;

        void GarneVio.Interfaces.IObserver.Update(GarneVio.Interfaces.ISubject subject, string mode, object data)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Trace, new object[] { GetType().ToString(), mode }, string.Empty);
            switch (mode)
            {
                case "file-overwrite":
                    PromptOverWriteSync((GarneVio.Business.Common.NotificationConstants.OverwriteData)data);
                    break;
            }
        }


        private bool subscribed;

        private void MakeSubscriptions()
        {
            if (this.subscribed)
            {
                return;
            }

            try
            {
                ApplicationManager.Proxy.Callbacks.UpdateAvailable += GarneVio.KnownObjects.Framework.Singleton<UpdateManager>.Instance.OnUpdateAvailable;
                ApplicationManager.Proxy.Callbacks.UpdateProcessChanged += this.OnUpdateProcessChanged;
                ApplicationManager.Proxy.Callbacks.UpdateErrorOccurred += this.SoftwareUpdaterErrorOccurred;
                ApplicationManager.Proxy.Callbacks.UpdateNotificationOccurred += this.SoftwareUpdaterNotificationOccurred;

                ApplicationManager.Proxy.Callbacks.AppStatusChanged += this.ApplicationStatusChanged;
                ApplicationManager.Proxy.Callbacks.RebootRequired += this.ShowRebootRequiredMessage;
                ApplicationManager.Proxy.Callbacks.GetRunExpiredTaskAnswerHandler = this.ConfirmBackup;
                ApplicationManager.Proxy.Callbacks.GetOverwriteResourceStateHandler = this.SelectOverwriteStatus;
                ApplicationManager.Proxy.Callbacks.AskShutdownNeededHandler = AskTurnOffComputer;
                ApplicationManager.Proxy.Callbacks.IsShutdownCheckedHandler = ShouldShutDownComputer;
                ApplicationManager.Proxy.Callbacks.AppStatusChanged += this.accountInformationControl.AppStatusChanged;

                this.menuControl.MenuHomeEvent += MenuControl_MenuHomeEvent;
                this.menuControl.MenuBackupEvent += MenuControl_MenuBackupEvent;
                this.menuControl.MenuRestoreEvent += MenuControl_MenuRestoreEvent;
                this.menuControl.MenuOptionsEvent += MenuControl_MenuOptionsEvent;
                this.menuControl.MenuReportsEvent += MenuControl_MenuReportsEvent;
                this.menuControl.MenuSupportEvent += MenuControlMenuSupportEvent;
                this.menuControl.MenuAboutEvent += MenuControl_MenuAboutEvent;


                this.accountInformationControl.ChangeAccountInfoFired += AccountInformationControlOnChangeAccountInfoFired;
                ApplicationManager.Proxy.Callbacks.AccountInfoChanged += this.AccountChanged;
                this.operationControl.OnShowDetails += OperationControlOnShowDetails;
                this.operationControl.ProgressPercentChanged += OperationControlProgressPercentChanged;
                this.operationControl.ProgressCompleted += OperationControlProgressCompleted;

                ApplicationManager.Subject.Attach(this);
                subscribed = true;
            }
            catch(Exception exception)
            {
                GarneVio.Logging.LoggerService.LogError("Error in MakeSubscriptions", exception);
			}

        }

        private void OperationControlProgressPercentChanged(object sender, EventArgs eventArgs) {
            OperationControl control = sender as OperationControl;

            if (control != null)
            {
                this.SetTaskbarProgressState(Common.Aero.Interop.ThumbnailProgressState.Indeterminate);
                this.SetTaskbarProgress((float)control.OperationProgressPercent);
            }
        }

        private void OperationControlProgressCompleted(object sender, EventArgs eventArgs) {
            this.SetTaskbarProgressState(Common.Aero.Interop.ThumbnailProgressState.NoProgress);
        }

        private void OperationControlOnShowDetails(object sender, EventArgs e) {
            if (ClientApplicationStatus.Status.IsProcessingBackupOrRestore) {
                this.detailsViewWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                this.detailsViewWindow.Left = this.Left + (this.Width / 2 - this.detailsViewWindow.Width /2);
                this.detailsViewWindow.Top = this.Top + (this.Height / 2 - this.detailsViewWindow.Height /2);
                this.detailsViewWindow.Show();
                if (!this.detailsViewWindow.IsFocused) {
                    this.detailsViewWindow.Focus();
                }
            }
        }

        private void ShowHideMenuItem_Click(object sender, EventArgs e)
        {
            if (Visible)
            {
                Hide();
            }
            else
            {
                ActivateFromTray();
            }

            UpdateTrayCaptions();
        }

        private void AccountInformationControlOnChangeAccountInfoFired(object sender, EventArgs eventArgs) {
            Controller.MainForm.Hide();
            var res = ApplicationManager.OnShowRegistrationWizard();

            Controller.GoHome();
            if (res == DialogResult.OK)
            {
                ServiceManager.Instance.Restart();
                GarneVio.Client.Shared.Helpers.ServiceHelper.WaitServiceForStart(30, 6000);
                GarneVio.KnownObjects.Framework.Singleton<AccountInfoEngineClient>.Instance.RefreshAccount();

                Controller.MainForm.Refresh();
            }
            Controller.MainForm.Show();
        }

        private void MenuControl_MenuAboutEvent(object sender, EventArgs e) {
            Controller.GoTo("about", true);
        }

        void MenuControlMenuSupportEvent(object sender, EventArgs e) {
            Controller.GoTo("help", true);
        }

        private void MenuControl_MenuReportsEvent(object sender, EventArgs e) {
            Controller.GoTo("logs-reports", true);
        }

        private void MenuControl_MenuOptionsEvent(object sender, EventArgs e) {
            Controller.GoTo("options", true);
        }

        private void MenuControl_MenuRestoreEvent(object sender, EventArgs e) {
            Controller.GoTo("remote", true);
        }

        private void MenuControl_MenuBackupEvent(object sender, EventArgs e) {
            Controller.GoTo("local", true);
        }

        private void MenuControl_MenuHomeEvent(object sender, EventArgs e) {
            Controller.GoTo("home", true);
        }

        private void OnUpdateProcessChanged(GarneVio.Client.Shared.Update.UpdateStatus status, long processedBytes, long totalBytes)
        {
            if (status == GarneVio.Client.Shared.Update.UpdateStatus.Releasing)
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.updateProgressionSyncRoot, ref lockTaken);

                    this.CloseUpdateProgressionDialog();
                    ApplicationManager.Exit(true);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.updateProgressionSyncRoot);
                    }
                }
            }
            else if (status == GarneVio.Client.Shared.Update.UpdateStatus.Error)
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.updateProgressionSyncRoot, ref lockTaken);

                    this.CloseUpdateProgressionDialog();
                    UpdateManager.StopClientStarter();
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.updateProgressionSyncRoot);
                    }
                }
            }
            else if (Monitor.TryEnter(this.updateProgressionSyncRoot))
            {
                try
                {
                    if (this.updateProgressionDlg != null)
                    {
                        this.updateProgressionDlg.OnUpdateProgress(status, processedBytes, totalBytes);
                    }
                }
                finally
                {
                    Monitor.Exit(this.updateProgressionSyncRoot);
                }
            }
        }

        private Client.Facade.Wpf.Facade.Dialogs.UpdateProgressionDlg updateProgressionDlg;

        public void ShowUpdateProgressionDialog()
        {
            bool lockTaken = false;

            try
            {
                Monitor.Enter(this.updateProgressionSyncRoot, ref lockTaken);

                if (this.updateProgressionDlg == null)
                {
                    this.updateProgressionDlg = new Client.Facade.Wpf.Facade.Dialogs.UpdateProgressionDlg();
                    this.updateProgressionDlg.OnStartDownload();
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.updateProgressionSyncRoot);
                }
            }
        }

        private GarneVio.Business.Common.OverwriteState SelectOverwriteStatus(string fileName, GarneVio.Business.Backuper.ResourceFileType resourceFileType)
        {
            var data = new GarneVio.Business.Common.NotificationConstants.OverwriteData(fileName, new GarneVio.Business.Common.OverwriteState(GarneVio.Business.Common.OverwriteStatus.Ask, false), resourceFileType);
            if (this.IsHandleCreated)
            {
                this.Invoke(new Action<GarneVio.Business.Common.NotificationConstants.OverwriteData>(this.PromptOverWriteInThread), data);
            }

            return data.Overwrite;
        }
        private GarneVio.Client.Wpf.Facade.Dialogs.WpfYesNoAllDlg dialog;
        public void PromptOverWriteInThread(GarneVio.Business.Common.NotificationConstants.OverwriteData data) {
            var fileName = Alphaleonis.Win32.Filesystem.Path.GetFileName(data.FileName);
            var wording = ResourceStrings.GetString("PROMPT_OVERWRITE");
            try {
                var overwriteStatus = data.Overwrite;
                if (data.ResourceFileType == GarneVio.Business.Backuper.ResourceFileType.PluginSQL)
                    wording = ResourceStrings.GetString("PROMPT_OVERWRITE_SQL_DATABASE");
                if (this.dialog != null) this.dialog.Close();
                dialog = new GarneVio.Client.Wpf.Facade.Dialogs.WpfYesNoAllDlg();
                var name = Client.Shared.Text.MessageFormat.GetTrimmedName(dialog.Query, fileName);
                wording = string.Format(wording, name);

                dialog.DoQueryStatus(ref overwriteStatus, wording, Client.Shared.SystemCore.MessageDialogs.CustomLogo);
                data.Overwrite = overwriteStatus;
            }
            catch (Exception exception) {
                GarneVio.Logging.LoggerService.LogError("Error during execution of the threaded method 'PromptOverWriteInThread'", exception);
            }
        }

        private void PromptOverWriteSync(GarneVio.Business.Common.NotificationConstants.OverwriteData data)
        {
            if (this.IsHandleCreated)
            {
                Client.Shared.SystemCore.ThreadCaller.Synchronize(this, this, Client.Shared.SystemCore.ThreadCaller.InstanceMethodFlags, "PromptOverWriteInThread", data);
            }
        }

        protected override void WndProc(ref Message message)
        {
            try
            {
                switch (message.Msg)
                {
                    case 17:
                        ApplicationManager.Exit(true);
                        break;
                    default:
                        base.WndProc(ref message);
                        break;
                }
            }
            catch
            {
            }
        }

        private void ActivateFromTray()
        {
            if (Controller.IsRefactoredWizardView(Controller.ActiveView))
            {
                Controller.WizardFormRefactored.Show();
                Controller.WizardFormRefactored.Activate();
            }
            else
            {
                if (Controller.IsWizardView(Controller.ActiveView))
                {
                    Controller.WizardForm.Show();
                    Controller.WizardForm.Activate();
                }
                else
                {
                    Show();
                    Activate();

                    UpdateHeight();

                    UpdateView();
                }
            }
        }

        /// <summary>
        /// Application status changed event handler.
        /// </summary>
        /// <param name="newStatus">The new status of the application.</param>
        private void ApplicationStatusChanged(GarneVio.Entities.IAppStatus newStatus)
        {
            this.UpdateView();
        }

        private void CloseUpdateProgressionDialog()
        {
            if (this.updateProgressionDlg != null)
            {
                this.updateProgressionDlg.OnFinishDownload();
                this.updateProgressionDlg = null;
            }
        }

        private GarneVio.Entities.BackupRunAnswers ConfirmBackup(string taskName)
        {
            var data = new GarneVio.Business.Common.NotificationConstants.BackupRunAnswerData(taskName);
            if (this.IsHandleCreated)
            {
                this.Invoke(new Action<GarneVio.Business.Common.NotificationConstants.BackupRunAnswerData>(this.ConfirmBackupInThread), data);
            }

            return data.Answer;
        }

        private void ConfirmBackupInThread(GarneVio.Business.Common.NotificationConstants.BackupRunAnswerData data)
        {
            var startBackupWindow = new StartBackupWindow(GarneVio.Resources.ResellerResources.Instance, data.TaskName);
            startBackupWindow.ShowDialog();

            data.Answer = startBackupWindow.BackupRunAnswer;
        }

        private void Dispose()
        {
            ApplicationManager.Proxy.Callbacks.AppStatusChanged -= this.ApplicationStatusChanged;
            ApplicationManager.Proxy.Callbacks.AccountInfoChanged -= this.AccountChanged;
            ApplicationManager.Proxy.Callbacks.UpdateProcessChanged -= this.OnUpdateProcessChanged;
            ApplicationManager.Proxy.Callbacks.UpdateErrorOccurred -= this.SoftwareUpdaterErrorOccurred;
            ApplicationManager.Proxy.Callbacks.UpdateNotificationOccurred -= this.SoftwareUpdaterNotificationOccurred;
            ApplicationManager.Proxy.Callbacks.RebootRequired -= this.ShowRebootRequiredMessage;
            ApplicationManager.Proxy.Callbacks.AppStatusChanged -= this.accountInformationControl.AppStatusChanged;
            ApplicationManager.Subject.Detach(this);
            this.detailsViewWindow.Close();
        }

        private void DoInitialize()
        {
            try
            {
                /* load plugins once */
                PluginsHelper.InitPlugins();

                this.UpdateTimerTick(this.tmrUpdate, new EventArgs());
            }
            catch (Exception exception)
            {
                GarneVio.Logging.LoggerService.LogError("Error in DoInitialize", exception);
            }
        }

        private void DoShowOptions()
        {
            GarneVio.Entities.Settings.ServiceSettings settings = RemoteServiceSettings.Settings;
            if (GarneVio.Client.Options.Facade.OptionsDialogController.CallOptionsDialog(settings))
            {
                if (!Alphaleonis.Win32.Filesystem.Directory.Exists(settings.TempDirectory))
                {
                    Alphaleonis.Win32.Filesystem.Directory.CreateDirectory(settings.TempDirectory);
                }

                if (GarneVio.KnownObjects.Framework.Singleton<GarneVio.Entities.Settings.ClientSettingsEngine>.Instance.Settings.LanguageChanged)
                {
                    GarneVio.Service.Communication.CommunicationService.Service.ChangeDefaultLaungage(Resources.ClientCulture.GetClientLanguageType(GarneVio.KnownObjects.Framework.Singleton<GarneVio.Entities.Settings.ClientSettingsEngine>.Instance.Settings.Language));
                }

                if (GarneVio.KnownObjects.Framework.Singleton<GarneVio.Entities.Settings.ClientSettingsEngine>.Instance.Settings.LanguageChanged || settings.TempDirectoryChanged || settings.SQLSettingsChanged || settings.ExchangeSettingsChanged || settings.DiagnosticsChanged || settings.MAPISettingsChanged || settings.LogReportsChanged)
                {
                    if (GarneVio.Client.Shared.SystemCore.MessageDialogs.QueryMessage(ResourceStrings.GetString("SETTINGS_CHANGED"), true))
                    {
                        try
                        {
                            ServiceManager.Instance.Restart();
                            ApplicationManager.Exit(true);
                            GarneVio.KnownObjects.Framework.Singleton<ApplicationManager>.Instance.RelaunchClient();
                        }
                        catch (Exception ex)
                        {
                            GarneVio.Business.ExceptionHandling.ExceptionHandler.Catch(ex, "MainForm.DoShowOptions");
                        }
                    }

                    GarneVio.KnownObjects.Framework.Singleton<GarneVio.Entities.Settings.ClientSettingsEngine>.Instance.Settings.LanguageChanged = false;
                    settings.SQLSettingsChanged = false;
                    settings.ExchangeSettingsChanged = false;
                    settings.DiagnosticsChanged = false;
                    settings.MAPISettingsChanged = false;
                    settings.LogReportsChanged = false;
                }

                UpdateView();
            }
            else
            {
                RemoteServiceSettings.Load();
            }
        }

        private static string GetAccountDisplaySize(GarneVio.Entities.IAccountInfo accountInfo)
        {
            double maxSize = (double)accountInfo.MaxSize;
            string maxSizeString;
            if (maxSize == -1.0)
                maxSizeString = ResourceStrings.GetString("ACCOUNT_UNLIMITED");
            else if (maxSize < 1000.0)
                maxSizeString = maxSize.ToString() + " MB";
            else if (maxSize < 1000000.0)
                maxSizeString = (maxSize / 1000.0).ToString() + " GB";
            else
                maxSizeString = (maxSize / 1000000.0).ToString() + " TB";
            return maxSizeString;
        }

        private void AccountChanged(GarneVio.Entities.IAccountInfo newAccount)
        {
            if (this.IsHandleCreated)
            {
                this.Invoke(new MethodInvoker(this.UpdateView));
            }
        }

        private void MainFormShown(object sender, EventArgs e)
        {
            this.UpdateAccountDetails(GarneVio.KnownObjects.Framework.Singleton<AccountInfoEngineClient>.Instance.Account);
            this.MakeSubscriptions();
        }

        private void UpdateAccountDetails(GarneVio.Entities.IAccountInfo accountInfo)
        {
            string accountName = ResourceStrings.GetString("UNKNOWN_ACCOUNT");
            string maxSizeString = ResourceStrings.GetString("UNKNOWN_ACCOUNT");
            string usageString = ResourceStrings.GetString("UNKNOWN");

            string applicationStatus = ClientApplicationStatus.RenderStatus();

            int usage = 0;
            bool isUnlimited = true;

            if (accountInfo != null)
            {
                string maxSizeTemp = "0 B";

                if (accountInfo.MaxSize.ToString() != " ")
                {
                    maxSizeTemp = GetAccountDisplaySize(accountInfo);
                }
                maxSizeString = maxSizeTemp;
                accountName = RemoteServiceSettings.Settings.Account.UserName;
                usageString = GarneVio.KnownObjects.Framework.Singleton<AccountInfoEngineClient>.Instance.GetAccountUsageText();
                usage = GarneVio.KnownObjects.Framework.Singleton<AccountInfoEngineClient>.Instance.GetAccountUsage();
                isUnlimited = GarneVio.KnownObjects.Framework.Singleton<AccountInfoEngineClient>.Instance.IsUnlimited;
            }
            this.accountInformationControl.SetAccountInfo(accountName, maxSizeString, usageString, applicationStatus, usage, isUnlimited);
        }

        private void UpdateAccountStatus()
        {
            this.accountInformationControl.SetAccountInfoStatus(ClientApplicationStatus.RenderStatus());
        }

        private void UpdateHeight()
        {
            try
            {
                int maxHeight = Screen.AllScreens[0].Bounds.Height;
                int controlCount = this.pnlTasks.Controls.Count;
                if (controlCount == 0)
                {
                    return;
                }
                int tasksHeight = 0;
                for (int i = 0; i < controlCount; i++)
                {
                    if (this.pnlTasks.Controls[i] is GarneVio.Client.XPTaskBar.Expando)
                    {
                        tasksHeight += this.pnlTasks.Controls[i].Size.Height;
                    }
                }
                int diff = tasksHeight - this.pnlTasks.Size.Height;
                if (diff > 0)
                {
                    int newHeight = this.Height;
                    if ((newHeight + diff) > maxHeight)
                    {
                        newHeight = maxHeight;
                    }
                    else
                    {
                        newHeight += diff;
                    }
                    this.Height = newHeight;
                }
            }
            catch (Exception exception)
            {
                GarneVio.Logging.LoggerService.LogError("Exception in UpdateHeight", exception);
            }
        }

        private void UpdateTrayCaptions()
        {
            this.mniShowHide.Text = ResourceStrings.GetString(this.Visible ? "TRAY_MENU_HIDE" : "TRAY_MENU_SHOW");
            this.mniExit.Text = ResourceStrings.GetString("TRAY_MENU_EXIT");
        }

        private void UpdateTrayIcon()
        {
            this.NotifyIcon.Text = GarneVio.Resources.ResellerResources.Instance.Title + "\r\n" + ResourceStrings.GetString("APP_STATUS") + ClientApplicationStatus.RenderStatus();
            this.SetNotifyIcon();
        }

        private void UpdateView()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(this.UpdateView));             
                return;
            }

            try
            {
                this.Tasks.Visible = true;
                this.splTasks.Visible = true;

                UpdateAccountDetails(GarneVio.KnownObjects.Framework.Singleton<AccountInfoEngineClient>.Instance.Account);

                if (GarneVio.KnownObjects.Framework.Singleton<AccountInfoEngineClient>.Instance.Account == null)
                {
                    return;
                }

                var operationStarted = ClientApplicationStatus.Status.IsProcessingBackupOrRestore || ClientApplicationStatus.Status.IsDeleting;

                this.operationControl.UpdateOperationStatus(ClientApplicationStatus.Status, operationStarted);
                this.LeftPanelSplitContainer.Panel2Collapsed = !operationStarted;
                this.UpdateAccountStatus();
                if (ClientApplicationStatus.Status.CanBackup) {
                    Controller.TasksController.EnableTask("local");
                }
                else {
                    Controller.TasksController.DisableTask("local");
                }
                if (ClientApplicationStatus.Status.CanRestore) {
                    Controller.TasksController.EnableTask("remote");
                }
                else {
                    Controller.TasksController.DisableTask("remote");
                }
                if (!GarneVio.KnownObjects.Framework.Singleton<UpdateManager>.Instance.IsUpdateInProgress) {
                    this.UpdateTrayIcon();
                }
            }
            catch (Exception exception)
            {
                GarneVio.Logging.LoggerService.LogError("Error in UpdateWindow", exception);
            }
        }

        public void StartTask(GarneVio.Business.Scheduler.Abstract.AbstractSchedulePluginTask task)
        {
            if (ClientApplicationStatus.Status.IsStatusOnline && (task != null))
            {
                GarneVio.KnownObjects.Framework.Singleton<ServerFolderSizeCache>.Instance.Reset();
                ApplicationManager.Proxy.RemoteService.StartBackupByName(task.TaskName);
            }
        }

        public void OnIdle(object sender, EventArgs e)
        {
            if (ApplicationManager.RegistrationWizardController.IsInProgress)
            {
                return;
            }

            try
            {
                if (RemoteServiceSettings.Settings.PluginsReady)
                {
                    if (!Client.Forms.Configuration.UserInterfaceConfiguration.PluginsInitiliazed)
                    {
                        Client.Forms.Configuration.UserInterfaceConfiguration.SetPluginsInitialized(
                            true, ResourceStrings.GetString("LOCALSTORAGELABEL_TRIMMED"));
                        Controller.GoTo(Controller.ActiveView ?? Controller.HomeView, true);
                    }
                }
                else
                {
                    Client.Forms.Configuration.UserInterfaceConfiguration.SetPluginsInitialized(false,
                                                                                                string.Format(
                                                                                                    "{0} ({1})",
                                                                                                    ResourceStrings
                                                                                                        .GetString
                                                                                                        ("LOCALSTORAGELABEL_TRIMMED"),
                                                                                                    ResourceStrings
                                                                                                        .GetString
                                                                                                        ("INITPLUGINS")));
                }

                var view = Controller.GetViewInstance(Controller.ActiveView ?? Controller.HomeView) as Forms.Interfaces.IViewIdle;
                if (view != null)
                {
                    view.DoIdle();
                }
            }
            catch (Exception)
            {
                try
                {
                    GarneVio.KnownObjects.Framework.Singleton<ApplicationManager>.Instance.ReconnectToService();
                }
                catch (Exception ex)
                {
                    GarneVio.Business.ExceptionHandling.ExceptionHandler.Catch(ex, "MainForm.OnIdle");
                }
            }
        }

        private void ExitMenuItem_Click(object sender, EventArgs e)
        {
            var exitQuestion = ResourceStrings.GetString("APPLICATION_EXIT_QUERY");
            var result = MessageBox.Show(exitQuestion, GarneVio.Resources.ResellerResources.Instance.Title, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2);
            if (result == DialogResult.Cancel)
            {
                return;
            }

            ApplicationManager.Exit(false);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private DockStyle GetLogoAlignment()
        {
            DockStyle logoAlign = DockStyle.Right;

            try
            {
                Type type = typeof(GarneVio.Resources.ResellerResources);
                System.Reflection.PropertyInfo logoProperty = type.GetProperty("LogoAlignment");

                if (logoProperty != null)
                {
                    object logoValue = logoProperty.GetValue(GarneVio.Resources.ResellerResources.Instance, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetField, null, null, null);
                    
                    if (logoValue != null)
                    {
                        logoAlign = (DockStyle)logoValue;
                    }
                }
            }
            catch (MissingMethodException)
            {
            }

            return logoAlign;
        }

        private void MainFormClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            GarneVio.Entities.Settings.ServiceSettings settings = RemoteServiceSettings.Settings;
            if (!settings.StartedWithoutAccountName)
            {
                if (GarneVio.KnownObjects.Framework.Singleton<GarneVio.Entities.Settings.ClientSettingsEngine>.Instance.Settings.MinimizeToTray)
                {
                    this.Hide();
                }
                else
                {
                    ExitMenuItem_Click(sender, new EventArgs());
                }
            }
            else
            {
                settings.Account.UserName = string.Empty;
                settings.Account.Password = string.Empty;
                RemoteServiceSettings.Settings = settings;
                ApplicationManager.Exit(true);
                if (this.updateProgressionDlg != null)
                {
                    this.updateProgressionDlg.Close();
                }
            }
        }

        private void MainFormKeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.Handled == false)
            {
                switch (Controller.ActiveView)
                {
                    case "task-data":

                        if (e.KeyCode == System.Windows.Forms.Keys.F5)
                        {
                            GarneVio.Client.Views.LocalSystemView localSystemView = (GarneVio.Client.Views.LocalSystemView)Controller.GetViewInstance(Controller.ActiveView);
                            localSystemView.KeyF5Pressed();
                            e.Handled = true;
                        }
                        break;

                    case "remote":

                        if (e.KeyCode == System.Windows.Forms.Keys.F5)
                        {
                            GarneVio.Client.Views.Main.SystemView systemView = (GarneVio.Client.Views.Main.SystemView)Controller.GetViewInstance(Controller.ActiveView);
                            systemView.KeyF5Pressed();
                            e.Handled = true;

                        }
                        break;

                    default:
                        break;
                }
            }

        }

        private void MainFormLoad(object sender, EventArgs e)
        {
            this.Text = GarneVio.Resources.ResellerResources.Instance.Title;

            this.tmrUpdate.Enabled = true;

            this.panelLogoControl.SetImage(GarneVio.Resources.ResellerResources.Instance.GetLogo60Pixels());

            this.UpdateHeight();
            this.MainFormSizeChanged(this, null);
        }

        private void MainFormSizeChanged(object sender, EventArgs e)
        {
            if (this.Width < 800 || this.Height < 597)
            {
                this.Width = 800;
                this.Height = 597;
            }
        }

        private void NotifyIconDoubleClick(object sender, EventArgs e)
        {
            ActivateFromTray();
        }

        private void UpdateTimerTick(object sender, EventArgs e)
        {
            if (this.tmrUpdate.Interval == 65536)
            {
                this.tmrUpdate.Interval = 3600000;
            }
        }

        private void TrayMenuPopup(object sender, EventArgs e)
        {
            this.UpdateTrayCaptions();
        }

        private bool ShouldShutDownComputer()
        {
            return this.detailsViewWindow.ShutdownChecked;
        }

        private bool AskTurnOffComputer()
        {
            if (this.InvokeRequired)
            {
                object result = this.Invoke(new Func<bool>(this.AskTurnOffComputer));
                return (bool)result;
            }

            return GarneVio.Client.Wpf.Facade.Dialogs.WpfShutdownSystemTimerDlg.PopupDialog();
        }

        private void ShowRebootRequiredMessage()
        {
            var message = ResourceStrings.GetString("RESTORE_SYSTEMSTATE_WILL_BE_COMPLETED_AFTER_RESTART");
            var result = MessageBox.Show(this, message, GarneVio.Resources.ResellerResources.Instance.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            if (result == DialogResult.Yes)
            {
                GarneVio.Client.Shared.SystemCore.Win32.Win32Helper.ShutdownSystem(GarneVio.Client.Shared.SystemCore.Enums.ShutdownFlags.REBOOT);
            }
        }

        private void SoftwareUpdaterErrorOccurred()
        {
            if (this.updateProgressionDlg != null)
            {
                this.updateProgressionDlg.Dispatcher.BeginInvoke(new MethodInvoker(this.updateProgressionDlg.Close));
            }

            UpdateManager.StopClientStarter();
        }

        private void SoftwareUpdaterNotificationOccurred(string message)
        {
            if (message != null)
            {
                MessageBox.Show(this, message, GarneVio.Resources.ResellerResources.Instance.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void SetNotifyIcon()
        {
            string iconFileName = "App.ico";

            try
            {
                if (ClientApplicationStatus.Status.IsBackuping)
                {
                    iconFileName = "UpLoad.ico";
                }
                else if (ClientApplicationStatus.Status.IsRestoring)
                {
                    iconFileName = "DownLoad.ico";
                }
            }
            catch
            {
            }

            System.Drawing.Icon icon = GarneVio.Resources.ResellerResources.Instance.GetTrayIcon(iconFileName);
            this.NotifyIcon.Icon = icon;

            this.SetOverlayImage(iconFileName == "App.ico" ? null : icon);
        }

        private void SetOverlayImage(System.Drawing.Icon icon)
        {
            this.SetTaskbarOverlayIcon(icon, "Overlay");
        }

        private void SetViewDescriptions()
        {
            Client.Forms.Configuration.UserInterfaceConfiguration.SetViewDescription("task", ResourceStrings.GetString("MANAGETASK_VIEW"), ResourceStrings.GetString("VIEWOPTIONS_TRIMMED"));
            Client.Forms.Configuration.UserInterfaceConfiguration.SetViewDescription("home", ResourceStrings.GetString("HOMELABEL_TRIMMED"), ResourceStrings.GetString("VIEWOPTIONS_TRIMMED"));
            Client.Forms.Configuration.UserInterfaceConfiguration.SetViewDescription("local", ResourceStrings.GetString("LOCALSTORAGELABEL_TRIMMED") + " (" + ResourceStrings.GetString("INITPLUGINS") + ")", ResourceStrings.GetString("VIEWOPTIONS_TRIMMED"));
            Client.Forms.Configuration.UserInterfaceConfiguration.SetViewDescription("task-data", ResourceStrings.GetString("MANAGETASKS_DATAVIEW"), ResourceStrings.GetString("VIEWOPTIONS_TRIMMED"));
            Client.Forms.Configuration.UserInterfaceConfiguration.SetViewDescription("remote", ResourceStrings.GetString("BASTORAGELABEL_TRIMMED"), ResourceStrings.GetString("VIEWOPTIONS_TRIMMED"));
            Client.Forms.Configuration.UserInterfaceConfiguration.SetViewDescription("schedule", ResourceStrings.GetString("EXPMANAGETASKS"), ResourceStrings.GetString("VIEWOPTIONS_TRIMMED"));
            Client.Forms.Configuration.UserInterfaceConfiguration.SetViewDescription("schedule-filter", ResourceStrings.GetString("MANAGETASKS_FILTERVIEW"), ResourceStrings.GetString("VIEWOPTIONS_TRIMMED"));
            Client.Forms.Configuration.UserInterfaceConfiguration.SetViewDescription("schedule-localbackup", ResourceStrings.GetString("MANAGETASKS_FILTERVIEW"), ResourceStrings.GetString("VIEWOPTIONS_TRIMMED"));
            Client.Forms.Configuration.UserInterfaceConfiguration.SetViewDescription("help", ResourceStrings.GetString("VIEWHELPLABEL_TRIMMED"), ResourceStrings.GetString("VIEWOPTIONS_TRIMMED"));
            Client.Forms.Configuration.UserInterfaceConfiguration.SetViewDescription("logs-reports", ResourceStrings.GetString("VIEWLOGSANDREPORTSLABEL_TRIMMED"), ResourceStrings.GetString("VIEWOPTIONS_TRIMMED"));
            Client.Forms.Configuration.UserInterfaceConfiguration.SetViewDescription("schedule-task", ResourceStrings.GetString("MANAGETASKS_SCHEDULEVIEW"), ResourceStrings.GetString("VIEWOPTIONS_TRIMMED"));
            Client.Forms.Configuration.UserInterfaceConfiguration.SetViewDescription("logs", ResourceStrings.GetString("VIEWLOGSLABEL_TRIMMED"), ResourceStrings.GetString("VIEWOPTIONS_TRIMMED"));
            Client.Forms.Configuration.UserInterfaceConfiguration.SetViewDescription("reports", ResourceStrings.GetString("VIEWREPORTSLABEL_TRIMMED"), ResourceStrings.GetString("VIEWOPTIONS_TRIMMED"));
            Client.Forms.Configuration.UserInterfaceConfiguration.SetViewDescription("options", ResourceStrings.GetString("VIEWOPTIONS_TRIMMED"), ResourceStrings.GetString("VIEWOPTIONS_TRIMMED"));
            Client.Forms.Configuration.UserInterfaceConfiguration.SetViewDescription("about", ResourceStrings.GetString("VIEWABOUT_TRIMMED"), ResourceStrings.GetString("VIEWOPTIONS_TRIMMED"));
            Client.Forms.Configuration.UserInterfaceConfiguration.SetViewDescription("backuptabview", ResourceStrings.GetString("MANAGETASK_VIEW"), ResourceStrings.GetString("VIEWOPTIONS_TRIMMED"));
        }

        private Client.WpfForms.MenuControl menuControl;
        private Client.WpfForms.AccountInformationControl accountInformationControl;
        private Client.WpfForms.OperationControl operationControl;
        private Client.Facade.Wpf.Views.Details.DetailsView detailsViewWindow;
    }
}
