/*
 * Holds the four sign-in inputs in the Hashtable under fixed keys and validates them before the
 * command runs.
 */
namespace GarneVio.ConsoleHelper.Commands.Signin
{
    using GarneVio.ConsoleHelper.Base;
    using GarneVio.ConsoleHelper.Exceptions;

    public class SigninParameters : CommandParameters, IVerifier
    {
        #region Parameters Property

        /// <summary>
        /// Properties use as string, so an absent key or a non-string value reads as null.
        /// </summary>
        public string Login
        {
            get { return this["Login"] as string; }
        }

        public string Password
        {
            get { return this["Password"] as string; }
        }

        public string Server
        {
            get { return this["Server"] as string; }
        }

        public string Key
        {
            get { return this["Key"] as string; }
        }

        #endregion

        public SigninParameters(string login, string password, string server, string key)
        {
            this["Login"] = login;
            this["Password"] = password;
            this["Server"] = server;
            this["Key"] = key;
        }

        #region IVerifier Members

        /// <summary>
        /// Throws VerifyException carrying the option name of the first field that fails
        /// Helper.IsContainsData, in the order login, password, server, key. If only Key lacks
        /// data, the exception carries "/KEY".
        /// </summary>
        public void Validate()
        {
            if (!Helper.IsContainsData(this.Login))
            {
                throw new VerifyException("/LOGIN");
            }

            if (!Helper.IsContainsData(Password))
            {
                throw new VerifyException("/PASS");
            }

            if (!Helper.IsContainsData(Server))
            {
                throw new VerifyException("/SERVER");
            }

            if (!Helper.IsContainsData(Key))
            {
                throw new VerifyException("/KEY");
            }
        }

        #endregion
    }
}
