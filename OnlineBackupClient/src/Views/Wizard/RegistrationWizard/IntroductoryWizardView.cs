/*
 * Welcome page of the wizard: hosts a WPF panel inside a Windows Forms control and creates its
 * presenter, which decides whether the sign-up link is shown. Moving on is done by asking the
 * shared controller to go to "intro-account".
 */
using System.Windows;
using System.Windows.Forms;

using GarneVio.Client.Forms.Interfaces;
using GarneVio.Client.Views.Wizard.UserControls;

namespace GarneVio.Client.Views.Wizard.RegistrationWizard
{
    public partial class IntroductoryWizardView : UserControl, IView, IWizardView, IWizardViewRefactored, IIntroductoryWizardView, ILocalizableView
    {
        private readonly IntroductoryWizardViewUserControl introductoryWizardView;
        private IntroductoryWizardViewPresenter presenter;

        #region Constructors

        public IntroductoryWizardView()
        {
            InitializeComponent();

            introductoryWizardView = new IntroductoryWizardViewUserControl();
            // The hosted control must be assigned before ActivatePresenter runs, because
            // OnViewReady sets UseRegistrationLink, which writes to lnkRegistration on that
            // control.
            introductoryWizardViewElementHost.Child = introductoryWizardView;

            ActivatePresenter();

        }

        #endregion Constructors

        #region Interface IIntroductoryWizardView

        public bool UseRegistrationLink
        {
            set
            {
                // Collapsed removes the link from the layout, whereas the account page only hides
                // its link area.
                var visibility = value ? Visibility.Visible : Visibility.Collapsed;
                introductoryWizardView.lnkRegistration.Visibility = visibility;
            }
        }

        public IWizardPresenter Presenter
        {
            get { return presenter; }
        }

        #endregion

        #region Interface IWizardView

        void IWizardView.NextView()
        {
            // Unlike the other pages, whose NextView is empty, this one navigates on its own
            // through the shared facade controller.
            Forms.Facade.Controller.GoTo("intro-account", "initialization", null);
        }

        bool IWizardView.IsFocusOnNext()
        {
            return false;
        }

        #endregion Interface IWizardView

        #region Interface IView

        bool IView.CanActivate(bool onActivation)
        {
            return true;
        }

        void IView.BeforeActivate()
        {
        }

        void IView.Activated()
        {
        }

        bool IView.CanDeactivate(bool onDeactivation)
        {
            return true;
        }

        void IView.Deactivated()
        {
        }

        #endregion

        #region Methods

        #region Private Methods

        private void ActivatePresenter()
        {
            if (presenter == null)
            {
                // The presenter is created once and linked back to this view, then told on every
                // call that the view is ready.
                presenter = new IntroductoryWizardViewPresenter
                                {
                                    View = this
                                };
            }
            presenter.OnViewReady();
        }
        #endregion Private Methods

        #region Event Handlers

        public void Localize()
        {
        }

        #endregion Event Handlers

        #endregion Methods
    }
}
