using System;
using System.Xml.Serialization;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.DomainObjects;
using GarneVio.DomainObjects.Resources;
using GarneVio.KnownObjects.Framework;
using GarneVio.Entities.Settings;
using GarneVio.Plugins.MAPI;

namespace GarneVio.Business.ResourceModel
{
    [Serializable]
    public class ClientSQLDatabases : Resources
    {
        private ForceFullBackupType forceBackupType = ForceFullBackupType.Never;

        public ClientSQLDatabase this[int index]
        {
            get
            {
                return (ClientSQLDatabase)base[index];
            }
        }

        public new ClientSQLDatabase this[string name]
        {
            get
            {
                return (ClientSQLDatabase)base[name];
            }
        }

        public ForceFullBackupType ForceBackupType
        {
            get { return forceBackupType; }
            set { forceBackupType = value; }
        }

        public ClientSQLDatabases()
        { }

        public ClientSQLDatabase Add(ClientSQLDatabase database)
        {
            if (FindSQLDatabase(database.Name) == null)
            {
                base.Add(database);
            }
            return database;
        }

        public ClientSQLDatabase Add(string databaseName)
        {
            string sqlServer = null;
            string[] pathParts = databaseName.Split('\\');

            if (pathParts.Length > 2)
            {
                sqlServer = pathParts[2];
            }

            ClientSQLDatabase database = FindSQLDatabase(databaseName);
            if (database == null)
            {
                database = new ClientSQLDatabase(databaseName, sqlServer);
                database.ForeBackupMethod = forceBackupType;
                base.Add(database);
            }
            return database;
        }

        public bool Contain(string databaseName)
        {
            return (FindSQLDatabase(databaseName) != null);
        }

        public ClientSQLDatabase FindSQLDatabase(string name)
        {
            ClientSQLDatabase result = null;
            foreach (ClientSQLDatabase clientResource in this)
            {
                if (clientResource.Name == name)
                {
                    result = clientResource;
                }
            }
            return result;
        }

        public void Add(SqlResourceDo sqlResourceDo)
        {
            Add(new ClientSQLDatabase(sqlResourceDo));
        }
    }
}
