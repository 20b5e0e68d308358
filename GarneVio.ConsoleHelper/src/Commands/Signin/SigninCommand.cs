/*
 * Signs in to an account already registered on the server. It sets the service web reference from
 * the given server and fetches the account. When the account has an encryption key, it checks the
 * key length, then, with the service stopped, writes the key and credentials into the settings and
 * validates the key against the server. A key mismatch maps to VerificationFailsException with a
 * fixed message, and other failures with no preset exit code become a generic unknown error.
 */
namespace GarneVio.ConsoleHelper.Commands.Signin
{
    using Business.Common;
    using Entities.Settings;
    using GarneVio.ConsoleHelper.Base;
    using KnownObjects.Framework;
    using GarneVio.Business.Backuper.Common;
    using GarneVio.GarneVioWebService.GarneVioServiceReference;
    using GarneVio.Business.Backuper;
    using GarneVio.Service.Communication;
    using GarneVio.KnownObjects;
    using System;

    public class SigninCommand : AbstractCommand
    {
        #region Methods of executing the command

        protected override ICommandResult DoExecute()
        {
            Exception error = null;
            int? exitCode = null;
            SigninParameters parameters =
                (SigninParameters)this.CommandParameters;

            try
            {
                ServiceSettingsEngine.Instance.Settings.WebReference = Helper.GetServiceReferense(parameters.Server);

                // Trying to connect to webserver
                AccountInfo account = GarneVio.Business.Backuper.Common.BackupHelper.GetAccountInfo();
                // The opposite of the register branch: sign-in needs a key already stored on the
                // account, otherwise the result carries AccountIsNotRegisterYet.
                if (account.hasEncryptionKey == true)
                {
                    // The same 6 to 20 character rule as register: 5 characters fail and 20 pass.
                    if (parameters.Key.Length < 6 || parameters.Key.Length > 20)
                    {
                        exitCode = (int)ConsoleHelper.ExitCodes.EncryptionKeyLenIncorrect;
                        throw new Exception("Your Encryption Key needs to be minimum 6 and maximum 20 characters long!");
                    }

                    // The key and credentials are written before ValidateEncryptionKey, which
                    // receives only the service and the Signin log action.
                    Helper.ChangeSettingsWithServiceStopped(() =>
                    {
                        ServiceSettingsEngine.Instance.Settings.Account.SecretKey = parameters.Key;
                        ServiceSettingsEngine.Instance.Settings.Account.UserName = parameters.Login;
                        ServiceSettingsEngine.Instance.Settings.Account.Password = parameters.Password;
                        GarneVio.Business.Backuper.BackupHelper.ValidateEncryptionKey(CommunicationService.Service, LogAction.Signin);
                    });
                }
                else
                {
                    exitCode = (int)ConsoleHelper.ExitCodes.AccountIsNotRegisterYet;
                    throw new Exception("Account is not registered yet. Please use command register first!");
                }
            }
            catch (NotVerifiedEncryptionKeyException)
            {
                error = new NotVerifiedEncryptionKeyException("Encryption Key does not match the key that was posted previously");
                exitCode = (int)ConsoleHelper.ExitCodes.VerificationFailsException;
            }
            catch (Exception e)
            {
                error = e;

                // Exceptions thrown before any exit code was chosen, such as one from
                // GetAccountInfo, report only this generic message.
                if (exitCode == null)
                    error = new Exception("The Unknown Error");
            }

            return new SigninCommandResult(error, exitCode);
        }

        protected override void VerifyParameterns()
        {
            IVerifier verifier = this.CommandParameters as IVerifier;
            if (verifier != null)
            {
                verifier.Validate();
            }
        }

        #endregion
    }
}
