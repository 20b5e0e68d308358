namespace GarneVio.Client.Facade.Options
{
    partial class ExchangeSettings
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

        private void InitializeComponent()
        {
            this.pnlMain = new System.Windows.Forms.Panel();
            this.btnTestConnectionHost = new System.Windows.Forms.Integration.ElementHost();
            this.tbRemoteExchangeServerHost = new System.Windows.Forms.Integration.ElementHost();
            this.chkRemoteMapi = new System.Windows.Forms.CheckBox();
            this.grpInfoBox = new System.Windows.Forms.GroupBox();
            this.lblMapiComment = new System.Windows.Forms.Label();
            this.chkActivateMapiBackup = new System.Windows.Forms.CheckBox();
            this.lblFolderLevel = new System.Windows.Forms.Label();
            this.chkActivateExchange = new System.Windows.Forms.CheckBox();
            this.chkPluginExchangeAutoFinalize = new System.Windows.Forms.CheckBox();
            this.lblExchangeServer = new System.Windows.Forms.Label();
            this.pnlMain.SuspendLayout();
            this.grpInfoBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlMain.BackColor = System.Drawing.Color.White;
            this.pnlMain.Controls.Add(this.btnTestConnectionHost);
            this.pnlMain.Controls.Add(this.tbRemoteExchangeServerHost);
            this.pnlMain.Controls.Add(this.chkRemoteMapi);
            this.pnlMain.Controls.Add(this.grpInfoBox);
            this.pnlMain.Controls.Add(this.chkActivateMapiBackup);
            this.pnlMain.Controls.Add(this.lblFolderLevel);
            this.pnlMain.Controls.Add(this.chkActivateExchange);
            this.pnlMain.Controls.Add(this.chkPluginExchangeAutoFinalize);
            this.pnlMain.Controls.Add(this.lblExchangeServer);
            this.pnlMain.Location = new System.Drawing.Point(0, 0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(479, 450);
            this.pnlMain.TabIndex = 0;
            // 
            // btnTestConnectionHost
            // 
            this.btnTestConnectionHost.Location = new System.Drawing.Point(72, 237);
            this.btnTestConnectionHost.Name = "btnTestConnectionHost";
            this.btnTestConnectionHost.Size = new System.Drawing.Size(165, 30);
            this.btnTestConnectionHost.TabIndex = 50;
            this.btnTestConnectionHost.Text = "elementHost1";
            this.btnTestConnectionHost.Child = null;
            // 
            // tbRemoteExchangeServerHost
            // 
            this.tbRemoteExchangeServerHost.Location = new System.Drawing.Point(72, 201);
            this.tbRemoteExchangeServerHost.Name = "tbRemoteExchangeServerHost";
            this.tbRemoteExchangeServerHost.Size = new System.Drawing.Size(240, 30);
            this.tbRemoteExchangeServerHost.TabIndex = 49;
            this.tbRemoteExchangeServerHost.Child = null;
            // 
            // chkRemoteMapi
            // 
            this.chkRemoteMapi.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkRemoteMapi.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.chkRemoteMapi.Location = new System.Drawing.Point(53, 172);
            this.chkRemoteMapi.Name = "chkRemoteMapi";
            this.chkRemoteMapi.Size = new System.Drawing.Size(423, 27);
            this.chkRemoteMapi.TabIndex = 48;
            this.chkRemoteMapi.Text = "Connect to remote Exchange Server (in domain):";
            this.chkRemoteMapi.CheckedChanged += new System.EventHandler(this.RemoteMapiCheckCheckedChanged);
            // 
            // grpInfoBox
            // 
            this.grpInfoBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grpInfoBox.Controls.Add(this.lblMapiComment);
            this.grpInfoBox.ForeColor = System.Drawing.Color.White;
            this.grpInfoBox.Location = new System.Drawing.Point(11, 285);
            this.grpInfoBox.Name = "grpInfoBox";
            this.grpInfoBox.Size = new System.Drawing.Size(415, 123);
            this.grpInfoBox.TabIndex = 4;
            this.grpInfoBox.TabStop = false;
            this.grpInfoBox.Text = "Info";
            // 
            // lblMapiComment
            // 
            this.lblMapiComment.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblMapiComment.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblMapiComment.Location = new System.Drawing.Point(3, 16);
            this.lblMapiComment.Name = "lblMapiComment";
            this.lblMapiComment.Size = new System.Drawing.Size(409, 104);
            this.lblMapiComment.TabIndex = 4;
            // 
            // chkActivateMapiBackup
            // 
            this.chkActivateMapiBackup.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkActivateMapiBackup.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.chkActivateMapiBackup.Location = new System.Drawing.Point(32, 145);
            this.chkActivateMapiBackup.Name = "chkActivateMapiBackup";
            this.chkActivateMapiBackup.Size = new System.Drawing.Size(444, 25);
            this.chkActivateMapiBackup.TabIndex = 5;
            this.chkActivateMapiBackup.Text = "Activate Exchange Server backup on folder level";
            this.chkActivateMapiBackup.CheckedChanged += new System.EventHandler(this.ActivateMapiBackupCheckCheckedChanged);
            this.chkActivateMapiBackup.Click += new System.EventHandler(this.ActiveExchangeServerFolderLevelClick);
            // 
            // lblFolderLevel
            // 
            this.lblFolderLevel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblFolderLevel.Location = new System.Drawing.Point(6, 119);
            this.lblFolderLevel.Name = "lblFolderLevel";
            this.lblFolderLevel.Size = new System.Drawing.Size(256, 25);
            this.lblFolderLevel.TabIndex = 46;
            this.lblFolderLevel.Text = "Folder level";
            // 
            // chkActivateExchange
            // 
            this.chkActivateExchange.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkActivateExchange.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.chkActivateExchange.Location = new System.Drawing.Point(32, 42);
            this.chkActivateExchange.Name = "chkActivateExchange";
            this.chkActivateExchange.Size = new System.Drawing.Size(410, 31);
            this.chkActivateExchange.TabIndex = 1;
            this.chkActivateExchange.Text = "Activate Exchange Backup";
            this.chkActivateExchange.CheckedChanged += new System.EventHandler(this.ActivateExchangeCheckedChanged);
            this.chkActivateExchange.Click += new System.EventHandler(this.ExchangeSettingsClick);
            // 
            // chkPluginExchangeAutoFinalize
            // 
            this.chkPluginExchangeAutoFinalize.AutoSize = true;
            this.chkPluginExchangeAutoFinalize.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkPluginExchangeAutoFinalize.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.chkPluginExchangeAutoFinalize.Location = new System.Drawing.Point(56, 70);
            this.chkPluginExchangeAutoFinalize.MaximumSize = new System.Drawing.Size(446, 0);
            this.chkPluginExchangeAutoFinalize.Name = "chkPluginExchangeAutoFinalize";
            this.chkPluginExchangeAutoFinalize.Size = new System.Drawing.Size(211, 17);
            this.chkPluginExchangeAutoFinalize.TabIndex = 2;
            this.chkPluginExchangeAutoFinalize.Text = "Use Exchange restore Auto Completion";
            this.chkPluginExchangeAutoFinalize.CheckedChanged += new System.EventHandler(this.PluginExchangeAutoFinalizeCheckedChanged);
            this.chkPluginExchangeAutoFinalize.Click += new System.EventHandler(this.PluginExchangeAutoFinalizeClick);
            // 
            // lblExchangeServer
            // 
            this.lblExchangeServer.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblExchangeServer.Location = new System.Drawing.Point(6, 14);
            this.lblExchangeServer.Name = "lblExchangeServer";
            this.lblExchangeServer.Size = new System.Drawing.Size(376, 25);
            this.lblExchangeServer.TabIndex = 40;
            this.lblExchangeServer.Text = "Mailstore level";
            // 
            // ExchangeSettings
            // 
            this.Controls.Add(this.pnlMain);
            this.Name = "ExchangeSettings";
            this.Size = new System.Drawing.Size(432, 384);
            this.Click += new System.EventHandler(this.ExchangeSettingsClick);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.grpInfoBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel pnlMain;
        private System.Windows.Forms.CheckBox chkActivateExchange;
        private System.Windows.Forms.CheckBox chkPluginExchangeAutoFinalize;
        private System.Windows.Forms.Label lblExchangeServer;
        private System.Windows.Forms.Label lblFolderLevel;
        private System.Windows.Forms.GroupBox grpInfoBox;
        private System.Windows.Forms.Label lblMapiComment;
        private System.Windows.Forms.CheckBox chkActivateMapiBackup;
        private System.Windows.Forms.CheckBox chkRemoteMapi;
        private System.Windows.Forms.Integration.ElementHost tbRemoteExchangeServerHost;
        private System.Windows.Forms.Integration.ElementHost btnTestConnectionHost;
    }
}
