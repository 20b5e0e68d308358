/*
 * Stores the login, password and server under LoginConstants keys in the base indexer and reads
 * them back as strings.
 */
using GarneVio.ConsoleHelper.Base;
using GarneVio.ConsoleHelper.Exceptions;


namespace GarneVio.ConsoleHelper.Commands.Login
{
    public class LoginParameters : CommandParameters, IVerifier
    {
        public LoginParameters(string login, string password, string server)
        {
            this[LoginConstants.Login] = login;
            this[LoginConstants.Password] = password;
            this[LoginConstants.Server] = server;
        }

        public string Login
        {
            get { return this[LoginConstants.Login] as string; }
        }

        public string Password
        {
            get { return this[LoginConstants.Password] as string; }
        }

        public string Server
        {
            get { return this[LoginConstants.Server] as string; }
        }


        /// <summary>
        /// Checks the fields in order and throws VerifyException naming the command-line switch of
        /// the first field for which Helper.IsContainsData reports no data, so when login and
        /// password are both missing only /LOGIN is reported.
        /// </summary>
        public void Validate()
        {
            if (!Helper.IsContainsData(Login))
            {
                throw new
                    VerifyException("/LOGIN");
            }
            if (!Helper.IsContainsData(Password))
            {
                throw new
                    VerifyException("/PASS");
            }
            if (!Helper.IsContainsData(Server))
            {
                throw new
                    VerifyException("/SERVER");
            }
        }
    }
}
