/*
 * Holds the registration settings that the wizard steps edit, and makes backup-service calls with
 * them. Settings load lazily from the stored remote-service settings. When no web reference is
 * stored, the URL falls back to the reseller DNS. RefreshSettings reloads them and discards any
 * edits. Every server call goes through Execute, which opens a new client with the current URL,
 * user name and password and disposes it afterwards, so edited credentials apply from the next
 * call. SaveSettings writes the edited account back and persists it.
 */
using System;
using GarneVio.Client.Domain;
using GarneVio.Client.Facade;
using GarneVio.GarneVioWebService;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.KnownObjects.Framework;
using GarneVio.RemoteServices;
using GarneVio.Service.Communication;
using GarneVio.Entities.Settings;
using System.Xml.Serialization;
using GarneVio.Business.Common;
using GarneVio.Resources;

namespace GarneVio.Client
{
    public class RegistrationWizardModel
    {
        private RegistrationSettings registrationSettings;

        /// <summary>
        /// The first access calls RefreshSettings, so callers never see null here.
        /// </summary>
        public RegistrationSettings RegistrationSettings
        {
            get
            {
                if (registrationSettings == null)
                {
                    RefreshSettings();
                }

                return registrationSettings;
            }
        }

        /// <summary>
        /// Queries the server on every read; the Version constructor throws if the returned string
        /// is not a parseable version.
        /// </summary>
        public Version WebServiceVersion 
        {
            get
            {
                string serverVersion = RetryProcessHelper.GetWebserviceVersion(RegistrationSettings.BackupServiceUrl);
                return new Version(serverVersion);
            }
        }

        public bool HasEncryptionKey
        {
            // Makes a separate server call on each read.
            get { return Execute(service => service.GetUserInfoFull(true).hasEncryptionKey); }
        }

        #region Public Methods

        public ValidateServerStatus ValidateServerUrl()
        {
            // Passes both the current URL and BackupServiceUrlOld to the validator.
            return WebServiceValidator.ValidateServerUrl(RegistrationSettings.BackupServiceUrl, RegistrationSettings.BackupServiceUrlOld);
        }

        public bool ValidateServerVersion()
        {
            return WebServiceValidator.ValidateServerVersion(RegistrationSettings.BackupServiceUrl);
        }

        public AccountInfo GetAccountInfoFromServer()
        {
            return Execute(service => service.GetAccountInfoAdmin(RegistrationSettings.AccountSettings.UserName));
        }

        public int AddThisComputer()
        {
            return Execute(service => service.AddComputer(Environment.MachineName));
        }

        /// <summary>
        /// On any failure it logs and retries with ClientLanguageType.EN; if that retry also fails,
        /// the exception propagates.
        /// </summary>
        public void ChangeDefaultLanguage()
        {
            try
            {
                Execute(service => service.ChangeDefaultLaungage(RegistrationSettings.LanguageType));
            }
            catch (Exception)
            {
                DiagnosticsService.Instance.Log(String.Format("Failed to set default language: {0}.", RegistrationSettings.LanguageType));
                Execute(service => service.ChangeDefaultLaungage(ClientLanguageType.EN));
            }
        }

        /// <summary>
        /// Replaces the whole settings object, so earlier edits are lost. Example: an empty stored
        /// WebReference makes the URL ResellerResources.Instance.Dns.
        /// </summary>
        public void RefreshSettings()
        {
            // Set Client Language
            registrationSettings = new RegistrationSettings();
            registrationSettings.Language = Singleton<ClientSettingsEngine>.Instance.Settings.Language;

            var backupServiceUrl = string.IsNullOrEmpty(RemoteServiceSettings.Settings.Account.WebReference) ? ResellerResources.Instance.Dns : RemoteServiceSettings.Settings.Account.WebReference;
            registrationSettings.BackupServiceUrl = backupServiceUrl;

            registrationSettings.AccountSettings = new AccountSettings(RemoteServiceSettings.Settings.Account.UserName,
                                                                       RemoteServiceSettings.Settings.Account.Password,
                                                                       RemoteServiceSettings.Settings.Account.SecretKey);
        }

        public void SaveSettings()
        {
            var currentAccount = new Account
                                 {
                                     WebReference = RegistrationSettings.BackupServiceUrl,
                                     UserName = RegistrationSettings.AccountSettings.UserName,
                                     Password = RegistrationSettings.AccountSettings.Password,
                                     SecretKey = RegistrationSettings.AccountSettings.SecretKey
                                 };

            // Example: user name "user1" gives "user1@" followed by BackupServiceServerUrl.
            currentAccount.Guid = string.Format("{0}@{1}", currentAccount.UserName, RegistrationSettings.BackupServiceServerUrl);
            // Replaces any stored users with this single account.
            RemoteServiceSettings.Settings.Users = new[] { currentAccount };

            RemoteServiceSettings.Settings.UserProfileValidated = true;
            // Network call: if it throws, RemoteServiceSettings.Update is not reached, although
            // the in-memory settings above are already changed.
            RemoteServiceSettings.Settings.UserProfile = GetAccountInfoFromServer().userProfile;

            RemoteServiceSettings.Settings.Language = registrationSettings.Language;
            RemoteServiceSettings.Update();
        }

        public void ResetScheduleTasksData()
        {
            // Calls ResetUsnJournalData with null on the application's remote service proxy.
            GarneVio.Client.Facade.ApplicationManager.Proxy.RemoteService.ResetUsnJournalData(null);
        }

        public DigiNotarKeyVerification VerifySecretKey(string secretKey = null)
        {
            // A null argument falls back to the secret key currently held in the settings.
            return Execute(service => SecretKeyService.VerifySecretKey(secretKey ?? RegistrationSettings.AccountSettings.SecretKey, service));
        }

        public bool StoreSecretKeyReminder()
        {
            // An empty reminder counts as success without a server call, so SaveSettingsToServer
            // shows no error.
            if(string.IsNullOrEmpty(RegistrationSettings.AccountSettings.SecretKeyReminder))
                return true;

            return Execute(service => SecretKeyService.StoreSecretKeyReminder(RegistrationSettings.AccountSettings.SecretKeyReminder, service));
        }

        public void StoreSecretKey()
        {
            Execute(service => SecretKeyService.StoreSecretKey(RegistrationSettings.AccountSettings.SecretKey, service));
        }

        public bool CheckServer(string productVersion)
        {
            return Execute(service => service.CheckServer(productVersion));
        }

        public void AddComputer(string computerName)
        {
            Execute(service => service.AddComputer(computerName));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Creates a client per call and disposes it after func returns or throws, so the result
        /// must not rely on the client afterwards.
        /// </summary>
        private T Execute<T>(Func<IGarneVioServiceClient, T> func)
        {
            using (var service = GarneVioServiceFactory.Instance.NewGarneVioServiceClient(RegistrationSettings.BackupServiceUrl, RegistrationSettings.AccountSettings.UserName, RegistrationSettings.AccountSettings.Password))
            {
                return func(service);
            }
        }

        private void Execute(Action<IGarneVioServiceClient> action)
        {
            // Same per-call client lifetime as the generic overload, for calls with no result.
            using (var service = GarneVioServiceFactory.Instance.NewGarneVioServiceClient(RegistrationSettings.BackupServiceUrl, RegistrationSettings.AccountSettings.UserName, RegistrationSettings.AccountSettings.Password))
            {
                action(service);
            }
        }
        #endregion Private Methods
    }
}
