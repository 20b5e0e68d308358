namespace GarneVio.Client.Views.Wizard.RegistrationWizard
{
    partial class IntroductoryWizardSetupAccountView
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
            this.pnlMain = new GarneVio.Client.Common.Controls.PaintPanel();
            this.introductoryWizardSetupAccountElementHost = new System.Windows.Forms.Integration.ElementHost();
            this.pnlMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.introductoryWizardSetupAccountElementHost);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 0);
            this.pnlMain.Margin = new System.Windows.Forms.Padding(0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(701, 479);
            this.pnlMain.TabIndex = 0;
            // 
            // introductoryWizardSetupAccountElementHost
            // 
            this.introductoryWizardSetupAccountElementHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.introductoryWizardSetupAccountElementHost.Location = new System.Drawing.Point(0, 0);
            this.introductoryWizardSetupAccountElementHost.Margin = new System.Windows.Forms.Padding(0);
            this.introductoryWizardSetupAccountElementHost.Name = "introductoryWizardSetupAccountElementHost";
            this.introductoryWizardSetupAccountElementHost.Size = new System.Drawing.Size(701, 479);
            this.introductoryWizardSetupAccountElementHost.TabIndex = 31;
            this.introductoryWizardSetupAccountElementHost.Text = "elementHost1";
            this.introductoryWizardSetupAccountElementHost.Child = null;
            // 
            // IntroductoryWizardSetupAccountView
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.pnlMain);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "IntroductoryWizardSetupAccountView";
            this.Size = new System.Drawing.Size(701, 479);
            this.pnlMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private GarneVio.Client.Common.Controls.PaintPanel pnlMain;
        private System.Windows.Forms.Integration.ElementHost introductoryWizardSetupAccountElementHost;
    }
}
