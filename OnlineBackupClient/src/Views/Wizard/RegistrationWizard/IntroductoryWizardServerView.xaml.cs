/*
 * Presenter for the wizard step that collects the backup server URL. On activation it shows the
 * URL stored in the model's settings. Before advancing, it writes the view's URL into the model,
 * has the model validate it and shows the result on the view. The wizard moves on only when the
 * status is Avaliable. OnTestConnection runs the same validation as a task, so the caller can
 * await the result.
 */
using System.Windows;
using System.Threading.Tasks;
using System.Threading;

using GarneVio.GarneVioWebService;
using GarneVio.KnownObjects;
using GarneVio.Logging;

namespace GarneVio.Client.Views.Wizard.RegistrationWizard
{    
    public class IntroductoryWizardServerViewPresenter : IWizardPresenter
    {
        #region IWizardPresenter Members

        private RegistrationWizardModel model;
        private RegistrationWizardController controller;

        public IIntroductoryWizardServerView View { get; set; }

        public void OnViewReady()
        {
            View.Localize();
        }

        public void OnViewActivated()
        {
            View.RefreshData(model.RegistrationSettings.BackupServiceServerUrl);
        }

        
        public string ViewTitle
        {
            get { return Resources.ResourceStrings.GetString("LBLSERVERINFO"); }
        }     

        public RegistrationWizardModel Model
        {
            set { this.model = value; }
        }

        public RegistrationWizardController Controller
        {
            set { this.controller = value; }
        }

        public bool CanReleaseViewForNextStep()
        {
            GrabDataFromView();            
            ValidateServerStatus serverStatus = ValidateServerUrl();
 
            // The status is shown whatever the outcome, so the user can see why the wizard will
            // not advance.
            View.UpdateUrlTestResult(serverStatus);

            return serverStatus == ValidateServerStatus.Avaliable;
        }

        public void GrabDataFromView()
        {
            model.RegistrationSettings.BackupServiceServerUrl = View.ServerUrl;
        }
        #endregion

        public void OnProceedToNextStep()
        {
            this.controller.NavigateNextView();
        }

        public Task<ValidateServerStatus> OnTestConnection()
        {
            // The default scheduler runs the check on the thread pool rather than on the caller's
            // scheduler, so a slow server check does not block the caller.
            return Task<ValidateServerStatus>.Factory.StartNew(ValidateServerUrl, CancellationToken.None, 
                TaskCreationOptions.None, TaskScheduler.Default);
        }

        private ValidateServerStatus ValidateServerUrl()
        {
            // model.ValidateServerUrl takes no argument, so the current URL is stored first. This
            // also means a test connection overwrites the stored URL even if the user never
            // advances.
            model.RegistrationSettings.BackupServiceServerUrl = View.ServerUrl; 
            return model.ValidateServerUrl();
        }        
    }
}
