/*
 * Holds only the application version for the help command, in an auto-property rather than the
 * base indexer; validation accepts any value.
 */
using GarneVio.ConsoleHelper.Base;

namespace GarneVio.ConsoleHelper.Commands.Help
{
    public class HelpParameters : CommandParameters, IVerifier
    {
        public HelpParameters(string appVersion)
        {
            AppVersion = appVersion;
        }

        #region Implementation of ICommandParameters

        public string AppVersion { get; private set; }

        #endregion
        #region IVerifier Members

        public void Validate()
        {
        }

        #endregion
    }
}
