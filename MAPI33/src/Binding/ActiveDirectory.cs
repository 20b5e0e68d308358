// Binding layer of MAPI33: directory look-ups of the Active Directory helper.
using System.DirectoryServices;
using System.Linq;

namespace MAPI33.Helpers
{
    public abstract partial class ActiveDirectory
    {
        static DirectoryEntry Entry(string server, string dn, string user, string password, AuthenticationTypes auth = AuthenticationTypes.None)
        {
            return new DirectoryEntry("LDAP://" + (server == null ? "" : server + "/") + dn, user, password, auth);
        }

        public static string AnyDC(string user, string password)
        {
            using (var root = Entry(null, "RootDSE", user, password)) return (string)root.Properties["dnsHostName"].Value;
        }

        public static string PDC(string user, string password)
        {
            // Three binds in turn: RootDSE names the domain, the domain's fSMORoleOwner names the
            // role owner's settings object, and that object's parent holds the host name.
            using (var root = Entry(null, "RootDSE", user, password))
            using (var domain = Entry(null, (string)root.Properties["defaultNamingContext"].Value, user, password))
            using (var owner = Entry(null, (string)domain.Properties["fSMORoleOwner"].Value, user, password))
                return (string)owner.Parent.Properties["dnsHostName"].Value;
        }

        public static DirectoryEntry[] ExchangeServers(string server, string user, string password, AuthenticationTypes auth)
        {
            // Searches the configuration partition read from the chosen server's RootDSE. Each
            // result becomes its own DirectoryEntry, which the caller must dispose.
            using (var root = Entry(server, "RootDSE", user, password, auth))
            using (var searcher = new DirectorySearcher(Entry(server, (string)root.Properties["configurationNamingContext"].Value, user, password, auth), "(objectCategory=msExchExchangeServer)"))
                return searcher.FindAll().Cast<SearchResult>().Select(r => r.GetDirectoryEntry()).ToArray();
        }
    }
}
