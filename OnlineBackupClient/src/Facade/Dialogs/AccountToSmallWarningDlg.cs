/*
 * Shows a fixed-size warning that the remaining account space may not fit the data of a named
 * task, with a link to the reseller website and a "do not show again" checkbox. The constructor
 * builds the controls and then Localize replaces their designer text with resource strings. The
 * checkbox state and the link-click gate are static properties, so every instance of the dialog
 * shares them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GarneVio.Client.Shared;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Client.Shared.Text;
using GarneVio.Resources;

namespace GarneVio.Client.Facade.Dialogs
{
    /// <summary>
    /// Summary description for AccountToSmallWarningDlg.
    /// </summary>
    public class AccountToSmallWarningDlg : Form
    {
        private IContainer components;
        private Panel panel2;
        private Panel panel3;
        private Button btnOk;
        private Label lblExplanation;
        private LinkLabel linkSupport;
        private CheckBox chkNeverShow;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            panel2 = new System.Windows.Forms.Panel();
            btnOk = new System.Windows.Forms.Button();
            panel3 = new System.Windows.Forms.Panel();
            lblExplanation = new System.Windows.Forms.Label();
            linkSupport = new System.Windows.Forms.LinkLabel();
            chkNeverShow = new System.Windows.Forms.CheckBox();
            panel2.SuspendLayout();
            panel3.SuspendLayout();
            SuspendLayout();
            // 
            // panel2
            // 
            panel2.Controls.Add(btnOk);
            panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            panel2.Location = new System.Drawing.Point(10, 154);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(358, 40);
            panel2.TabIndex = 1;
            // 
            // btnOk
            // 
            btnOk.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            btnOk.Location = new System.Drawing.Point(139, 9);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(80, 23);
            btnOk.TabIndex = 4;
            btnOk.Text = "Ok";
            btnOk.Click += new System.EventHandler(BtnOkClick);
            // 
            // panel3
            // 
            panel3.Controls.Add(lblExplanation);
            panel3.Controls.Add(linkSupport);
            panel3.Controls.Add(chkNeverShow);
            panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            panel3.Location = new System.Drawing.Point(10, 10);
            panel3.Name = "panel3";
            panel3.Padding = new System.Windows.Forms.Padding(5);
            panel3.Size = new System.Drawing.Size(358, 144);
            panel3.TabIndex = 2;
            // 
            // lblExplanation
            // 
            lblExplanation.Dock = System.Windows.Forms.DockStyle.Fill;
            lblExplanation.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            lblExplanation.Location = new System.Drawing.Point(5, 5);
            lblExplanation.Name = "lblExplanation";
            lblExplanation.Size = new System.Drawing.Size(348, 79);
            lblExplanation.TabIndex = 3;
            lblExplanation.Text = "The remaining size of your account may not be sufficient for the selected data. " +
                                  "You can get information on how to upgrade your account with the support link below.";
            // 
            // linkSupport
            // 
            linkSupport.Dock = System.Windows.Forms.DockStyle.Bottom;
            linkSupport.Location = new System.Drawing.Point(5, 84);
            linkSupport.Name = "linkSupport";
            linkSupport.Size = new System.Drawing.Size(348, 25);
            linkSupport.TabIndex = 4;
            linkSupport.TabStop = true;
            linkSupport.Text = "linkSupport";
            linkSupport.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            linkSupport.LinkClicked += new LinkLabelLinkClickedEventHandler(LinkSupportLinkClicked);
            linkSupport.MouseDown += new MouseEventHandler(LinkSupportMouseDown);
            linkSupport.KeyDown += new KeyEventHandler(LinkSupportKeyDown);
            // 
            // chkNeverShow
            // 
            chkNeverShow.Dock = System.Windows.Forms.DockStyle.Bottom;
            chkNeverShow.Location = new System.Drawing.Point(5, 109);
            chkNeverShow.Name = "chkNeverShow";
            chkNeverShow.Size = new System.Drawing.Size(348, 30);
            chkNeverShow.TabIndex = 5;
            chkNeverShow.Text = "Do not show this dialog again";
            chkNeverShow.CheckedChanged += new EventHandler(ChkNeverShowCheckedChanged);
            // 
            // AccountToSmallWarningDlg
            // 
            AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            ClientSize = new System.Drawing.Size(378, 204);
            Controls.Add(panel3);
            Controls.Add(panel2);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AccountToSmallWarningDlg";
            Padding = new System.Windows.Forms.Padding(10);
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Automatic update";
            panel2.ResumeLayout(false);
            panel3.ResumeLayout(false);
            ResumeLayout(false);
        }

        static AccountToSmallWarningDlg()
        {
            Checked = false;
            AcceptLinkClick = false;
        }

        public AccountToSmallWarningDlg(string taskName)
        {
            InitializeComponent();

            // Localize must run after InitializeComponent because it overwrites the text of
            // controls created there.
            Localize(taskName);
        }

        private static bool Checked { get; set; }

        private static bool AcceptLinkClick { get; set; }

        protected void Localize(string taskName)
        {
            Icon = ResellerResources.Instance.GetTrayIcon("App.ico");
            Text = ResourceStrings.GetString("ACCOUNTOOSMALL_DLGTITLE");
            btnOk.Text = ResourceStrings.GetString("BTNOK");
            // The task name passed to the constructor is inserted into the resource text by
            // MessageFormat.DoFormat.
            lblExplanation.Text =
                MessageFormat.DoFormat(ResourceStrings.GetString("ACCOUNTOOSMALL_EXPLANATION"), taskName);
            // The link shows the website value itself, and a click navigates to that same value.
            linkSupport.Text = ResellerResources.Instance.Website;
            chkNeverShow.Text = ResourceStrings.GetString("ACCOUNTOOSMALL_DONOTSHOWDIALOG");
        }

        private void BtnOkClick(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// LinkClicked navigates only if the last press was a left-button MouseDown or the Enter key;
        /// other buttons set the gate to false.
        /// </summary>
        private void LinkSupportMouseDown(object sender, MouseEventArgs e)
        {
            AcceptLinkClick = (e.Button == MouseButtons.Left);
        }

        private void LinkSupportKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                AcceptLinkClick = true;
            }
        }

        private void LinkSupportLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (AcceptLinkClick)
            {
                Win32Helper.Navigate(ResellerResources.Instance.Website);
            }
            // Resetting the gate means each navigation needs a fresh left-button or Enter press.
            AcceptLinkClick = false;
        }

        private void ChkNeverShowCheckedChanged(object sender, EventArgs e)
        {
            // The flag is static, so unchecking in a later instance overwrites an earlier choice.
            Checked = chkNeverShow.Checked;
        }
    }
}
