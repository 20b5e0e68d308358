/*
 * Registers an account. It points the service settings at the given server and fetches the
 * account. Only when the account has no encryption key yet does it check the key length, store the
 * key reminder remotely, and then store the key and credentials while the service is stopped.
 * Every failure caught in the try is folded into a RegisterCommandResult, and exceptions with no
 * preset exit code are reported as a generic unknown error with a null exit code.
 */
namespace GarneVio.ConsoleHelper.Commands.Register
{
    using System;

    using GarneVio.Business.Common;
    using GarneVio.ConsoleHelper.Base;
    using GarneVio.Entities.Settings;
    using GarneVio.KnownObjects.Framework;
    using GarneVio.Business.Backuper.Common;
    using GarneVio.GarneVioWebService.GarneVioServiceReference;
    using GarneVio.Service.Communication;

    public class RegisterCommand : AbstractCommand
    {
        #region Methods of executing the command

        protected override ICommandResult DoExecute()
        {
            Exception error = null;
            int? exitCode = null;
            // The cast sits outside the try, so parameters of another type throw out of DoExecute
            // instead of becoming a result.
            RegisterParameters parameters =
                (RegisterParameters)this.CommandParameters;

            try
            {
                ServiceSettingsEngine.Instance.Settings.WebReference = Helper.GetServiceReferense(parameters.Server);

                // Trying to connect to webserver
                AccountInfo account = BackupHelper.GetAccountInfo();
                if (account.hasEncryptionKey == false)
                {
                    // Accepts 6 to 20 characters: a 5-character key gets
                    // EncryptionKeyLenIncorrect, and a 20-character key passes. The check runs
                    // before anything is stored. Execute has already run Validate, so Key has
                    // passed Helper.IsContainsData.
                    if (parameters.Key.Length < 6 || parameters.Key.Length > 20)
                    {
                        exitCode = (int)ConsoleHelper.ExitCodes.EncryptionKeyLenIncorrect;
                        throw new Exception("Your Encryption Key needs to be minimum 6 and maximum 20 characters long!");
                    }

                    if (SecretKeyService.StoreSecretKeyReminder(parameters.SecretKeyReminder, CommunicationService.Service) == false)
                    {
                        // No exit code is set, so this becomes the unknown error result.
                        throw new Exception();
                    }

                    Helper.ChangeSettingsWithServiceStopped(() =>
                    {
                        SecretKeyService.StoreSecretKey(parameters.Key);

                        ServiceSettingsEngine.Instance.Settings.Account.SecretKey = parameters.Key;
                        ServiceSettingsEngine.Instance.Settings.Account.UserName = parameters.Login;
                        ServiceSettingsEngine.Instance.Settings.Account.Password = parameters.Password;
                    });
                }
                else
                {
                    exitCode = (int)ConsoleHelper.ExitCodes.AccountAlreadyRegister;
                    throw new Exception("An account has been already registered");
                }
            }
            catch (Exception e)
            {
                error = e;

                // Only failures that set exitCode keep their own message.
                if (exitCode == null)
                    error = new Exception("The Unknown Error");
            }

            return new RegisterCommandResult(error, exitCode);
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
