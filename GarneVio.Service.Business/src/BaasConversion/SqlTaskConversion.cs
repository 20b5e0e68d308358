namespace GarneVio.Service.Business.BaasConversion
{
    using GarneVio.Service.Business.BaasConversion.JsonObjects;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Sql task conversion
    /// </summary>
    public class SqlTaskConversion
    {
        /// <summary>
        /// Gets or sets the baas client
        /// </summary>
        private BaasClient BaasClient { get; set; }

        /// <summary>
        /// Resource list
        /// </summary>
        private readonly List<DatumV4> resources = new List<DatumV4>();

        /// <summary>
        /// SQL servers
        /// </summary>
        private readonly List<string> sqlServers = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlTaskConversion"/> class.
        /// </summary>
        /// <param name="baasClient">Baas client</param>
        public SqlTaskConversion(BaasClient baasClient)
        {
            this.BaasClient = baasClient;
        }

        /// <summary>
        /// Add resource to the task
        /// </summary>
        /// <param name="computerName">Computer name</param>
        /// <param name="sqlInstance">SQL instance</param>
        /// <param name="databaseName">Database name</param>
        public void AddResource(string computerName, string sqlInstance, string databaseName = null)
        {
            var datum = this.BaasClient.GetResourcesWithPluginsWithRetry(computerName);
            var element = FindResource(datum.Data, sqlInstance, databaseName);
            if (!sqlServers.Contains(sqlInstance))
            {
                sqlServers.Add(sqlInstance);                
            }

            resources.Add(element);
        }
        /// <summary>
        /// Send source to the server
        /// </summary>
        /// <param name="planId">Plan id</param>
        public void SetSource(string planId)
        {
            if (resources.Count == 0)
            {
                throw new ApplicationException("Resource count is zero please add resource using Add method");
            }

            this.BaasClient.SetPlanSource(planId, "mssql", resources.Select(element => element.Id).ToArray());
        }

        /// <summary>
        /// Set sql credentials
        /// </summary>
        /// <param name="computerName">Computer name</param>
        /// <param name="sqlInstance">SQL instance</param>
        /// <param name="username">Username to authenticate</param>
        /// <param name="password">Password to authenticate</param>
        public void AddSqlCredentials(string computerName, string sqlInstance, string username, string password)
        {
            var datum = this.BaasClient.GetResourcesWithPluginsWithRetry(computerName);
            var element = FindResource(datum.Data, sqlInstance);
            this.BaasClient.SetCredentials(element.Id, sqlInstance, username, password);
        }

        private static DatumV4 FindResource(DatumV4[] datumList, string sqlInstance, string databaseName = null)
        {
            var parentDatum = datumList.FirstOrDefault(datum => datum.Title.Equals(sqlInstance, StringComparison.OrdinalIgnoreCase));
            if (parentDatum == null)
            {
                throw new ApplicationException(string.Format("Failed to find parent datum. Instance {0}. DatabaseName {1}", sqlInstance, databaseName));
            }

            DatumV4 element;
            if (databaseName == null)
            {
                element = parentDatum;
            }
            else
            {
                var systemDatabases = new[] { "master", "msdb", "model", "tempdb" };
                if (systemDatabases.Contains(databaseName))
                {
                    databaseName = "System Databases";
                }

                element = datumList.FirstOrDefault(datumV4 => parentDatum.Id == datumV4.ParentId && datumV4.Title == databaseName);
                if (element == null)
                {
                    throw new ApplicationException(string.Format("Failed to find datum. Instance {0}. DatabaseName {1}", sqlInstance, databaseName));
                }
            }

            return element;
        }
    }
}
