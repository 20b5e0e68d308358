/*
 * Drives the account page of the registration wizard: it fills the view from
 * RegistrationWizardModel, copies the entered credentials back, and decides whether the wizard may
 * leave the page. To leave, the fields must be non-empty and the user name must match the pattern
 * for the server's version. Sign-in must then succeed, and the account must not be a group account
 * and must be allowed on this Windows version. Finally this computer must be registered. Each
 * failed check shows its own message and stops the chain.
 */
using System;
using System.Windows.Forms;

using GarneVio.Business.Common;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Client.Forms;
using GarneVio.Client.Forms.Interfaces;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Client.Shared.Text;
using GarneVio.Resources;

namespace GarneVio.Client.Views.Wizard.RegistrationWizard
{
    public class IntroductoryWizardSetupAccountViewPresenter : IWizardPresenter
    {
        #region Members

        /// <summary>
        /// Pattern for older services: the first character is a digit 1–9, a letter or a hyphen,
        /// followed by 5 to 19 word characters, so 6 to 20 in total. "abc123" matches, "abc12" is
        /// one character short, and "0abc12" fails on its leading zero.
        /// </summary>
        private const string OldUserNameValidationExpression = @"^[1-9a-zA-Z\-]\w{5,19}$";
        /// <summary>
        /// Pattern for newer services: the first character is a digit 1–9 or a letter, followed by
        /// one or more letters, digits, spaces or the listed punctuation. That means at least two
        /// characters and no upper bound: "j.doe@mail" matches, while "j" and "_jdoe" do not.
        /// </summary>
        private const string UserNameValidationExpression = @"^[1-9a-zA-Z][a-zA-Z0-9!#$%&()+\,\-_.;@`~{}[\] ']+$";
        /// <summary>
        /// An accountType equal to this value is refused with the group-login warning.
        /// </summary>
        private const int GroupAccountType = 0;

        #endregion

        #region Properties

        public IIntroductoryWizardSetupAccountView View { get; set; }

        #endregion Properties

        #region Methods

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
            View.UserName = Model.RegistrationSettings.AccountSettings.UserName;
            View.Password = string.Empty;
            // The link area shows only when the reseller turns it on and also supplies a non-empty
            // link.
            View.UseRegistrationLink = ResellerResources.Instance.UseRegistrationLink &&
                                       ResellerResources.Instance.RegistrationLink.Length > 0;
        }

        public void OnProceedToNextStep()
        {
            Controller.NavigateNextView();
        }

        #endregion Methods

        #region IWizardPresenter Members

        public string ViewTitle
        {
            get { return ResourceStrings.GetString("LBLACCOUNTINFO"); }
        }

        public string BackupServiceUrl
        {
            get { return Model.RegistrationSettings.BackupServiceUrl; }
        }

        public RegistrationWizardModel Model { private get; set; }

        public RegistrationWizardController Controller { private get; set; }

        /// <summary>
        /// Data is copied into the model before checking, so the model holds what was typed before
        /// any server call. The &amp;&amp; skips VerifyData, and with it every server call, when
        /// ValidateData fails.
        /// </summary>
        public bool CanReleaseViewForNextStep()
        {
            GrabDataFromView();
            return View.ValidateData() && VerifyData();
        }

        public void GrabDataFromView()
        {
            Model.RegistrationSettings.AccountSettings.UserName = View.UserName;
            Model.RegistrationSettings.AccountSettings.Password = View.Password;
        }

        #endregion

        private bool VerifyData()
        {
            bool result = false;
            // The pattern check comes first, so a malformed name never reaches the server.
            if (!ValidateUserName(View.UserName))
            {
                MessageDialogs.ShowInformationMessage(ResourceStrings.GetString("INVALID_USERNAME"), true);
                return false;
            }

            // TrySignIn shows its own message when it fails, so a false here just leaves result
            // false.
            if (TrySignIn())
            {
                AccountInfo accountInfo = Model.GetAccountInfoFromServer();
                if (accountInfo.accountType == GroupAccountType)
                {
                    MessageDialogs.ShowWarningMessage(ResourceStrings.GetString("WARNING_GROUP_LOGIN"));
                    return false;
                }

                if (!AccountValidator.IsAccountAllowedUnderCurrentWindowds(accountInfo))
                {
                    MessageDialogs.ShowInformationMessage(ResourceStrings.GetString("INVALID_WINDOWSVERSION"), true);
                    return false;
                }

                // Registration happens only after every account check passes, and its outcome
                // becomes the page's result.
                result = TryRegisterComputer();
            }

            return result;
        }
        private bool ValidateUserName(string userName)
        {
            return ValidateUserNameViaRegex(userName, GetServiceSpecificValidationExpression());
        }

        private string GetServiceSpecificValidationExpression()
        {
            if (!IsNewService())
            {
                return OldUserNameValidationExpression;
            }

            return UserNameValidationExpression;
        }

        private bool IsNewService()
        {
            Version newServiceVersion = new Version(3, 8, 0, 0);
            return newServiceVersion < Model.WebServiceVersion;
        }

        private bool ValidateUserNameViaRegex(string userName, string regex)
        {
            var match = System.Text.RegularExpressions.Regex.Match(userName, regex);
            return match.Success;
        }

        private bool TrySignIn()
        {
            bool result = false;
            try
            {
                // The failed-login date is reset whenever CheckServer returns without throwing,
                // even if it returns false.
                result = Model.CheckServer(Application.ProductVersion);
                RemoteServiceSettings.Settings.FirstFailedLoginDate = DateTime.MinValue;
            }
            catch (System.ServiceModel.Security.MessageSecurityException)
            {
                // MessageSecurityException is a CommunicationException, so it is caught first to
                // report wrong credentials rather than no connection. Any exception leaves result
                // false.
                MessageDialogs.ShowInformationMessage(ResourceStrings.GetString("SIGN_IN_WRONG_USERNAME_OR_PASSWORD"), true);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                MessageDialogs.ShowInformationMessage(ResourceStrings.GetString("SIGN_IN_NOCONNECTION"), true);
            }
            catch (Exception)
            {
                MessageDialogs.ShowInformationMessage(ResourceStrings.GetString("SIGN_IN_FAILED"), true);
            }
            return result;
        }

        private bool TryRegisterComputer()
        {
            bool result = false;
            try
            {
                // A zero from AddThisComputer and an exception are treated alike: result stays
                // false, and the message below names this machine.
                if (Model.AddThisComputer() != 0)
                {
                    result = true;
                }
            }
            catch
            {}

            if (!result)
            {
                MessageDialogs.ShowInformationMessage(
                    MessageFormat.DoFormat(ResourceStrings.GetString("ADD_COMPUTER_FAILED"), Environment.MachineName), true);
            }

            return result;
        }
    }
}
