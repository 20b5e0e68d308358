/*
 * Register texts: a success message and field names equal to those in SigninConstants, plus
 * SecretKeyReminder, which has no sign-in counterpart.
 */
namespace GarneVio.ConsoleHelper.Commands.Register
{
    public static class RegisterConstants
    {
        public const string SuccessfulRegisterCommandResult = "Register completed successfully";

        public const string Login = "Login";

        public const string Password = "Password";

        public const string Server = "Server";

        public const string Key = "Key";

        public const string SecretKeyReminder = "SecretKeyReminder";
    }
}
