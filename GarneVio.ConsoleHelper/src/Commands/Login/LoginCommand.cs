/*
 * Signs in through the communication service with the given login and password, then turns the
 * outcome into a result or an exception. A successful sign-in still fails when the account is not
 * allowed under the running Windows. A sign-in error is mapped in this order: the authentication
 * error code, the inactive-account code, a plain WebException, and anything else as
 * UriFormatException.
 */
using System;
using GarneVio.ConsoleHelper.Base;
using GarneVio.ConsoleHelper.Exceptions;
using GarneVio.Business.Backuper.Common;
using GarneVio.Business.Common;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.KnownObjects.Framework;
using GarneVio.Service.Communication;
using GarneVio.GarneVioWebService.GarneVioServiceReference;

namespace GarneVio.ConsoleHelper.Commands.Login
{
    public class LoginCommand : AbstractCommand
    {
        protected override ICommandResult DoExecute()
        {
            var param = (LoginParameters) CommandParameters;


            Exception caughtException;
            Singleton<CommunicationService>.Instance.
				TrySignIn( param.Login, param.Password, false, out caughtException, DiagnosticsService.Instance );


            if (caughtException == null)
            {
                // if we have successful login, it's also mandatory to check that account allowed for the currently installed Windows

                AccountInfo accountInfo = BackupHelper.GetAccountInfo();
                if ( !AccountValidator.IsAccountAllowedUnderCurrentWindowds( accountInfo ) )
                {
                    throw new NotSupportedOsException();
                }
            }


            // This check runs first, so a message holding both codes gives
            // AuthenticationException; this IndexOf overload compares with the current culture,
            // unlike the ordinal check below.
            if (caughtException != null 
				&& caughtException.Message.IndexOf(LoginConstants.ErrorCode) >= 0)
            {
                throw new AuthenticationException();
            }
			if ( caughtException != null
				&& caughtException.Message.IndexOf( LoginConstants.ErrorCodeInactiveAccount, StringComparison.Ordinal ) >= 0 ) {
				throw new InactiveAccountException();
			}
            // The type comparison is exact, so a subclass of WebException falls through to
            // UriFormatException, and the original message is replaced.
            if (caughtException != null
                && caughtException.GetType() == typeof(System.Net.WebException))
            {
                throw new System.Net.WebException("Unable to connect to the remote server");
            }
            if (caughtException != null)
            {
                throw new UriFormatException();
            }
            // Reached only when caughtException is null, because every non-null case throws above.
            return new LoginCommandResult(caughtException);
        }


        protected override void VerifyParameterns()
        {
            var param = CommandParameters as IVerifier;
            param.Validate();
        }

        
    }
}
