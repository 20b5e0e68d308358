namespace GarneVio.Client.Facade.Options
{
    using System.ComponentModel;
    using System.Windows.Forms;
    using Integration = System.Windows.Forms.Integration;

    public partial class GeneralOptions
    {
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.lblGeneral = new Label();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.lblLanguage = new Label();
            this.cbLanguageHost = new Integration.ElementHost();
            this.chkLaunchOnStartup = new CheckBox();
            this.chkUpdateAutomatically = new CheckBox();
            this.chkSendBakupStatusReport = new CheckBox();
            this.chkSendRestoreStatusReport = new CheckBox();
            this.chkShowHiddenFiles = new CheckBox();
            this.chkMinimizeToTray = new CheckBox();
            this.chkBoxMinimizeOnStart = new CheckBox();
            this.lblAccountInformation = new Label();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.lblUserName = new Label();
            this.lblUserNameCaption = new Label();
            this.btnChangePasswordHost = new Integration.ElementHost();

            this.flowLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();

            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.BackColor = System.Drawing.Color.White;
            this.flowLayoutPanel1.Controls.Add(this.lblGeneral);
            this.flowLayoutPanel1.Controls.Add(this.tableLayoutPanel1);
            this.flowLayoutPanel1.Controls.Add(this.chkLaunchOnStartup);
            this.flowLayoutPanel1.Controls.Add(this.chkUpdateAutomatically);
            this.flowLayoutPanel1.Controls.Add(this.chkSendBakupStatusReport);
            this.flowLayoutPanel1.Controls.Add(this.chkSendRestoreStatusReport);
            this.flowLayoutPanel1.Controls.Add(this.chkShowHiddenFiles);
            this.flowLayoutPanel1.Controls.Add(this.chkMinimizeToTray);
            this.flowLayoutPanel1.Controls.Add(this.chkBoxMinimizeOnStart);
            this.flowLayoutPanel1.Controls.Add(this.lblAccountInformation);
            this.flowLayoutPanel1.Controls.Add(this.tableLayoutPanel2);
            this.flowLayoutPanel1.Dock = DockStyle.Fill;
            this.flowLayoutPanel1.FlowDirection = FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Margin = new Padding(0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(597, 365);
            this.flowLayoutPanel1.TabIndex = 39;

            // 
            // lblGeneral
            // 
            this.lblGeneral.AutoSize = true;
            this.lblGeneral.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblGeneral.Location = new System.Drawing.Point(4, 12);
            this.lblGeneral.Margin = new Padding(4, 12, 3, 0);
            this.lblGeneral.Name = "lblGeneral";
            this.lblGeneral.Size = new System.Drawing.Size(51, 13);
            this.lblGeneral.TabIndex = 29;
            this.lblGeneral.Text = "General";

            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.lblLanguage, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.cbLanguageHost, 1, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(25, 27);
            this.tableLayoutPanel1.Margin = new Padding(25, 2, 3, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(486, 30);
            this.tableLayoutPanel1.TabIndex = 39;

            // 
            // lblLanguage
            // 
            this.lblLanguage.Anchor = AnchorStyles.Left;
            this.lblLanguage.AutoSize = true;
            this.lblLanguage.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblLanguage.Location = new System.Drawing.Point(0, 8);
            this.lblLanguage.Margin = new Padding(0, 0, 3, 0);
            this.lblLanguage.Name = "lblLanguage";
            this.lblLanguage.Size = new System.Drawing.Size(94, 13);
            this.lblLanguage.TabIndex = 26;
            this.lblLanguage.Text = "Language settings";
            this.lblLanguage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            // 
            // cbLanguageHost
            // 
            this.cbLanguageHost.Dock = DockStyle.Right;
            this.cbLanguageHost.Location = new System.Drawing.Point(286, 0);
            this.cbLanguageHost.Margin = new Padding(0);
            this.cbLanguageHost.Name = "cbLanguageHost";
            this.cbLanguageHost.Size = new System.Drawing.Size(200, 30);
            this.cbLanguageHost.TabIndex = 27;
            this.cbLanguageHost.Text = "elementHost1";
            this.cbLanguageHost.Child = null;

            // 
            // chkLaunchOnStartup
            // 
            this.chkLaunchOnStartup.AutoSize = true;
            this.chkLaunchOnStartup.FlatStyle = FlatStyle.Flat;
            this.chkLaunchOnStartup.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.chkLaunchOnStartup.ImeMode = ImeMode.NoControl;
            this.chkLaunchOnStartup.Location = new System.Drawing.Point(26, 62);
            this.chkLaunchOnStartup.Margin = new Padding(26, 2, 3, 3);
            this.chkLaunchOnStartup.Name = "chkLaunchOnStartup";
            this.chkLaunchOnStartup.Size = new System.Drawing.Size(257, 17);
            this.chkLaunchOnStartup.TabIndex = 1;
            this.chkLaunchOnStartup.Text = "Start program automatically on computer startup";

            // 
            // chkUpdateAutomatically
            // 
            this.chkUpdateAutomatically.AutoSize = true;
            this.chkUpdateAutomatically.FlatStyle = FlatStyle.Flat;
            this.chkUpdateAutomatically.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.chkUpdateAutomatically.ImeMode = ImeMode.NoControl;
            this.chkUpdateAutomatically.Location = new System.Drawing.Point(26, 84);
            this.chkUpdateAutomatically.Margin = new Padding(26, 2, 3, 3);
            this.chkUpdateAutomatically.Name = "chkUpdateAutomatically";
            this.chkUpdateAutomatically.Size = new System.Drawing.Size(232, 17);
            this.chkUpdateAutomatically.TabIndex = 2;
            this.chkUpdateAutomatically.Text = "Always install an update when it is available";

            // 
            // chkSendBakupStatusReport
            // 
            this.chkSendBakupStatusReport.AutoSize = true;
            this.chkSendBakupStatusReport.FlatStyle = FlatStyle.Flat;
            this.chkSendBakupStatusReport.ImeMode = ImeMode.NoControl;
            this.chkSendBakupStatusReport.Location = new System.Drawing.Point(26, 106);
            this.chkSendBakupStatusReport.Margin = new Padding(26, 2, 3, 3);
            this.chkSendBakupStatusReport.Name = "chkSendBakupStatusReport";
            this.chkSendBakupStatusReport.Size = new System.Drawing.Size(233, 17);
            this.chkSendBakupStatusReport.TabIndex = 3;
            this.chkSendBakupStatusReport.Text = "Send me an E-mail with backup status report";

            // 
            // chkSendRestoreStatusReport
            // 
            this.chkSendRestoreStatusReport.AutoSize = true;
            this.chkSendRestoreStatusReport.FlatStyle = FlatStyle.Flat;
            this.chkSendRestoreStatusReport.ImeMode = ImeMode.NoControl;
            this.chkSendRestoreStatusReport.Location = new System.Drawing.Point(26, 128);
            this.chkSendRestoreStatusReport.Margin = new Padding(26, 2, 3, 3);
            this.chkSendRestoreStatusReport.Name = "chkSendRestoreStatusReport";
            this.chkSendRestoreStatusReport.Size = new System.Drawing.Size(229, 17);
            this.chkSendRestoreStatusReport.TabIndex = 4;
            this.chkSendRestoreStatusReport.Text = "Send me an E-mail with restore status report";

            // 
            // chkShowHiddenFiles
            // 
            this.chkShowHiddenFiles.AutoSize = true;
            this.chkShowHiddenFiles.FlatStyle = FlatStyle.Flat;
            this.chkShowHiddenFiles.ImeMode = ImeMode.NoControl;
            this.chkShowHiddenFiles.Location = new System.Drawing.Point(26, 150);
            this.chkShowHiddenFiles.Margin = new Padding(26, 2, 3, 3);
            this.chkShowHiddenFiles.Name = "chkShowHiddenFiles";
            this.chkShowHiddenFiles.Size = new System.Drawing.Size(181, 17);
            this.chkShowHiddenFiles.TabIndex = 5;
            this.chkShowHiddenFiles.Text = "Show hidden files in data explorer";

            // 
            // chkMinimizeToTray
            // 
            this.chkMinimizeToTray.AutoSize = true;
            this.chkMinimizeToTray.FlatStyle = FlatStyle.Flat;
            this.chkMinimizeToTray.ImeMode = ImeMode.NoControl;
            this.chkMinimizeToTray.Location = new System.Drawing.Point(26, 172);
            this.chkMinimizeToTray.Margin = new Padding(26, 2, 3, 3);
            this.chkMinimizeToTray.Name = "chkMinimizeToTray";
            this.chkMinimizeToTray.Size = new System.Drawing.Size(181, 17);
            this.chkMinimizeToTray.TabIndex = 35;
            this.chkMinimizeToTray.Text = "Minimize to tray on Window Close";

            // 
            // chkBoxMinimizeOnStart
            // 
            this.chkBoxMinimizeOnStart.AutoSize = true;
            this.chkBoxMinimizeOnStart.FlatStyle = FlatStyle.Flat;
            this.chkBoxMinimizeOnStart.ImeMode = ImeMode.NoControl;
            this.chkBoxMinimizeOnStart.Location = new System.Drawing.Point(26, 194);
            this.chkBoxMinimizeOnStart.Margin = new Padding(26, 2, 3, 3);
            this.chkBoxMinimizeOnStart.Name = "chkBoxMinimizeOnStart";
            this.chkBoxMinimizeOnStart.Size = new System.Drawing.Size(135, 17);
            this.chkBoxMinimizeOnStart.TabIndex = 36;
            this.chkBoxMinimizeOnStart.Text = "Minimize to tray on Start";

            // 
            // lblAccountInformation
            // 
            this.lblAccountInformation.AutoSize = true;
            this.lblAccountInformation.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblAccountInformation.Location = new System.Drawing.Point(4, 234);
            this.lblAccountInformation.Margin = new Padding(4, 20, 3, 0);
            this.lblAccountInformation.Name = "lblAccountInformation";
            this.lblAccountInformation.Size = new System.Drawing.Size(124, 13);
            this.lblAccountInformation.TabIndex = 32;
            this.lblAccountInformation.Text = "Account Information";

            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.lblUserName, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.lblUserNameCaption, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.btnChangePasswordHost, 2, 0);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(25, 249);
            this.tableLayoutPanel2.Margin = new Padding(25, 2, 3, 3);
            this.tableLayoutPanel2.MaximumSize = new System.Drawing.Size(500, 50);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(486, 30);
            this.tableLayoutPanel2.TabIndex = 40;

            // 
            // lblUserName
            // 
            this.lblUserName.Dock = DockStyle.Fill;
            this.lblUserName.Location = new System.Drawing.Point(64, 0);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(319, 30);
            this.lblUserName.TabIndex = 37;
            this.lblUserName.Text = "50charnameaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa1";
            this.lblUserName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            // 
            // lblUserNameCaption
            // 
            this.lblUserNameCaption.Anchor = AnchorStyles.Left;
            this.lblUserNameCaption.AutoSize = true;
            this.lblUserNameCaption.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.lblUserNameCaption.Location = new System.Drawing.Point(0, 8);
            this.lblUserNameCaption.Margin = new Padding(0, 0, 3, 0);
            this.lblUserNameCaption.MaximumSize = new System.Drawing.Size(128, 0);
            this.lblUserNameCaption.Name = "lblUserNameCaption";
            this.lblUserNameCaption.Size = new System.Drawing.Size(58, 13);
            this.lblUserNameCaption.TabIndex = 37;
            this.lblUserNameCaption.Text = "Username:";

            // 
            // btnChangePasswordHost
            // 
            this.btnChangePasswordHost.Anchor = AnchorStyles.Left;
            this.btnChangePasswordHost.AutoSize = true;
            this.btnChangePasswordHost.Location = new System.Drawing.Point(386, 0);
            this.btnChangePasswordHost.Margin = new Padding(0);
            this.btnChangePasswordHost.MaximumSize = new System.Drawing.Size(0, 30);
            this.btnChangePasswordHost.MinimumSize = new System.Drawing.Size(100, 30);
            this.btnChangePasswordHost.Name = "btnChangePasswordHost";
            this.btnChangePasswordHost.Size = new System.Drawing.Size(100, 30);
            this.btnChangePasswordHost.TabIndex = 38;
            this.btnChangePasswordHost.Text = "btnChangePasswordHost";
            this.btnChangePasswordHost.Child = null;

            // 
            // GeneralOptions
            // 
            this.AutoScroll = true;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "GeneralOptions";
            this.Size = new System.Drawing.Size(597, 365);

            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
        }

        private readonly GarneVio.Client.WpfForms.SimpleControls.ComboBox cbLanguage =
            new GarneVio.Client.WpfForms.SimpleControls.ComboBox();

        private readonly GarneVio.Client.WpfForms.SimpleControls.SecondaryButton btnChangePassword = 
            new GarneVio.Client.WpfForms.SimpleControls.SecondaryButton();

        #region Component Designer generated code

        private IContainer components;
        private FlowLayoutPanel flowLayoutPanel1;
        private Label lblGeneral;
        private Label lblLanguage;
        private Integration.ElementHost cbLanguageHost;
        private CheckBox chkLaunchOnStartup;
        private CheckBox chkUpdateAutomatically;
        private CheckBox chkSendBakupStatusReport;
        private CheckBox chkSendRestoreStatusReport;
        private CheckBox chkShowHiddenFiles;
        private CheckBox chkMinimizeToTray;
        private CheckBox chkBoxMinimizeOnStart;
        private Label lblAccountInformation;
        private Label lblUserName;
        private Label lblUserNameCaption;
        private Integration.ElementHost btnChangePasswordHost;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        #endregion
    }
}
