using System.Drawing;
using System.Windows.Forms;
using GarneVio.Client.WpfForms.SimpleControls;

namespace GarneVio.Client.Facade.Options
{
    public partial class AdvancedServiceOptions
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlAdvanceSettings = new System.Windows.Forms.Panel();
            this.spnBandwidthUsageHost = new System.Windows.Forms.Integration.ElementHost();
            this.compressionSettingsTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.btnCompressionSettingsHost = new System.Windows.Forms.Integration.ElementHost();
            this.lblCompressSettLabel = new System.Windows.Forms.Label();
            this.lblCompression = new System.Windows.Forms.Label();
            this.tbTempDirectoryHost = new System.Windows.Forms.Integration.ElementHost();
            this.btnBrowseHost = new System.Windows.Forms.Integration.ElementHost();
            this.chkUseBandwidthOnlyInWorkingHours = new System.Windows.Forms.CheckBox();
            this.chkUsePrivileges = new System.Windows.Forms.CheckBox();
            this.lblBandwidthUsage = new System.Windows.Forms.Label();
            this.lblConnectionText = new System.Windows.Forms.Label();
            this.lblAdvanced = new System.Windows.Forms.Label();
            this.chkDiagnostics = new System.Windows.Forms.CheckBox();
            this.chkLogReports = new System.Windows.Forms.CheckBox();
            this.lblTempFolder = new System.Windows.Forms.Label();
            this.pnlAdvanceSettings.SuspendLayout();
            this.compressionSettingsTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlAdvanceSettings
            // 
            this.pnlAdvanceSettings.BackColor = System.Drawing.Color.White;
            this.pnlAdvanceSettings.Controls.Add(this.spnBandwidthUsageHost);
            this.pnlAdvanceSettings.Controls.Add(this.compressionSettingsTableLayoutPanel);
            this.pnlAdvanceSettings.Controls.Add(this.lblCompression);
            this.pnlAdvanceSettings.Controls.Add(this.tbTempDirectoryHost);
            this.pnlAdvanceSettings.Controls.Add(this.btnBrowseHost);
            this.pnlAdvanceSettings.Controls.Add(this.chkUseBandwidthOnlyInWorkingHours);
            this.pnlAdvanceSettings.Controls.Add(this.chkUsePrivileges);
            this.pnlAdvanceSettings.Controls.Add(this.lblBandwidthUsage);
            this.pnlAdvanceSettings.Controls.Add(this.lblConnectionText);
            this.pnlAdvanceSettings.Controls.Add(this.lblAdvanced);
            this.pnlAdvanceSettings.Controls.Add(this.chkDiagnostics);
            this.pnlAdvanceSettings.Controls.Add(this.chkLogReports);
            this.pnlAdvanceSettings.Controls.Add(this.lblTempFolder);
            this.pnlAdvanceSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlAdvanceSettings.Location = new System.Drawing.Point(0, 0);
            this.pnlAdvanceSettings.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.pnlAdvanceSettings.Name = "pnlAdvanceSettings";
            this.pnlAdvanceSettings.Size = new System.Drawing.Size(537, 357);
            this.pnlAdvanceSettings.TabIndex = 52;
            // 
            // spnBandwidthUsageHost
            // 
            this.spnBandwidthUsageHost.Location = new System.Drawing.Point(473, 183);
            this.spnBandwidthUsageHost.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.spnBandwidthUsageHost.Name = "spnBandwidthUsageHost";
            this.spnBandwidthUsageHost.Size = new System.Drawing.Size(64, 30);
            this.spnBandwidthUsageHost.TabIndex = 77;
            this.spnBandwidthUsageHost.Text = "elementHost1";
            this.spnBandwidthUsageHost.Child = null;
            // 
            // compressionSettingsTableLayoutPanel
            // 
            this.compressionSettingsTableLayoutPanel.ColumnCount = 2;
            this.compressionSettingsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.compressionSettingsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.compressionSettingsTableLayoutPanel.Controls.Add(this.btnCompressionSettingsHost, 1, 0);
            this.compressionSettingsTableLayoutPanel.Controls.Add(this.lblCompressSettLabel, 0, 0);
            this.compressionSettingsTableLayoutPanel.Location = new System.Drawing.Point(29, 289);
            this.compressionSettingsTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.compressionSettingsTableLayoutPanel.Name = "compressionSettingsTableLayoutPanel";
            this.compressionSettingsTableLayoutPanel.RowCount = 1;
            this.compressionSettingsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.compressionSettingsTableLayoutPanel.Size = new System.Drawing.Size(505, 68);
            this.compressionSettingsTableLayoutPanel.TabIndex = 76;
            // 
            // btnCompressionSettingsHost
            // 
            this.btnCompressionSettingsHost.Anchor = (
                    (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Right)
                );
            this.btnCompressionSettingsHost.AutoSize = true;
            this.btnCompressionSettingsHost.Location = new System.Drawing.Point(335, 19);
            this.btnCompressionSettingsHost.Margin = new System.Windows.Forms.Padding(0);
            this.btnCompressionSettingsHost.MinimumSize = new System.Drawing.Size(170, 30);
            this.btnCompressionSettingsHost.Name = "btnCompressionSettingsHost";
            this.btnCompressionSettingsHost.Size = new System.Drawing.Size(170, 30);
            this.btnCompressionSettingsHost.TabIndex = 1;
            this.btnCompressionSettingsHost.Text = "elementHost1";
            this.btnCompressionSettingsHost.Child = null;
            // 
            // lblCompressSettLabel
            // 
            this.lblCompressSettLabel.Anchor = (
                    (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left)
                );
            this.lblCompressSettLabel.AutoSize = true;
            this.lblCompressSettLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblCompressSettLabel.Location = new System.Drawing.Point(0, 21);
            this.lblCompressSettLabel.Margin = new System.Windows.Forms.Padding(0);
            this.lblCompressSettLabel.Name = "lblCompressSettLabel";
            this.lblCompressSettLabel.Size = new System.Drawing.Size(318, 26);
            this.lblCompressSettLabel.TabIndex = 0;
            this.lblCompressSettLabel.Text = "To exclude certain file types and file sizes from compression, click Compression Settings.";
            // 
            // lblCompression
            // 
            this.lblCompression.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblCompression.Location = new System.Drawing.Point(6, 264);
            this.lblCompression.Margin = new System.Windows.Forms.Padding(6, 3, 3, 0);
            this.lblCompression.Name = "lblCompression";
            this.lblCompression.Size = new System.Drawing.Size(272, 25);
            this.lblCompression.TabIndex = 75;
            this.lblCompression.Text = "Compression";
            // 
            // tbTempDirectoryHost
            // 
            this.tbTempDirectoryHost.Location = new System.Drawing.Point(173, 128);
            this.tbTempDirectoryHost.Name = "tbTempDirectoryHost";
            this.tbTempDirectoryHost.Size = new System.Drawing.Size(258, 30);
            this.tbTempDirectoryHost.TabIndex = 74;
            this.tbTempDirectoryHost.Text = "elementHost1";
            this.tbTempDirectoryHost.Child = null;
            // 
            // btnBrowseHost
            // 
            this.btnBrowseHost.Location = new System.Drawing.Point(434, 128);
            this.btnBrowseHost.Name = "btnBrowseHost";
            this.btnBrowseHost.Size = new System.Drawing.Size(100, 30);
            this.btnBrowseHost.TabIndex = 73;
            this.btnBrowseHost.Text = "elementHost1";
            this.btnBrowseHost.Child = null;
            // 
            // chkUseBandwidthOnlyInWorkingHours
            // 
            this.chkUseBandwidthOnlyInWorkingHours.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkUseBandwidthOnlyInWorkingHours.Location = new System.Drawing.Point(29, 219);
            this.chkUseBandwidthOnlyInWorkingHours.Name = "chkUseBandwidthOnlyInWorkingHours";
            this.chkUseBandwidthOnlyInWorkingHours.Size = new System.Drawing.Size(505, 39);
            this.chkUseBandwidthOnlyInWorkingHours.TabIndex = 72;
            this.chkUseBandwidthOnlyInWorkingHours.Text = "Use bandwidth only in working hours";
            this.chkUseBandwidthOnlyInWorkingHours.UseVisualStyleBackColor = true;
            this.chkUseBandwidthOnlyInWorkingHours.CheckedChanged += new System.EventHandler(this.ChkUseBandwidthOnlyInWorkingHoursCheckedChanged);
            // 
            // chkUsePrivileges
            // 
            this.chkUsePrivileges.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkUsePrivileges.Location = new System.Drawing.Point(29, 45);
            this.chkUsePrivileges.Name = "chkUsePrivileges";
            this.chkUsePrivileges.Size = new System.Drawing.Size(496, 20);
            this.chkUsePrivileges.TabIndex = 71;
            this.chkUsePrivileges.Text = "Use backup and restore privileges";
            // 
            // lblBandwidthUsage
            // 
            this.lblBandwidthUsage.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.lblBandwidthUsage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblBandwidthUsage.Location = new System.Drawing.Point(27, 193);
            this.lblBandwidthUsage.Name = "lblBandwidthUsage";
            this.lblBandwidthUsage.Size = new System.Drawing.Size(400, 20);
            this.lblBandwidthUsage.TabIndex = 70;
            this.lblBandwidthUsage.Text = "Bandwidth usage";
            // 
            // lblConnectionText
            // 
            this.lblConnectionText.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblConnectionText.Location = new System.Drawing.Point(6, 164);
            this.lblConnectionText.Margin = new System.Windows.Forms.Padding(6, 3, 3, 0);
            this.lblConnectionText.Name = "lblConnectionText";
            this.lblConnectionText.Size = new System.Drawing.Size(272, 25);
            this.lblConnectionText.TabIndex = 66;
            this.lblConnectionText.Text = "Connection";
            // 
            // lblAdvanced
            // 
            this.lblAdvanced.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblAdvanced.Location = new System.Drawing.Point(6, 15);
            this.lblAdvanced.Margin = new System.Windows.Forms.Padding(6, 3, 3, 0);
            this.lblAdvanced.Name = "lblAdvanced";
            this.lblAdvanced.Size = new System.Drawing.Size(176, 25);
            this.lblAdvanced.TabIndex = 62;
            this.lblAdvanced.Text = "Advanced";
            // 
            // chkDiagnostics
            // 
            this.chkDiagnostics.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkDiagnostics.Location = new System.Drawing.Point(29, 103);
            this.chkDiagnostics.Name = "chkDiagnostics";
            this.chkDiagnostics.Size = new System.Drawing.Size(496, 20);
            this.chkDiagnostics.TabIndex = 2;
            this.chkDiagnostics.Text = "Diagnostics";
            // 
            // chkLogReports
            // 
            this.chkLogReports.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkLogReports.Location = new System.Drawing.Point(29, 74);
            this.chkLogReports.Name = "chkLogReports";
            this.chkLogReports.Size = new System.Drawing.Size(496, 20);
            this.chkLogReports.TabIndex = 1;
            this.chkLogReports.Text = "Log to windows evnent viewer";
            // 
            // lblTempFolder
            // 
            this.lblTempFolder.Anchor = (
                    (System.Windows.Forms.AnchorStyles)(
                        ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                         | System.Windows.Forms.AnchorStyles.Right)
                    )
                );
            this.lblTempFolder.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.lblTempFolder.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblTempFolder.Location = new System.Drawing.Point(27, 136);
            this.lblTempFolder.Name = "lblTempFolder";
            this.lblTempFolder.Size = new System.Drawing.Size(155, 20);
            this.lblTempFolder.TabIndex = 5;
            this.lblTempFolder.Text = "Temporary folder";
            this.lblTempFolder.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // AdvancedServiceOptions
            // 
            this.AutoScroll = true;
            this.Controls.Add(this.pnlAdvanceSettings);
            this.Name = "AdvancedServiceOptions";
            this.Size = new System.Drawing.Size(537, 357);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.AdvancedServiceOptionsLayout);
            this.pnlAdvanceSettings.ResumeLayout(false);
            this.compressionSettingsTableLayoutPanel.ResumeLayout(false);
            this.compressionSettingsTableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Integration.ElementHost btnCompressionSettingsHost;
        private System.Windows.Forms.Integration.ElementHost spnBandwidthUsageHost;

        private Panel pnlAdvanceSettings;
        private CheckBox chkUseBandwidthOnlyInWorkingHours;
        private CheckBox chkUsePrivileges;
        private Label lblBandwidthUsage;
        private Label lblConnectionText;
        private Label lblAdvanced;
        private CheckBox chkDiagnostics;
        private CheckBox chkLogReports;
        private Label lblTempFolder;
        private Label lblCompression;
        private TableLayoutPanel compressionSettingsTableLayoutPanel;
        private Label lblCompressSettLabel;
        private System.Windows.Forms.Integration.ElementHost tbTempDirectoryHost;
        private System.Windows.Forms.Integration.ElementHost btnBrowseHost;

        #endregion
    }
}
