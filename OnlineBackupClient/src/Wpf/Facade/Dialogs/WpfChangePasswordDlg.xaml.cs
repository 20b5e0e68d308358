/*
 * Lets the signed-in account change its password on the remote service using three password boxes.
 * The change button is enabled at construction only if the client status is online; it is disabled
 * during each attempt and enabled again afterwards. A click validates the form, then calls
 * TryChangePassword with the user name stored in the settings. On Success or AccountLocked the new
 * password is written to the settings, the settings are updated, the password is passed to the
 * communication service, that service is refreshed and the window closes. Failed and NoConnection
 * show a message and leave the dialog open.
 */
using System.Windows;
using GarneVio.Business;
using GarneVio.Client.Facade;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Client.WpfForms.Abstract;
using GarneVio.KnownObjects.Framework;
using GarneVio.Logging;
using GarneVio.RemoteServices;
using GarneVio.Resources;
using GarneVio.Service.Communication;

namespace GarneVio.Client.Wpf.Facade.Dialogs
{
    /// <summary>
    /// Interaction logic for WpfChangePasswordDlg.xaml
    /// </summary>
    public partial class WpfChangePasswordDlg : BaseWindow
    {
        #region Public constructors
        ///<summary>
        ///Creates a new instance of WpfChangePasswordDlg
        ///</summary>
        public WpfChangePasswordDlg()
        {
            InitializeComponent();
            Localize();
            DataContext = this;
            // Online status is checked only here; later changes in status do not enable or disable
            // the button.
            BtnChange.IsEnabled = ClientApplicationStatus.Status.IsStatusOnline;
        }
        #endregion

        #region public methods
        /// <summary>
        /// Localize
        /// </summary>
        public sealed override void Localize()
        {
            TitleText = ResourceStrings.GetString("CHANGEPASSWORD");
            LblUserNameText = ResourceStrings.GetString("LBLUSERNAME");
            LblCurrentPasswordText = ResourceStrings.GetString("LBLCURRENTPASSWORD");
            LblNewPasswordText = ResourceStrings.GetString("LBLNEWPASSWORD");
            LblConfirmPasswordText = ResourceStrings.GetString("LBLCONFIRMPASSWORD");
            BtnChangeText = ResourceStrings.GetString("BTNOK");
            BtnCancelText = ResourceStrings.GetString("BACKBUTTON");
            LblChangePasswordText = ResourceStrings.GetString("CHANGEPASSWORD_INFO");
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The checks run in order (current password empty, new password empty, new and confirm
        /// differ), and only the first one that fails shows a message and moves the focus.
        /// </summary>
        private bool DoValidateForm()
        {
            var valid = true;

            if (string.IsNullOrEmpty(PbPassword.Password))
            {
                MessageDialogs.ShowInformationMessage(ResourceStrings.GetString("PASSWORD_QUERY"), true);
                PbPassword.Focus();
                valid = false;
            }
            else if (string.IsNullOrEmpty(PbNewPassword.Password))
            {
                MessageDialogs.ShowInformationMessage(ResourceStrings.GetString("PASSWORD_QUERY"), true);
                PbNewPassword.Focus();
                valid = false;
            }
            else if (PbNewPassword.Password != PbConfirmPassword.Password)
            {
                MessageDialogs.ShowInformationMessage(ResourceStrings.GetString("PASSWORD_MISMATCH"), true);
                PbNewPassword.Password = string.Empty;
                PbConfirmPassword.Password = string.Empty;
                PbNewPassword.Focus();
                valid = false;
            }

            return valid;
        }

        void BtnChangeClick(object sender, RoutedEventArgs e)
        {
            // The button stays disabled for the whole validate-and-call sequence, so one click
            // starts one attempt.
            BtnChange.IsEnabled = false;
            if (DoValidateForm())
            {
                var newPassword = PbNewPassword.Password;
                // The user name comes from the stored account settings, not from anything typed
                // into this dialog.
                var result = ApplicationManager.Proxy.RemoteService.TryChangePassword(RemoteServiceSettings.Settings.Account.UserName, PbPassword.Password, newPassword);

                switch (result)
                {
                    // A failed change uses the sign-in failure text and puts the focus back on the
                    // current-password box for a retry.
                    case ChangePasswordResult.Failed:
                        MessageDialogs.ShowInformationMessage(ResourceStrings.GetString("SIGN_IN_FAILED"), true);
                        PbPassword.Focus();
                        break;

                    case ChangePasswordResult.NoConnection:
                        MessageDialogs.ShowInformationMessage(ResourceStrings.GetString("SIGN_IN_NOCONNECTION"), true);
                        PbPassword.Focus();
                        break;

                    case ChangePasswordResult.Success:
                    // AccountLocked takes exactly the same path as Success, so the new password is
                    // stored in both cases.
                    case ChangePasswordResult.AccountLocked:
                        PbPassword.Password = newPassword;
                        RemoteServiceSettings.Settings.Account.Password = newPassword;
                        RemoteServiceSettings.Update();

                        // The settings are saved before the communication service receives the new
                        // password and is refreshed.
                        Singleton<CommunicationService>.Instance.SetNewPassword(newPassword);
                        Singleton<CommunicationService>.Instance.RefreshService(true);
                        
                        System.Windows.Forms.MessageBox.Show(ResourceStrings.GetString("PASSWORD_CHANGED"), ResellerResources.Instance.Title,
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                        Close();
                        break;
                }
            }
            // This also runs after Close on the success path and after failed validation, whatever
            // the online status is.
            BtnChange.IsEnabled = true;
        }

        /// <summary>
        /// Cancel clears only the new and confirm boxes; the current-password box keeps its content
        /// until the window closes.
        /// </summary>
        void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            PbNewPassword.Password = string.Empty;
            PbConfirmPassword.Password = string.Empty;
            Close();
        }
        #endregion


        #region public properties
        public string TitleText { get; set; }
        public string LblUserNameText { get; set; }
        public string LblCurrentPasswordText { get; set; }
        public string LblNewPasswordText { get; set; }
        public string LblConfirmPasswordText { get; set; }
        public string BtnChangeText { get; set; }
        public string BtnCancelText { get; set; }
        public string LblChangePasswordText { get; set; }
        #endregion
    }
}
