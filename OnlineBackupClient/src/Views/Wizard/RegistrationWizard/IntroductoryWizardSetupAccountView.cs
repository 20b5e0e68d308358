/*
 * Hosts the WPF sign-in panel inside a Windows Forms wizard page and exposes its user name,
 * password and registration-link area to IntroductoryWizardSetupAccountViewPresenter. Return in
 * the user name box moves to the password box, and Return in the password box asks the presenter
 * for the next step. The forgot-password link sends the typed user name and the presenter's backup
 * service URL to the remote service, and shows a confirmation when the service's callback fires.
 * UserName and Password read the controls through the WPF Dispatcher, so the presenter can query
 * them from any thread.
 */
#region

using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

using GarneVio.Client.Facade;
using GarneVio.Client.Forms;
using GarneVio.Client.Forms.Interfaces;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Client.Views.Wizard.UserControls;
using GarneVio.RemoteServices;
using GarneVio.Resources;

#endregion

namespace GarneVio.Client.Views.Wizard.RegistrationWizard
{
    public partial class IntroductoryWizardSetupAccountView : UserControl, IView, IWizardView, IWizardViewRefactored, IIntroductoryWizardSetupAccountView, ILocalizableView
    {
        #region Fields (2)

        /// <summary>
        /// WPF control inside the ElementHost. It is set once in the constructor and then used by
        /// every handler and property.
        /// </summary>
        private readonly IntroductoryWizardSetupAccountViewUserControl introductoryWizardSetupAccountViewUserControl;
        private IntroductoryWizardSetupAccountViewPresenter presenter;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// The hosted control must be created and assigned before its link and text boxes can be
        /// subscribed to, and before the presenter starts using the view.
        /// </summary>
        public IntroductoryWizardSetupAccountView()
        {
            InitializeComponent();

            introductoryWizardSetupAccountViewUserControl = new IntroductoryWizardSetupAccountViewUserControl();
            introductoryWizardSetupAccountElementHost.Child = introductoryWizardSetupAccountViewUserControl;

            introductoryWizardSetupAccountViewUserControl.LnkForgotPassword.Click += ForgotPasswordLabel_LinkClicked;
            introductoryWizardSetupAccountViewUserControl.TbUserName.KeyDown += TbUserName_KeyDown;
            introductoryWizardSetupAccountViewUserControl.TbPassword.KeyDown += TbPassword_KeyDown;

            ActivatePresenter();
        }

        #endregion Constructors

        #region Interface IWizardView

        void IWizardView.NextView()
        {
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

        bool IView.CanDeactivate(bool onDeactivation)
        {
            return true;
        }

        void IView.Deactivated()
        {
        }

        /// <summary>
        /// The presenter reloads the fields first (OnViewActivated leads to OnRefreshData), so
        /// focus and select-all land on the user name it just filled in, and typing replaces that
        /// name.
        /// </summary>
        void IView.Activated()
        {
            presenter.OnViewActivated();
            introductoryWizardSetupAccountViewUserControl.TbUserName.Focus();
            introductoryWizardSetupAccountViewUserControl.TbUserName.SelectAll();
        }

        #endregion

        #region Methods (6)

        // Private Methods (5) 

        private void ActivatePresenter()
        {
            // The presenter is built once and linked to this view, while OnViewReady runs on every
            // call.
            if (presenter == null)
            {
                presenter = new IntroductoryWizardSetupAccountViewPresenter();
                presenter.View = this;
            }
            presenter.OnViewReady();
        }

        private void ForgotPasswordLabel_LinkClicked(object sender, RoutedEventArgs e)
        {
            // BeginUpdate and EndUpdate on the shared controller bracket the whole handler. The
            // finally block makes EndUpdate run even when the remote call throws.
            Client.Forms.Facade.Controller.BeginUpdate();
            try
            {
                if (introductoryWizardSetupAccountViewUserControl.TbUserName.Text.Length > 0)
                {
                    // The success callback is subscribed before the request is sent, and
                    // ShowInformationMessage only shows the EMAIL_SEND_SUCCESS text. With an empty
                    // user name nothing is sent, and a warning asks for one.
                    ApplicationManager.Proxy.Callbacks.PasswordByEmailSentSubscribe(ShowInformationMessage);
                    ApplicationManager.Proxy.RemoteService.SendPasswordByEmail(introductoryWizardSetupAccountViewUserControl.TbUserName.Text, presenter.BackupServiceUrl);
                }
                else
                {
                    MessageDialogs.ShowWarningMessage(ResourceStrings.GetString("USERNAME_QUERY"));
                }
            }
            finally
            {
                Client.Forms.Facade.Controller.EndUpdate();
            }
        }
        void TbUserName_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                // Return here only moves focus to the password box. Submitting is left to the
                // password box's handler.
                introductoryWizardSetupAccountViewUserControl.TbPassword.Focus();
            }
        }

        void TbPassword_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                presenter.OnProceedToNextStep();
            }
        }
        private void ShowInformationMessage()
        {
            MessageDialogs.ShowInformationMessage(ResourceStrings.GetString("EMAIL_SEND_SUCCESS"));
        }

        public void Localize()
        {
        }
        #endregion Methods

        #region IIntroductoryWizardSetupAccountView Members

        public IWizardPresenter Presenter
        {
            get { return presenter; }
        }

        public string UserName
        {
            get 
            {
                string userName = string.Empty; 
                // The lambda runs on the control's thread through Dispatcher.Invoke, which waits
                // for it, so userName holds the box's text when it is returned.
                Action action = () => userName = introductoryWizardSetupAccountViewUserControl.TbUserName.Text;
                introductoryWizardSetupAccountViewUserControl.Dispatcher.Invoke(action);
                return userName;
            }
            // The setters write the controls directly, so they must be called on the UI thread.
            set { introductoryWizardSetupAccountViewUserControl.TbUserName.Text = value; }
        }

        public string Password
        {
            get
            {
                string password = string.Empty;
                Action action = () => password = introductoryWizardSetupAccountViewUserControl.TbPassword.Password;
                introductoryWizardSetupAccountViewUserControl.Dispatcher.Invoke(action);
                return password;
            }
            set { introductoryWizardSetupAccountViewUserControl.TbPassword.Password = value; }
        }

        public bool UseRegistrationLink
        {
            set
            {
                // Hidden keeps the grid's layout space when the link area is not shown, so the
                // rest of the panel does not shift.
                var visibility = value ? Visibility.Visible : Visibility.Hidden;
                introductoryWizardSetupAccountViewUserControl.GrdWhatToDo.Visibility = visibility;
            }
        }

        public bool ValidateData()
        {
            // The hosted control's Validate runs first. The result depends only on both fields
            // being non-empty, so a user name made of spaces passes here and is left to the
            // presenter's pattern check.
            introductoryWizardSetupAccountViewUserControl.Validate();
            return !string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(Password);
        }

        #endregion
    }
}
