namespace GarneVio.Client.Views.Main
{
    partial class HomeView
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.pnlMain = new GarneVio.Client.Common.Controls.CustomPanel();
            this.panel1 = new GarneVio.Client.Common.Controls.CustomPanel();
            this.panelWizardAndMessage = new GarneVio.Client.Common.Controls.CustomPanel();
            this.tlpInfoMessageMigrated = new System.Windows.Forms.TableLayoutPanel();
            this.lblInfoMessageMigrated = new System.Windows.Forms.Label();
            this.lblLinkZenbevelWebConsole = new System.Windows.Forms.LinkLabel();
            this.lblInfoMessageBox = new System.Windows.Forms.LinkLabel();
            this.lblLastBackupPanel = new System.Windows.Forms.Label();
            this.panel7 = new GarneVio.Client.Common.Controls.CustomPanel();
            this.panel4 = new GarneVio.Client.Common.Controls.CustomPanel();
            this.panForBorder = new GarneVio.Client.Common.Controls.CustomPanel();
            this.listViewTasks = new System.Windows.Forms.ListView();
            this.colTaskName = new System.Windows.Forms.ColumnHeader();
            this.colTaskDate = new System.Windows.Forms.ColumnHeader();
            this.colTaskStatus = new System.Windows.Forms.ColumnHeader();
            this.lblNextDateTime = new System.Windows.Forms.Label();
            this.lblNextTaskStart = new System.Windows.Forms.Label();
            this.groupBoxBackups = new System.Windows.Forms.GroupBox();
            this.panelStatus1 = new GarneVio.Client.Common.Controls.CustomPanel();
            this.panelStatusIn = new GarneVio.Client.Common.Controls.CustomPanel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lblLastBackupStatus = new System.Windows.Forms.Label();
            this.lblLastBackup = new System.Windows.Forms.Label();
            this.picLastBackupStatus = new System.Windows.Forms.PictureBox();
            this.lblLastBackupStatusMsg = new System.Windows.Forms.Label();
            this.panelUpdateAvailable = new GarneVio.Client.Common.Controls.CustomPanel();
            this.flowLayoutPanelUpdateAvailable = new System.Windows.Forms.FlowLayoutPanel();
            this.lblUpdateInformation = new System.Windows.Forms.Label();
            this.lblLinkDownloadUpdate = new System.Windows.Forms.LinkLabel();
            this.pnlMain.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panelWizardAndMessage.SuspendLayout();
            this.tlpInfoMessageMigrated.SuspendLayout();
            this.panel7.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panForBorder.SuspendLayout();
            this.panelStatus1.SuspendLayout();
            this.panelStatusIn.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLastBackupStatus)).BeginInit();
            this.panelUpdateAvailable.SuspendLayout();
            this.flowLayoutPanelUpdateAvailable.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.AutoScroll = true;
            this.pnlMain.BackColor = System.Drawing.Color.White;
            this.pnlMain.BorderColor = System.Drawing.Color.FromArgb(238, 238, 238);
            this.pnlMain.Controls.Add(this.panel1);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 0);
            this.pnlMain.Margin = new System.Windows.Forms.Padding(0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(647, 414);
            this.pnlMain.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.BorderColor = System.Drawing.Color.White;
            this.panel1.BorderWidth = 0;
            this.panel1.Controls.Add(this.panelWizardAndMessage);
            this.panel1.Controls.Add(this.lblLastBackupPanel);
            this.panel1.Controls.Add(this.panel7);
            this.panel1.Controls.Add(this.panelStatus1);
            this.panel1.Controls.Add(this.panelUpdateAvailable);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(647, 414);
            this.panel1.TabIndex = 10;
            // 
            // panelWizardAndMessage
            // 
            this.panelWizardAndMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelWizardAndMessage.BackColor = System.Drawing.Color.Transparent;
            this.panelWizardAndMessage.BorderColor = System.Drawing.Color.White;
            this.panelWizardAndMessage.BorderWidth = 0;
            this.panelWizardAndMessage.Controls.Add(this.tlpInfoMessageMigrated);
            this.panelWizardAndMessage.Controls.Add(this.lblInfoMessageBox);
            this.panelWizardAndMessage.Location = new System.Drawing.Point(16, 85);
            this.panelWizardAndMessage.Margin = new System.Windows.Forms.Padding(0);
            this.panelWizardAndMessage.Name = "panelWizardAndMessage";
            this.panelWizardAndMessage.Size = new System.Drawing.Size(615, 75);
            this.panelWizardAndMessage.TabIndex = 61;
            // 
            // tlpInfoMessageMigrated
            // 
            this.tlpInfoMessageMigrated.ColumnCount = 2;
            this.tlpInfoMessageMigrated.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpInfoMessageMigrated.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpInfoMessageMigrated.Controls.Add(this.lblInfoMessageMigrated, 0, 0);
            this.tlpInfoMessageMigrated.Controls.Add(this.lblLinkZenbevelWebConsole, 1, 0);
            this.tlpInfoMessageMigrated.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.tlpInfoMessageMigrated.Location = new System.Drawing.Point(20, 20);
            this.tlpInfoMessageMigrated.Margin = new System.Windows.Forms.Padding(0);
            this.tlpInfoMessageMigrated.Name = "tlpInfoMessageMigrated";
            this.tlpInfoMessageMigrated.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.tlpInfoMessageMigrated.RowCount = 1;
            this.tlpInfoMessageMigrated.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpInfoMessageMigrated.Size = new System.Drawing.Size(580, 35);
            this.tlpInfoMessageMigrated.TabIndex = 4;
            this.tlpInfoMessageMigrated.Visible = false;
            // 
            // lblInfoMessageMigrated
            // 
            this.lblInfoMessageMigrated.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblInfoMessageMigrated.AutoSize = true;
            this.lblInfoMessageMigrated.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.lblInfoMessageMigrated.Location = new System.Drawing.Point(10, 7);
            this.lblInfoMessageMigrated.Margin = new System.Windows.Forms.Padding(0);
            this.lblInfoMessageMigrated.Name = "lblInfoMessageMigrated";
            this.lblInfoMessageMigrated.Size = new System.Drawing.Size(195, 20);
            this.lblInfoMessageMigrated.TabIndex = 0;
            this.lblInfoMessageMigrated.Text = "Manage your backup tasks in";
            // 
            // lblLinkZenbevelWebConsole
            // 
            this.lblLinkZenbevelWebConsole.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblLinkZenbevelWebConsole.AutoSize = true;
            this.lblLinkZenbevelWebConsole.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.lblLinkZenbevelWebConsole.LinkColor = System.Drawing.Color.FromArgb(0, 114, 188);
            this.lblLinkZenbevelWebConsole.Location = new System.Drawing.Point(205, 7);
            this.lblLinkZenbevelWebConsole.Margin = new System.Windows.Forms.Padding(0);
            this.lblLinkZenbevelWebConsole.Name = "lblLinkZenbevelWebConsole";
            this.lblLinkZenbevelWebConsole.Size = new System.Drawing.Size(199, 20);
            this.lblLinkZenbevelWebConsole.TabIndex = 1;
            this.lblLinkZenbevelWebConsole.TabStop = true;
            this.lblLinkZenbevelWebConsole.Text = "the new web-console";
            // 
            // lblInfoMessageBox
            // 
            this.lblInfoMessageBox.ActiveLinkColor = System.Drawing.Color.Black;
            this.lblInfoMessageBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblInfoMessageBox.BackColor = System.Drawing.Color.FromArgb(236, 238, 238);
            this.lblInfoMessageBox.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblInfoMessageBox.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInfoMessageBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblInfoMessageBox.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.lblInfoMessageBox.LinkColor = System.Drawing.Color.Black;
            this.lblInfoMessageBox.Location = new System.Drawing.Point(20, 20);
            this.lblInfoMessageBox.Name = "lblInfoMessageBox";
            this.lblInfoMessageBox.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.lblInfoMessageBox.Size = new System.Drawing.Size(580, 35);
            this.lblInfoMessageBox.TabIndex = 3;
            this.lblInfoMessageBox.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblInfoMessageBox.VisitedLinkColor = System.Drawing.Color.Black;
            this.lblInfoMessageBox.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LblInfoMessageBoxLinkClicked);
            // 
            // lblLastBackupPanel
            // 
            this.lblLastBackupPanel.AutoSize = true;
            this.lblLastBackupPanel.BackColor = System.Drawing.Color.Transparent;
            this.lblLastBackupPanel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblLastBackupPanel.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.lblLastBackupPanel.ForeColor = System.Drawing.Color.FromArgb(64, 153, 207);
            this.lblLastBackupPanel.Location = new System.Drawing.Point(30, 174);
            this.lblLastBackupPanel.Name = "lblLastBackupPanel";
            this.lblLastBackupPanel.Size = new System.Drawing.Size(70, 21);
            this.lblLastBackupPanel.TabIndex = 59;
            this.lblLastBackupPanel.Text = "Backups";
            // 
            // panel7
            // 
            this.panel7.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel7.BackColor = System.Drawing.Color.White;
            this.panel7.BorderColor = System.Drawing.Color.White;
            this.panel7.BorderWidth = 0;
            this.panel7.Controls.Add(this.panel4);
            this.panel7.Location = new System.Drawing.Point(16, 184);
            this.panel7.Margin = new System.Windows.Forms.Padding(0);
            this.panel7.Name = "panel7";
            this.panel7.Size = new System.Drawing.Size(615, 182);
            this.panel7.TabIndex = 58;
            // 
            // panel4
            // 
            this.panel4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel4.BackColor = System.Drawing.Color.White;
            this.panel4.BorderColor = System.Drawing.Color.White;
            this.panel4.BorderWidth = 0;
            this.panel4.Controls.Add(this.panForBorder);
            this.panel4.Controls.Add(this.lblNextDateTime);
            this.panel4.Controls.Add(this.lblNextTaskStart);
            this.panel4.Controls.Add(this.groupBoxBackups);
            this.panel4.Location = new System.Drawing.Point(0, 7);
            this.panel4.Margin = new System.Windows.Forms.Padding(0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(615, 180);
            this.panel4.TabIndex = 0;
            // 
            // panForBorder
            // 
            this.panForBorder.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panForBorder.BackColor = System.Drawing.Color.White;
            this.panForBorder.BorderColor = System.Drawing.Color.FromArgb(199, 211, 213);
            this.panForBorder.Controls.Add(this.listViewTasks);
            this.panForBorder.Location = new System.Drawing.Point(19, 13);
            this.panForBorder.Margin = new System.Windows.Forms.Padding(0);
            this.panForBorder.Name = "panForBorder";
            this.panForBorder.Padding = new System.Windows.Forms.Padding(1);
            this.panForBorder.Size = new System.Drawing.Size(581, 123);
            this.panForBorder.TabIndex = 55;
            // 
            // listViewTasks
            // 
            this.listViewTasks.AllowColumnReorder = true;
            this.listViewTasks.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewTasks.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listViewTasks.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colTaskName,
            this.colTaskDate,
            this.colTaskStatus});
            this.listViewTasks.Font = new System.Drawing.Font("Segoe UI", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.listViewTasks.ForeColor = System.Drawing.Color.Black;
            this.listViewTasks.Location = new System.Drawing.Point(1, 1);
            this.listViewTasks.Margin = new System.Windows.Forms.Padding(0);
            this.listViewTasks.MultiSelect = false;
            this.listViewTasks.Name = "listViewTasks";
            this.listViewTasks.Size = new System.Drawing.Size(579, 121);
            this.listViewTasks.TabIndex = 4;
            this.listViewTasks.UseCompatibleStateImageBehavior = false;
            this.listViewTasks.View = System.Windows.Forms.View.Details;
            this.listViewTasks.DoubleClick += new System.EventHandler(this.ListViewTasksDoubleClick);
            // 
            // colTaskName
            // 
            this.colTaskName.Text = "Last run backup";
            this.colTaskName.Width = 118;
            // 
            // colTaskDate
            // 
            this.colTaskDate.Text = "Date";
            this.colTaskDate.Width = 148;
            // 
            // colTaskStatus
            // 
            this.colTaskStatus.Text = "Status";
            this.colTaskStatus.Width = 166;
            // 
            // lblNextDateTime
            // 
            this.lblNextDateTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblNextDateTime.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.lblNextDateTime.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblNextDateTime.Location = new System.Drawing.Point(193, 158);
            this.lblNextDateTime.Name = "lblNextDateTime";
            this.lblNextDateTime.Size = new System.Drawing.Size(407, 30);
            this.lblNextDateTime.TabIndex = 39;
            this.lblNextDateTime.Text = "No backup scheduled";
            // 
            // lblNextTaskStart
            // 
            this.lblNextTaskStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblNextTaskStart.AutoSize = true;
            this.lblNextTaskStart.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.lblNextTaskStart.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblNextTaskStart.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblNextTaskStart.Location = new System.Drawing.Point(17, 158);
            this.lblNextTaskStart.Name = "lblNextTaskStart";
            this.lblNextTaskStart.Size = new System.Drawing.Size(84, 17);
            this.lblNextTaskStart.TabIndex = 31;
            this.lblNextTaskStart.Text = "Next backup:";
            // 
            // groupBoxBackups
            // 
            this.groupBoxBackups.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxBackups.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.groupBoxBackups.Location = new System.Drawing.Point(408, 176);
            this.groupBoxBackups.Name = "groupBoxBackups";
            this.groupBoxBackups.Size = new System.Drawing.Size(77, 32);
            this.groupBoxBackups.TabIndex = 54;
            this.groupBoxBackups.TabStop = false;
            this.groupBoxBackups.Text = "Backups";
            this.groupBoxBackups.Visible = false;
            // 
            // panelStatus1
            // 
            this.panelStatus1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelStatus1.BackColor = System.Drawing.Color.White;
            this.panelStatus1.BorderColor = System.Drawing.Color.White;
            this.panelStatus1.BorderWidth = 0;
            this.panelStatus1.Controls.Add(this.panelStatusIn);
            this.panelStatus1.Location = new System.Drawing.Point(0, 0);
            this.panelStatus1.Margin = new System.Windows.Forms.Padding(0);
            this.panelStatus1.Name = "panelStatus1";
            this.panelStatus1.Size = new System.Drawing.Size(647, 85);
            this.panelStatus1.TabIndex = 55;
            // 
            // panelStatusIn
            // 
            this.panelStatusIn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelStatusIn.BackColor = System.Drawing.Color.FromArgb(225, 226, 228);
            this.panelStatusIn.BorderColor = System.Drawing.Color.FromArgb(225, 226, 228);
            this.panelStatusIn.Controls.Add(this.tableLayoutPanel1);
            this.panelStatusIn.Controls.Add(this.picLastBackupStatus);
            this.panelStatusIn.Controls.Add(this.lblLastBackupStatusMsg);
            this.panelStatusIn.Location = new System.Drawing.Point(0, 0);
            this.panelStatusIn.Margin = new System.Windows.Forms.Padding(0);
            this.panelStatusIn.Name = "panelStatusIn";
            this.panelStatusIn.Size = new System.Drawing.Size(647, 85);
            this.panelStatusIn.TabIndex = 0;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.lblLastBackupStatus, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblLastBackup, 0, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(97, 19);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(346, 27);
            this.tableLayoutPanel1.TabIndex = 4;
            // 
            // lblLastBackupStatus
            // 
            this.lblLastBackupStatus.AutoSize = true;
            this.lblLastBackupStatus.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblLastBackupStatus.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLastBackupStatus.ForeColor = System.Drawing.Color.Black;
            this.lblLastBackupStatus.Location = new System.Drawing.Point(67, 0);
            this.lblLastBackupStatus.Margin = new System.Windows.Forms.Padding(0);
            this.lblLastBackupStatus.Name = "lblLastBackupStatus";
            this.lblLastBackupStatus.Size = new System.Drawing.Size(37, 25);
            this.lblLastBackupStatus.TabIndex = 2;
            this.lblLastBackupStatus.Text = "OK";
            // 
            // lblLastBackup
            // 
            this.lblLastBackup.AutoSize = true;
            this.lblLastBackup.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblLastBackup.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLastBackup.Location = new System.Drawing.Point(0, 0);
            this.lblLastBackup.Margin = new System.Windows.Forms.Padding(0);
            this.lblLastBackup.Name = "lblLastBackup";
            this.lblLastBackup.Size = new System.Drawing.Size(67, 25);
            this.lblLastBackup.TabIndex = 1;
            this.lblLastBackup.Text = "Status:";
            // 
            // picLastBackupStatus
            // 
            this.picLastBackupStatus.Location = new System.Drawing.Point(33, 19);
            this.picLastBackupStatus.Name = "picLastBackupStatus";
            this.picLastBackupStatus.Size = new System.Drawing.Size(48, 48);
            this.picLastBackupStatus.TabIndex = 3;
            this.picLastBackupStatus.TabStop = false;
            // 
            // lblLastBackupStatusMsg
            // 
            this.lblLastBackupStatusMsg.AutoSize = true;
            this.lblLastBackupStatusMsg.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblLastBackupStatusMsg.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLastBackupStatusMsg.Location = new System.Drawing.Point(99, 49);
            this.lblLastBackupStatusMsg.Name = "lblLastBackupStatusMsg";
            this.lblLastBackupStatusMsg.Size = new System.Drawing.Size(98, 17);
            this.lblLastBackupStatusMsg.TabIndex = 2;
            this.lblLastBackupStatusMsg.Text = "status message";
            // 
            // panelUpdateAvailable
            // 
            this.panelUpdateAvailable.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.panelUpdateAvailable.BackColor = System.Drawing.Color.Transparent;
            this.panelUpdateAvailable.BorderColor = System.Drawing.Color.White;
            this.panelUpdateAvailable.BorderWidth = 0;
            this.panelUpdateAvailable.Controls.Add(this.flowLayoutPanelUpdateAvailable);
            this.panelUpdateAvailable.Location = new System.Drawing.Point(31, 379);
            this.panelUpdateAvailable.Margin = new System.Windows.Forms.Padding(0);
            this.panelUpdateAvailable.Name = "panelUpdateAvailable";
            this.panelUpdateAvailable.Padding = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.panelUpdateAvailable.Size = new System.Drawing.Size(583, 30);
            this.panelUpdateAvailable.TabIndex = 41;
            this.panelUpdateAvailable.Visible = false;
            // 
            // flowLayoutPanelUpdateAvailable
            // 
            this.flowLayoutPanelUpdateAvailable.Controls.Add(this.lblUpdateInformation);
            this.flowLayoutPanelUpdateAvailable.Controls.Add(this.lblLinkDownloadUpdate);
            this.flowLayoutPanelUpdateAvailable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanelUpdateAvailable.Location = new System.Drawing.Point(0, 3);
            this.flowLayoutPanelUpdateAvailable.Name = "flowLayoutPanelUpdateAvailable";
            this.flowLayoutPanelUpdateAvailable.Size = new System.Drawing.Size(583, 24);
            this.flowLayoutPanelUpdateAvailable.TabIndex = 3;
            // 
            // lblUpdateInformation
            // 
            this.lblUpdateInformation.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblUpdateInformation.AutoSize = true;
            this.lblUpdateInformation.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.lblUpdateInformation.Location = new System.Drawing.Point(3, 0);
            this.lblUpdateInformation.MinimumSize = new System.Drawing.Size(185, 30);
            this.lblUpdateInformation.Name = "lblUpdateInformation";
            this.lblUpdateInformation.Size = new System.Drawing.Size(185, 30);
            this.lblUpdateInformation.TabIndex = 1;
            this.lblUpdateInformation.Text = "NEWVERSION";
            // 
            // lblLinkDownloadUpdate
            // 
            this.lblLinkDownloadUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblLinkDownloadUpdate.AutoSize = true;
            this.lblLinkDownloadUpdate.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.lblLinkDownloadUpdate.LinkColor = System.Drawing.Color.FromArgb(0, 114, 188);
            this.lblLinkDownloadUpdate.Location = new System.Drawing.Point(194, 0);
            this.lblLinkDownloadUpdate.MinimumSize = new System.Drawing.Size(210, 30);
            this.lblLinkDownloadUpdate.Name = "lblLinkDownloadUpdate";
            this.lblLinkDownloadUpdate.Size = new System.Drawing.Size(210, 30);
            this.lblLinkDownloadUpdate.TabIndex = 2;
            this.lblLinkDownloadUpdate.TabStop = true;
            this.lblLinkDownloadUpdate.Text = "NEWVERSIONAVAILABLE_LINK";
            this.lblLinkDownloadUpdate.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LblLinkDownloadUpdateLinkClicked);
            this.lblLinkDownloadUpdate.MouseDown += new System.Windows.Forms.MouseEventHandler(this.LblLinkDownloadUpdateMouseDown);
            // 
            // HomeView
            // 
            this.Controls.Add(this.pnlMain);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.Name = "HomeView";
            this.Size = new System.Drawing.Size(647, 414);
            this.pnlMain.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panelWizardAndMessage.ResumeLayout(false);
            this.tlpInfoMessageMigrated.ResumeLayout(false);
            this.tlpInfoMessageMigrated.PerformLayout();
            this.panel7.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.panForBorder.ResumeLayout(false);
            this.panelStatus1.ResumeLayout(false);
            this.panelStatusIn.ResumeLayout(false);
            this.panelStatusIn.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLastBackupStatus)).EndInit();
            this.panelUpdateAvailable.ResumeLayout(false);
            this.flowLayoutPanelUpdateAvailable.ResumeLayout(false);
            this.flowLayoutPanelUpdateAvailable.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        public GarneVio.Client.Common.Controls.CustomPanel pnlMain;
        private GarneVio.Client.Common.Controls.CustomPanel panel1;
        private GarneVio.Client.Common.Controls.CustomPanel panelWizardAndMessage;
        private System.Windows.Forms.Label lblLastBackupPanel;
        private GarneVio.Client.Common.Controls.CustomPanel panel7;
        private GarneVio.Client.Common.Controls.CustomPanel panel4;
        private System.Windows.Forms.Label lblNextDateTime;
        private System.Windows.Forms.Label lblNextTaskStart;
        private System.Windows.Forms.GroupBox groupBoxBackups;
        private GarneVio.Client.Common.Controls.CustomPanel panelStatus1;
        private GarneVio.Client.Common.Controls.CustomPanel panelStatusIn;
        private System.Windows.Forms.PictureBox picLastBackupStatus;
        private System.Windows.Forms.Label lblLastBackupStatusMsg;
        private GarneVio.Client.Common.Controls.CustomPanel panelUpdateAvailable;
        private System.Windows.Forms.Label lblUpdateInformation;
        private System.Windows.Forms.LinkLabel lblLinkDownloadUpdate;
        private System.Windows.Forms.ListView listViewTasks;
        private System.Windows.Forms.ColumnHeader colTaskName;
        private System.Windows.Forms.ColumnHeader colTaskDate;
        private System.Windows.Forms.ColumnHeader colTaskStatus;
        private GarneVio.Client.Common.Controls.CustomPanel panForBorder;
        private System.Windows.Forms.LinkLabel lblInfoMessageBox;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelUpdateAvailable;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label lblLastBackupStatus;
        private System.Windows.Forms.Label lblLastBackup;
        private System.Windows.Forms.TableLayoutPanel tlpInfoMessageMigrated;
        private System.Windows.Forms.Label lblInfoMessageMigrated;
        private System.Windows.Forms.LinkLabel lblLinkZenbevelWebConsole;
    }
}
