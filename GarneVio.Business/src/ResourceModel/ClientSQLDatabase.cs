/*
 * A SQL Server database selected for backup. Its server name, copy flag and forced backup method
 * all live in the SqlResourceDo it exposes.
 */
using System;
using System.Xml.Serialization;
using GarneVio.DomainObjects;
using GarneVio.DomainObjects.Resources;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.KnownObjects.Framework;
using GarneVio.Entities.Settings;
using GarneVio.Plugins.MAPI;

namespace GarneVio.Business.ResourceModel
{
    [Serializable]
    public class ClientSQLDatabase : Resource
    {
        public override ResourceDo GetResourceDo()
        {
            return SqlResourceDo;
        }

        /// <summary>
        /// Public and replaceable. The properties below read and write whichever object this field
        /// holds when they run.
        /// </summary>
        public SqlResourceDo SqlResourceDo = new SqlResourceDo();

        public ClientSQLDatabase()
        { }

        public ForceFullBackupType ForeBackupMethod
        {
            get { return SqlResourceDo.ForceBackupMethod; }
            set { SqlResourceDo.ForceBackupMethod = value; }
        }

        public string SqlServer
        {
            get { return SqlResourceDo.SqlServer; }
            set { SqlResourceDo.SqlServer = value; }
        }

        public bool CreateCopy
        {
            get { return SqlResourceDo.CreateCopy; }
            set { SqlResourceDo.CreateCopy = value; }
        }

        /// <summary>
        /// Adopts the caller's object instead of copying it, so both share later changes. Name is
        /// not set from it.
        /// </summary>
        public ClientSQLDatabase(SqlResourceDo sqlResourceDo)
        {
            SqlResourceDo = sqlResourceDo;
        }

        public ClientSQLDatabase(string path, string sqlServer)
        {
            Name = path;
            SqlServer = sqlServer;
        }
    }
}
