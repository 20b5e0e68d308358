/*
 * Holds the settings of a SQL database backup task: the selected databases and a force-full-backup
 * method stored on each database resource. Reading the SqlPluginTaskDo property rebuilds the DO's
 * SqlResources from the working SqlDatabases collection, and assigning it rebuilds SqlDatabases
 * from the DO. Set and Get work with these through JSON, keyed by PluginPropertyConstants.
 */
namespace GarneVio.Business.BackupPluginTasks.Sql
{
    using GarneVio.Business.ResourceModel;
    using GarneVio.DomainObjects;
    using GarneVio.DomainObjects.SchedultTasks;
    using System;
    using System.Linq;

    [Serializable]
    public class SqlPluginTask : AbstractPluginTask
    {
        private SqlPluginTaskDo sqlPluginTaskDo = new SqlPluginTaskDo();

        /// <summary>
        /// SqlDatabases must exist before the SqlPluginTaskDo setter runs, because that setter
        /// clears it first.
        /// </summary>
        public SqlPluginTask()
        {
            this.SqlDatabases = new ClientSQLDatabases();
        }

        /// <summary>
        /// These go through the SqlPluginTaskDo getter, so each read or write also rebuilds
        /// SqlResources.
        /// </summary>
        public sealed override string Description
        {
            get { return this.SqlPluginTaskDo.Description; }
            set { this.SqlPluginTaskDo.Description = value; }
        }
        public sealed override string PluginId
        {
            get { return this.SqlPluginTaskDo.PluginId; }
            set { this.SqlPluginTaskDo.PluginId = value; }
        }
        public sealed override string VendorName
        {
            get { return this.SqlPluginTaskDo.VendorName; }
            set { this.SqlPluginTaskDo.VendorName = value; }
        }

        protected ClientSQLDatabases SqlDatabases { get; set; }

        public SqlPluginTaskDo SqlPluginTaskDo
        {
            get
            {
                // SqlResources is cleared and refilled on every read. Only ClientSQLDatabase
                // entries contribute, and any other entry is skipped.
                this.sqlPluginTaskDo.SqlResources.Clear();
 
                foreach (var resource in this.SqlDatabases)
                {
                    var sqlResource = resource as ClientSQLDatabase;
                    if (sqlResource != null)
                    {
                        this.sqlPluginTaskDo.SqlResources.Add(sqlResource.SqlResourceDo);
                    }
                }

                return this.sqlPluginTaskDo;
            }
            set 
            {
                // The old databases are cleared before the new DO's resources are added, so
                // nothing from the previous DO remains.
                this.SqlDatabases.Clear();

                this.sqlPluginTaskDo = value;
                foreach (var sqlResource in this.sqlPluginTaskDo.SqlResources)
                {
                    this.SqlDatabases.Add(sqlResource);
                }
            }
        }

        /// <summary>
        /// SqlDatabases appends one database named by a JSON string. ForceFullBackupMethod writes
        /// the same method onto each current resource, so with no databases it has no effect.
        /// Unknown keys are ignored.
        /// </summary>
        public override void Set(string type, string jsonObject)
        {
            switch (type)
            {
                case PluginPropertyConstants.SqlDatabases:
                    this.SqlDatabases.Add(this.DeserializeObject<string>(jsonObject));
                    break;

                case PluginPropertyConstants.ForceFullBackupMethod:
                    var backupType = this.DeserializeObject<ForceFullBackupType>(jsonObject);
                    foreach (var sql in this.SqlPluginTaskDo.SqlResources)
                    {
                        sql.ForceBackupMethod = backupType;
                    }
                    break;
            }
        }

        public override string Get(string type)
        {
            switch (type)
            {
                case PluginPropertyConstants.SqlDatabases:
                    return this.SerializeObject(this.SqlDatabases);

                // Reports the first resource's method, or Always when there are no databases.
                case PluginPropertyConstants.ForceFullBackupMethod:
                    ForceFullBackupType result = ForceFullBackupType.Always;
                    
                    if (this.SqlPluginTaskDo.SqlResources.Any())
                    {
                        result = this.SqlPluginTaskDo.SqlResources.First().ForceBackupMethod;
                    }
                    
                    return this.SerializeObject(result );
            }

            return null;
        }

        public override void ClearResources()
        {
            this.SqlDatabases.Clear();
        }

        /// <summary>
        /// No actions are handled; every functionName is ignored.
        /// </summary>
        public override void Execute(string functionName, string jsonObject)
        {
        }

        public override bool HasResources()
        {
            return this.SqlDatabases.Count > 0;
        }

        public override AbstractPluginTaskDo GetPluginTaskDo()
        {
            return this.SqlPluginTaskDo;
        }

        /// <summary>
        /// Any other DO type is ignored.
        /// </summary>
        public override void SetPluginTaskDo(AbstractPluginTaskDo pluginTaskDo)
        {
            if (pluginTaskDo is SqlPluginTaskDo)
            {
                this.SqlPluginTaskDo = (SqlPluginTaskDo)pluginTaskDo;
            }
        }
    }
}
