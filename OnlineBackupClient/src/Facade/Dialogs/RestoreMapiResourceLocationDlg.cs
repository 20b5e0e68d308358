/*
 * Asks whether restored mail items overwrite the originals or are created as new items. The
 * constructor selects "new item" by default, starts the result as Cancel and enables the OK button
 * that the designer leaves disabled. After the dialog closes, the caller reads DialogResult and
 * Overwrite.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GarneVio.Interfaces;
using GarneVio.Plugins;
using GarneVio.Resources;

namespace GarneVio.Client.Facade.Dialogs
{
    /// <summary>
    /// Summary description for RestoreMapiResourceLocationDlg.
    /// </summary>
    public class RestoreMapiResourceLocationDlg : Form
    {
        /// <summary>
        /// Holds the designer's component container, which Dispose releases.
        /// </summary>
        private IContainer components;
        private Button btnOk;
        private Button btnCancel;
        private Label lblRestoreMapiLocation;
        /// <summary>
        /// Both radio buttons share the form as their parent, so Windows Forms treats them as one
        /// group and checking one unchecks the other.
        /// </summary>
        private RadioButton rbOriginalLocation;
        private RadioButton rbNewLocation;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls with the OK button disabled; it stays disabled until the last step
        /// of the constructor enables it.
        /// </summary>
        private void InitializeComponent()
        {
            lblRestoreMapiLocation = new System.Windows.Forms.Label();
            btnOk = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            rbOriginalLocation = new System.Windows.Forms.RadioButton();
            rbNewLocation = new System.Windows.Forms.RadioButton();
            SuspendLayout();
            // 
            // lblRestoreMapiLocation
            // 
            lblRestoreMapiLocation.BackColor = System.Drawing.Color.Transparent;
            lblRestoreMapiLocation.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lblRestoreMapiLocation.ForeColor = System.Drawing.SystemColors.ControlText;
            lblRestoreMapiLocation.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            lblRestoreMapiLocation.Location = new System.Drawing.Point(10, 14);
            lblRestoreMapiLocation.Name = "lblRestoreMapiLocation";
            lblRestoreMapiLocation.Size = new System.Drawing.Size(392, 16);
            lblRestoreMapiLocation.TabIndex = 2;
            lblRestoreMapiLocation.Text = "Restore location";
            // 
            // btnOk
            // 
            btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            btnOk.Enabled = false;
            btnOk.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            btnOk.Location = new System.Drawing.Point(397, 97);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(80, 23);
            btnOk.TabIndex = 5;
            btnOk.Text = "Ok";
            btnOk.Click += new System.EventHandler(BtnOkClick);
            // 
            // btnCancel
            // 
            btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            btnCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            btnCancel.Location = new System.Drawing.Point(488, 97);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(72, 23);
            btnCancel.TabIndex = 9;
            btnCancel.Text = "Cancel";
            btnCancel.Click += new System.EventHandler(BtnCancelClick);
            // 
            // rbOriginalLocation
            // 
            rbOriginalLocation.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            rbOriginalLocation.Location = new System.Drawing.Point(10, 62);
            rbOriginalLocation.Name = "rbOriginalLocation";
            rbOriginalLocation.Size = new System.Drawing.Size(562, 26);
            rbOriginalLocation.TabIndex = 12;
            rbOriginalLocation.Text = "Original location (overwrite item)";
            // 
            // rbNewLocation
            // 
            rbNewLocation.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            rbNewLocation.Location = new System.Drawing.Point(10, 38);
            rbNewLocation.Name = "rbNewLocation";
            rbNewLocation.Size = new System.Drawing.Size(562, 26);
            rbNewLocation.TabIndex = 11;
            rbNewLocation.Text = "Create new item";
            // 
            // RestoreMapiResourceLocationDlg
            // 
            AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            ClientSize = new System.Drawing.Size(570, 128);
            Controls.Add(rbOriginalLocation);
            Controls.Add(rbNewLocation);
            Controls.Add(btnCancel);
            Controls.Add(btnOk);
            Controls.Add(lblRestoreMapiLocation);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "RestoreMapiResourceLocationDlg";
            ShowInTaskbar = false;
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "RestoreMapiResourceLocationDlg";
            ResumeLayout(false);
        }

        /// <summary>
        /// Holds the name passed to the constructor, which Localize copies into NewName.
        /// </summary>
        private string CurrentName { get; set; }

        private string NewName { get; set; }

        /// <summary>
        /// True only when OK was clicked while the original-location option was selected; Cancel
        /// leaves it false.
        /// </summary>
        public bool Overwrite { get; private set; }

        public RestoreMapiResourceLocationDlg(string name)
        {
            InitializeComponent();
            StartPosition = FormStartPosition.CenterScreen;
            Icon = ResellerResources.Instance.GetTrayIcon("App.ico");
            // Creating a new item is the default, so overwriting needs an explicit choice.
            rbNewLocation.Checked = true;
            CurrentName = name;
            Localize();
            // Only BtnOkClick changes this to OK, so any other way of closing reports Cancel.
            DialogResult = DialogResult.Cancel;
            // Enabling OK is the last step, so it happens only after the default option and the
            // Cancel result are set.
            btnOk.Enabled = true;
        }

        protected void Localize()
        {
            Text = ResourceStrings.GetString("RESTORE_LOCATION_TITLE");
            btnOk.Text = ResourceStrings.GetString("BTNOK");
            btnCancel.Text = ResourceStrings.GetString("CANCELBUTTON");

            // NewName copies CurrentName, so CurrentName must be set before Localize is called, as
            // the constructor does.
            NewName = CurrentName;
            rbNewLocation.Text = ResourceStrings.GetString("RESTORELOCATIONMAPINEWITEM");
            rbOriginalLocation.Text = ResourceStrings.GetString("RESTORELOCATIONMAPIORIGINAL");
        }

        /// <summary>
        /// Overwrite reads the radio state at click time: with "original location" selected it
        /// becomes true, and with "new item" selected it stays false.
        /// </summary>
        private void BtnOkClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Overwrite = rbOriginalLocation.Checked;
            Close();
        }

        /// <summary>
        /// Closing here leaves DialogResult at the Cancel value set in the constructor, and
        /// Overwrite stays false.
        /// </summary>
        private void BtnCancelClick(object sender, EventArgs e)
        {
            Close();
        }
    }
}
