/*
 * Connection settings for a SQL Server: name, user, password marked with the account's storage
 * key, integrated security, a checked flag, and local node or Windows cluster.
 */
using System;
using GarneVio.Reflection.Serialization;

namespace GarneVio.Entities.Settings
{
    public enum SqlServerType
    {
        LocalNode,
        WindowsCluster
    }

    [Serializable]
    public class SqlServerSettings
    {
        public string SqlServer;
        public string SqlUser;
        [MemberStorage(SecurityKey = Account.StorageKey)]
        public string SqlPassword;
        public bool UseIntegratedSecurity;
        public bool IsChecked;
        public SqlServerType Type;

        public SqlServerSettings()
        {
        }

        public SqlServerSettings(string sqlServer)
        {
            SqlServer = sqlServer;
        }

        /// <summary>
        /// ServerName and Hostname both return SqlServer unchanged; for a cluster it is whatever
        /// name was stored there.
        /// </summary>
        public string ServerName
        {
            get { return SqlServer; }
        }

        public string Hostname
        {
            get { return SqlServer; }
        }
    }
}
