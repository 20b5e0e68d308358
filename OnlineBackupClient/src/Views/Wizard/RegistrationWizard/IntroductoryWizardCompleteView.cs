/*
 * The wizard's last page, "intro-complete": shows that the set-up is done. Its presenter lets the
 * wizard finish, which saves the account.
 */
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using GarneVio.Client.Forms.Interfaces;
using GarneVio.Client.Views.Wizard.UserControls;
using GarneVio.Resources;

namespace GarneVio.Client.Views.Wizard.RegistrationWizard
{
    /// <summary>
    /// Every wizard and activation hook here is empty or returns true, so the page adds no checks
    /// or data steps of its own.
    /// </summary>
    public class IntroductoryWizardCompleteView : UserControl, IView, IWizardView, IWizardViewRefactored
    {
        private readonly Panel pnlMain = new Panel { Dock = DockStyle.Fill, BackColor = System.Drawing.Color.White };
        /// <summary>
        /// The presenter ignores the model and controller it is given and always allows release, so
        /// this page never holds the wizard back.
        /// </summary>
        private readonly IntroductoryWizardCompleteViewPresenter presenter = new IntroductoryWizardCompleteViewPresenter();

        public IntroductoryWizardCompleteView()
        {
            // The WPF page sits inside an ElementHost so that the WinForms wizard can show it.
            pnlMain.Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = new IntroductoryWizardCompleteViewUserControl() });
            Controls.Add(pnlMain);
        }

        public IWizardPresenter Presenter { get { return presenter; } }

        void IWizardView.NextView() { }
        bool IWizardView.IsFocusOnNext() { return true; }
        bool IView.CanActivate(bool onActivation) { return true; }
        void IView.BeforeActivate() { }
        void IView.Activated() { }
        bool IView.CanDeactivate(bool onDeactivation) { return true; }
        void IView.Deactivated() { }
    }

    public class IntroductoryWizardCompleteViewPresenter : IWizardPresenter
    {
        public string ViewTitle { get { return ResourceStrings.GetString("LBLFINISHED"); } }
        /// <summary>
        /// Both setters throw the value away because this page reads and writes nothing in the
        /// model.
        /// </summary>
        public RegistrationWizardModel Model { set { } }
        public RegistrationWizardController Controller { set { } }
        public bool CanReleaseViewForNextStep() { return true; }
        /// <summary>
        /// There is nothing to collect because the page has no inputs.
        /// </summary>
        public void GrabDataFromView() { }
    }
}
