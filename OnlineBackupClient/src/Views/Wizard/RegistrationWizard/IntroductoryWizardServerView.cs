/*
 * Hosts a WPF panel for entering the backup server address inside a Windows Forms wizard page, and
 * wires its test button and text box to a presenter. A test disables the button, clears old
 * feedback and asks the presenter for a task. When that task finishes, its ValidateServerStatus is
 * shown as green or red text and the button is enabled again. That continuation may run off the UI
 * thread, so every UI write it triggers goes through the WPF Dispatcher, and ServerUrl reads the
 * text box the same way. Pressing Return in the address box asks the presenter to move to the next
 * step instead of testing.
 */
#region

using System;
using System.Windows.Forms;

using GarneVio.Client.Forms.Interfaces;
using GarneVio.Client.Views.Wizard.UserControls;
using GarneVio.GarneVioWebService;

#endregion

namespace GarneVio.Client.Views.Wizard.RegistrationWizard
{
    public partial class IntroductoryWizardServerView : UserControl, IView, IWizardView, IWizardViewRefactored, IIntroductoryWizardServerView, ILocalizableView
    {
        #region Fields (2)

        /// <summary>
        /// WPF control placed in the ElementHost. The readonly field is set once in the
        /// constructor, and every handler below reaches the inner controls through it.
        /// </summary>
        private readonly IntroductoryWizardServerUserControl introductoryWizardServerUserControl;
        private IntroductoryWizardServerViewPresenter presenter;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Order matters: the WPF control must exist and be hosted before handlers are attached to
        /// its parts and before the presenter is created and told the view is ready.
        /// </summary>
        public IntroductoryWizardServerView()
        {
            InitializeComponent();
            
            introductoryWizardServerUserControl = new IntroductoryWizardServerUserControl();
            IntroductoryWizardServerElementHost.Child = introductoryWizardServerUserControl;
            
            introductoryWizardServerUserControl.btnTest.Click += BtnTestClick;
            introductoryWizardServerUserControl.tbxServer.KeyDown += TbxServerKeyDown;
            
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
        /// The presenter is notified first, then the address box takes keyboard focus so the user
        /// can type at once.
        /// </summary>
        void IView.Activated()
        {
            presenter.OnViewActivated();
            introductoryWizardServerUserControl.tbxServer.Focus();
        }

        #endregion

        #region Methods (4)

        // Private Methods (3) 

        private void ActivatePresenter()
        {
            // The presenter is created only once and pointed back at this view, while OnViewReady
            // runs on every call.
            if (presenter == null)
            {
                presenter = new IntroductoryWizardServerViewPresenter
                    {
                        View = this
                    };
            }

            presenter.OnViewReady();
        }

        private void BtnTestClick(object sender, EventArgs e)
        {
            // The button stays disabled until the task's continuation enables it again, so it
            // cannot start a second test while one is pending. Clearing the label removes the
            // previous result.
            introductoryWizardServerUserControl.btnTest.IsEnabled = false;
            introductoryWizardServerUserControl.lblFeedback.Text = string.Empty;

            var validateServerStatusTask = presenter.OnTestConnection();

            Action enableButtons = () => introductoryWizardServerUserControl.btnTest.IsEnabled = true;

            // The continuation passes t.Result to UpdateUrlTestResult, which marshals its own
            // label writes, and then enables the button again through the control's Dispatcher.
            validateServerStatusTask.ContinueWith(
                t =>
                {
                    UpdateUrlTestResult(t.Result);
                    introductoryWizardServerUserControl.Dispatcher.Invoke(enableButtons);
                }
                );
        }

        private void TbxServerKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                // Marking the key handled stops WPF from processing Return any further. The
                // presenter decides what proceeding means.
                e.Handled = true;
                presenter.OnProceedToNextStep();
            }
        }

        public void Localize()
        {
        }

        #endregion Methods

        #region IIntroductoryWizardServerView Members

        public IWizardPresenter Presenter
        {
            get { return presenter; }
        }

        public string ServerUrl
        {
            get
            {
                string result = string.Empty;

                // Dispatcher.Invoke runs the read on the control's thread and waits for it, so
                // result is filled in before it is returned, whichever thread calls the getter.
                introductoryWizardServerUserControl.Dispatcher.Invoke(new Action(() => { result = introductoryWizardServerUserControl.tbxServer.Text; }));

                return result;
            }
            // Unlike the getter, the setter writes the text box directly, so it has to be called
            // on the UI thread.
            set
            {
                introductoryWizardServerUserControl.tbxServer.Text = value;
            }
        }

        public void UpdateUrlTestResult(ValidateServerStatus status)
        {
            // Only Avaliable gives the green success message. OldServerAvaliable gets its own red
            // version message, and every other status falls to the red connection-failed text.
            switch (status)
            {
                case ValidateServerStatus.Avaliable:
                    introductoryWizardServerUserControl.lblFeedback.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            introductoryWizardServerUserControl.lblFeedback.Foreground = System.Windows.Media.Brushes.Green;
                            introductoryWizardServerUserControl.lblFeedback.Text = Resources.ResourceStrings.GetString("CONNECTION_SUCCESSFUL");
                        }));
                    break;
                case ValidateServerStatus.OldServerAvaliable:
                    introductoryWizardServerUserControl.lblFeedback.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            introductoryWizardServerUserControl.lblFeedback.Foreground = System.Windows.Media.Brushes.Red;
                            introductoryWizardServerUserControl.lblFeedback.Text = Resources.ResourceStrings.GetString("INVALID_SERVER_VERSION");
                        }));
                    break;
                default:
                    introductoryWizardServerUserControl.lblFeedback.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            introductoryWizardServerUserControl.lblFeedback.Foreground = System.Windows.Media.Brushes.Red;
                            introductoryWizardServerUserControl.lblFeedback.Text = Resources.ResourceStrings.GetString("CONNECTION_FAILED");
                        })); 
                    break;
            }
        }

        /// <summary>
        /// Selecting all of the filled-in address lets typing replace it at once. Clearing the
        /// label removes a result that belonged to an earlier address.
        /// </summary>
        public void RefreshData(string serverUrl)
        {
            introductoryWizardServerUserControl.tbxServer.Text = serverUrl;

            introductoryWizardServerUserControl.tbxServer.Focus();
            introductoryWizardServerUserControl.tbxServer.SelectAll();
            introductoryWizardServerUserControl.lblFeedback.Text = string.Empty;
        }
        #endregion
    }
}
