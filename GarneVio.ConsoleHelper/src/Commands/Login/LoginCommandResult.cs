/*
 * Result of the login command: wraps an optional exception and supplies
 * LoginConstants.SuccessfulLoginCommandResult as its success message.
 */
using System;
using GarneVio.ConsoleHelper.Base;


namespace GarneVio.ConsoleHelper.Commands.Login
{
    public class LoginCommandResult : CommandResult
    {
        public LoginCommandResult(Exception e)
			: base( e ) {
        }

        protected override string SuccessulMessage
        {
            get { return LoginConstants.SuccessfulLoginCommandResult; }
        }
    }
}
