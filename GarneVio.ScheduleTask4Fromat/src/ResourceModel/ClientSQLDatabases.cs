/*
 * Serializable collection of SQL database resources with name lookups, plus a full-backup setting
 * that each database created by name inherits.
 */
using System;
using GarneVio.ScheduleTask4Fromat.Code;

namespace GarneVio.ScheduleTask4Fromat.ResourceModel
{
	/// <summary>
	/// Summary description for ClientSQLDatabases.
	/// </summary>
	[Serializable]
	public class ClientSQLDatabases : Resources
	{		
		/// <summary>
		/// Copied only into databases created by Add(string). Changing it later leaves existing
		/// entries as they are.
		/// </summary>
		private ForceFullBackupType _foreBackupType = ForceFullBackupType.Auto;
		
		public ClientSQLDatabases() : base()
		{
		}

		public ClientSQLDatabase Add(ClientSQLDatabase database)
		{
			// A duplicate name is not added, but the passed object is still returned instead of
			// the stored one.
			if (FindSQLDatabase(database.Name) == null)
				base.Add(database);
			return database;
		}

		public ClientSQLDatabase Add(string databaseName)
		{
			string sqlServer = null;
			// The third backslash-separated part becomes the server; e.g. a\b\SRV\db gives SRV.
			// With two parts or fewer, the server is null.
			string[] pathParts = databaseName.Split('\\');
			if (pathParts.Length > 2)
				sqlServer = pathParts[2];
			ClientSQLDatabase resultDb = FindSQLDatabase(databaseName);
			if (resultDb == null)
			{
				resultDb = new ClientSQLDatabase(databaseName,sqlServer);
				resultDb.ForeBackupMethod = _foreBackupType;
				base.Add(resultDb);
			}
			return resultDb;
		}


		public new ClientSQLDatabase this[Int32 index]
		{
			get
			{
				return (ClientSQLDatabase) base[index];
			}
		}

        public new ClientSQLDatabase this[string name]
		{
			get
			{
				return (ClientSQLDatabase) base[name];
			}
		}

		public bool Contain(string databaseName)
		{
			return FindSQLDatabase(databaseName) != null;
		}

		public ForceFullBackupType ForeBackupMethod
		{
			get
			{ 
				return _foreBackupType;
			}
			set
			{
				_foreBackupType = value;
			}
		}

		public ClientSQLDatabase FindSQLDatabase(string name)
		{
			ClientSQLDatabase resultDb = null;
			// Scans every entry; if names repeat, the last match wins.
			foreach (ClientSQLDatabase database in this)
				if (database.Name == name) 
					resultDb = database;
			return resultDb;
		}
	}
}
