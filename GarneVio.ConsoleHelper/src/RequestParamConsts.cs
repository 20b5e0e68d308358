/*
 * Switch texts for the command line, each in upper case with a leading slash, plus the ALL and
 * LAST values for /VERSION.
 */
namespace GarneVio.ConsoleHelper
{
    public class RequestParamConsts
    {
        /// <summary>
        /// Because these are const, their values are compiled into every caller.
        /// </summary>
        public const string PARAM_LOGIN = "/LOGIN";
        public const string PARAM_PASS = "/PASS";
        public const string PARAM_KEY = "/KEY";
        public const string PARAM_SERVER = "/SERVER";
        public const string PARAM_INPUT = "/INPUT";
        public const string PARAM_TASK = "/TASK";
        public const string PARAM_UID = "/UID";
        public const string PARAM_VERSION = "/VERSION";

        public const string PARAM_VERSION_ALL = "ALL";
        public const string PARAM_VERSION_LAST = "LAST";

        public const string BROWSE_RECURSIVE = "/R";
        public const string BROWSE_SHORT = "/S";
        public const string BROWSE_LONG = "/L";

        public const string RESTORE_DEST = "/DEST";

        /// <summary>
        /// /KEYREMINDER begins with "/KEY", so matching switches by prefix would confuse the two.
        /// </summary>
        public const string SECRET_KEY_REMINDER = "/KEYREMINDER";
    }
}
