/*
 * Presenter for the wizard step where the user enters or confirms a secret encryption key and a
 * key reminder. Each activation clears the key field, fills the reminder from the shared model's
 * account settings and tells the view whether the account already has a key. Before advancing, it
 * copies the view's key and reminder into the model and runs the view's validation. If a key
 * exists, it then has the model verify the entered key, with a shorter retry. The model and
 * controller setters must be called before any view callback, since both fields are used without
 * null checks.
 */
using System.Windows;
using GarneVio.KnownObjects;
using GarneVio.Logging;
using GarneVio.Plugins.Common;

namespace GarneVio.Client.Views.Wizard.RegistrationWizard
{
    public class IntroductoryWizardEncryptionTypeViewPresenter : IWizardPresenter
    {
        #region IWizardPresenter Members
        private RegistrationWizardModel model;
        private RegistrationWizardController controller;


        public IIntroductoryWizardEncryptionTypeView View { get; set; }


        public void OnViewReady()
        {
            View.Localize();
        }

        public void OnViewActivated()
        {
            OnRefreshData();
        }

        public void OnRefreshData()
        {
            // The key field is emptied on every activation so a previously typed key is not shown
            // again, while the reminder is reloaded from settings.
            View.EncryptionKey = string.Empty;
            View.KeyReminder = this.model.RegistrationSettings.AccountSettings.SecretKeyReminder;
            View.HasEncryptionKey = this.model.HasEncryptionKey;
        }
        
        public void OnProceedToNextStep()
        {
            this.controller.NavigateNextView();
        }
    
        public string ViewTitle
        {
            get { return Resources.ResourceStrings.GetString("LBLSETSECRETKEY"); }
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
            bool result = false;
            
            // Copying first matters because VerifyData reads the key from the model, not from the
            // view.
            GrabDataFromView();

            if (View.ValidateData())
            {
                // Without an existing key there is nothing to check against, so passing view
                // validation is enough.
                result = model.HasEncryptionKey ? VerifyData() : true;                               
            }

            return result;
        }
        
        public void GrabDataFromView()
        {            
            model.RegistrationSettings.AccountSettings.SecretKey = View.EncryptionKey;     
            model.RegistrationSettings.AccountSettings.SecretKeyReminder = View.KeyReminder;       
        }
        
        public void OnSendEncryptionKeyReminder()
        {
           // The confirmation callback is subscribed before the request is sent, so it is already
           // registered when the sent notification comes back.
           Client.Facade.ApplicationManager.Proxy.Callbacks.KeyByEmailSentSubscribe(ShowInformationMessage);
           Client.Facade.ApplicationManager.Proxy.RemoteService.SendKeyByEmail(model.RegistrationSettings.AccountSettings.UserName, model.RegistrationSettings.BackupServiceUrl);
        }
        #endregion

        private bool VerifyData()
        {
            // The first check passes null to the model. Only the retry below passes an explicit
            // key string.
            var verification = model.VerifySecretKey(null);

            // The retry happens only after a Failed result and only for keys longer than 16
            // characters. For example, a 20-character key is retried as its first 16 characters,
            // while a 16-character key is not retried.
            if (verification == GarneVioWebService.GarneVioServiceReference.DigiNotarKeyVerification.Failed &&
                model.RegistrationSettings.AccountSettings.SecretKey.Length > 16)
            {
                verification = model.VerifySecretKey(
                    model.RegistrationSettings.AccountSettings.SecretKey.Substring(0, 16));
            }

            // Any verification result other than Failed is treated as success.
            bool result =
                !(verification == GarneVioWebService.GarneVioServiceReference.DigiNotarKeyVerification.Failed);

            if (!result)
            {
                Shared.SystemCore.MessageDialogs.ShowErrorMessage(Resources.ResourceStrings.GetString("WRONGSECRETKEYMSG"));
            }

            return result;
        }

        private void ShowInformationMessage()
        {
            Shared.SystemCore.MessageDialogs.ShowInformationMessage(Resources.ResourceStrings.GetString("EMAIL_SEND_SUCCESS"));
        }
    }
}
