namespace GarneVio.Client.Views.Wizard.RegistrationWizard
{
    partial class IntroductoryWizardServerView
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
            this.IntroductoryWizardServerElementHost = new System.Windows.Forms.Integration.ElementHost();
            this.pnlMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.IntroductoryWizardServerElementHost);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(594, 430);
            this.pnlMain.TabIndex = 0;
            // 
            // IntroductoryWizardServerElementHost
            // 
            this.IntroductoryWizardServerElementHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.IntroductoryWizardServerElementHost.Location = new System.Drawing.Point(0, 0);
            this.IntroductoryWizardServerElementHost.Margin = new System.Windows.Forms.Padding(0);
            this.IntroductoryWizardServerElementHost.Name = "IntroductoryWizardServerElementHost";
            this.IntroductoryWizardServerElementHost.Size = new System.Drawing.Size(594, 430);
            this.IntroductoryWizardServerElementHost.TabIndex = 6;
            this.IntroductoryWizardServerElementHost.Text = "IntroductoryWizardServerElementHost";
            this.IntroductoryWizardServerElementHost.Child = null;
            // 
            // IntroductoryWizardServerView
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.pnlMain);
            this.Name = "IntroductoryWizardServerView";
            this.Size = new System.Drawing.Size(594, 430);
            this.pnlMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private GarneVio.Client.Common.Controls.PaintPanel pnlMain;
        private System.Windows.Forms.Integration.ElementHost IntroductoryWizardServerElementHost;
    }
}
