namespace MAPI33.Helpers
{
using System.DirectoryServices;

using MAPI33.MapiErrors;
using MAPI33.MapiStructures;

    public abstract partial class ActiveDirectory
    {
        /// <summary>
        /// Discovers the name of the Primary Domain Controller for the current domain.
        /// </summary>
        /// <returns>A string containing the name of the PDC for the current domain, or null if none can be found.</returns>
        public static string PDC()
        {
            return PDC(null, null);
        }

        /// <summary>
        /// Discovers the name of any domain controller on the current domain.
        /// </summary>
        /// <returns>A string containing the name of a DC for the current domain, or null if none can be found.</returns>
        public static string AnyDC()
        {
            return AnyDC(null, null);
        }

        /// <summary>
        /// Enumerates the servers under the Exchange organization for the currently logged on user.
        /// </summary>
        /// <returns>An array of directory entries, one for each Exchange server under the organisation.</returns>
        public static DirectoryEntry[] ExchangeServers()
        {
            return ExchangeServers(null, null, null, AuthenticationTypes.None);
        }
    }

}
