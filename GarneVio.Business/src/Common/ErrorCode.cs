namespace GarneVio.Business.Common
{
    /// <summary>
    /// 
    /// </summary>
    public static class ErrorCode
    {
        //Success or generic fail
        public const int ERROR_SUCCESS = 0;
        public const int ERROR_UNKNOWN = 1;

        //User Registration result
        public const int ERROR_ALREADY_REGISTERED = 2;  //account already registered

        //Authentification result
        public const int ERROR_AUTHENTICATION = 3;      //Userlogin | password incorrect

        //Verify Parameters result
        public const int ERROR_VERIFY_PARAMETERS = 4;   //Verify parameters result
        public const int ERROR_UNABLE_CONNECT = 5;      //Unable connect to CB service (name not correct or service is unable)
        public const int ERROR_ENCRIPTION_KEY_VERIFY = 6;      //generic encription error on VerifyEncrption key
        public const int ERROR_ACCOUNT_NOT_REGISTERED = 7;

        public const int ERROR_ENCRIPTION_KEY_NOT_MATCH = 8;//The current password has failed the encryption check
        public const int ERROR_URI_FORMAT = 9; // URI Format exception

        public const int ERROR_INACTIVE_ACCOUNT = 10; // SP_CONST2 - Account is inactive

        public const int ERROR_NOT_SUPPORTED_OS = 11; // CB.VSS-642 We can not back up drives on a non NTFS system.
    }

    public enum WizardStateEnum { Opened, Closed }
}
