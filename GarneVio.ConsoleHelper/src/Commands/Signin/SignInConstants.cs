/*
 * Text constants for sign-in: a success message and the field names Login, Password, Server and
 * Key, with the same values as RegisterConstants.
 */
namespace GarneVio.ConsoleHelper.Commands.Signin
{
    public static class SigninConstants
    {
        public const string SuccessfulSigninCommandResult = "Signin completed successfully";

        public const string Login = "Login";

        public const string Password = "Password";

        public const string Server = "Server";

        public const string Key = "Key";
    }
}
