namespace GarneVio.Client.Views.Wizard.RegistrationWizard
{
    partial class IntroductoryWizardView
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
            this.pnlMain = new System.Windows.Forms.Panel();
            this.introductoryWizardViewElementHost = new System.Windows.Forms.Integration.ElementHost();
            this.pnlMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.introductoryWizardViewElementHost);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 0);
            this.pnlMain.Margin = new System.Windows.Forms.Padding(0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(589, 356);
            this.pnlMain.TabIndex = 0;
            // 
            // introductoryWizardViewElementHost
            // 
            this.introductoryWizardViewElementHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.introductoryWizardViewElementHost.Location = new System.Drawing.Point(0, 0);
            this.introductoryWizardViewElementHost.Margin = new System.Windows.Forms.Padding(0);
            this.introductoryWizardViewElementHost.Name = "introductoryWizardViewElementHost";
            this.introductoryWizardViewElementHost.Size = new System.Drawing.Size(589, 356);
            this.introductoryWizardViewElementHost.TabIndex = 35;
            this.introductoryWizardViewElementHost.Text = "elementHost1";
            this.introductoryWizardViewElementHost.Child = null;
            // 
            // IntroductoryWizardView
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.pnlMain);
            this.Name = "IntroductoryWizardView";
            this.Size = new System.Drawing.Size(589, 356);
            this.pnlMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel pnlMain;
        private System.Windows.Forms.Integration.ElementHost introductoryWizardViewElementHost;
    }
}
