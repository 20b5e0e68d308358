namespace GarneVio.Plugins.SQLServer
{
    #region SQLServerConfig

	/// <summary>
    /// Configures how the running of the SQLServerBackend works
    /// </summary>
    public class SQLServerConfig : PluginConfig
    {
        /// <summary>
        /// Consturctor
        /// </summary>
        public SQLServerConfig()
        {
        }

        /// <summary>
        /// IP address or hostname for the server
        /// </summary>
        public string ServerName
        {
            get;
            set;
        }

        /// <summary>
        /// Hostname of server
        /// </summary>
        public string HostName
        {
            get;
            set;
        }


        /// <summary>
        /// username for SQL server
        /// </summary>
        public string UserName
        {
            get;
            set;
        }

        /// <summary>
        /// password for SQL server
        /// </summary>
        public string UserPass
        {
            get;
            set;
        }

        /// <summary>
        /// Flag to use Integrated Security
        /// </summary>
        /// <remarks>If true, SQL Server is configured to use Integrated Security: use a Trusted Connection.  If false, use the UserName and UserPass for a standard connection</remarks>
        public bool UseIntegratedSecurity
        {
            get;
            set;
        }
    }
    #endregion
}
