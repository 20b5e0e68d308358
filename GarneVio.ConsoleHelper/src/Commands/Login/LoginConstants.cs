/*
 * Parameter keys for LoginParameters and the service error codes that LoginCommand searches
 * exception messages for; the private constructor keeps the class from being instantiated.
 */
namespace GarneVio.ConsoleHelper.Commands.Login
{
    public class LoginConstants
    {
		public const string SuccessfulLoginCommandResult = "";
		public const string Login = "Login";
		public const string Password = "Password";
		public const string Server = "Server";
        public const string ErrorCode = "BAWS015002";
		public const string ErrorCodeInactiveAccount = "BAWS015006";

        // declares a parameterless constructor
        // with private scope
        private LoginConstants()
        {
        }
    }
}
