/*
 * Process exit codes, each a distinct int from 0 for success up to 11.
 */
namespace GarneVio.ConsoleHelper
{
    public static class ErrorCode
    {
        /// <summary>
        /// Zero is the usual success exit code for console processes; every failure code here is
        /// non-zero.
        /// </summary>
        public const int ERROR_SUCCESS = 0;
        public const int ERROR_UNKNOWN = 1;
        public const int ERROR_ALREADY_REGISTERED = 2;
        public const int ERROR_AUTHENTICATION = 3;
        public const int ERROR_VERIFY_PARAMETERS = 4;
        public const int ERROR_UNABLE_CONNECT = 5;
        public const int ERROR_ENCRIPTION_KEY_VERIFY = 6;
        public const int ERROR_ACCOUNT_NOT_REGISTERED = 7;
        public const int ERROR_ENCRIPTION_KEY_NOT_MATCH = 8;
        public const int ERROR_URI_FORMAT = 9;
        public const int ERROR_INACTIVE_ACCOUNT = 10;
        public const int ERROR_NOT_SUPPORTED_OS = 11;
    }

    public enum ExitCodes
    {
        AccountAlreadyRegister = ErrorCode.ERROR_ALREADY_REGISTERED,
        InvalidCredentialsException = ErrorCode.ERROR_AUTHENTICATION,
        CommandException = ErrorCode.ERROR_VERIFY_PARAMETERS,
        EncryptionKeyLenIncorrect = ErrorCode.ERROR_ENCRIPTION_KEY_VERIFY,
        AccountIsNotRegisterYet = ErrorCode.ERROR_ACCOUNT_NOT_REGISTERED,
        VerificationFailsException = ErrorCode.ERROR_ENCRIPTION_KEY_NOT_MATCH,
        InactiveAccountException = ErrorCode.ERROR_INACTIVE_ACCOUNT,
        NotSupportedOsException = ErrorCode.ERROR_NOT_SUPPORTED_OS
    }
}
