/*
 * SQL database resource that keeps the database path in Name, together with its SQL server and
 * backup options.
 */
using System;
using GarneVio.ScheduleTask4Fromat.Code;

namespace GarneVio.ScheduleTask4Fromat.ResourceModel
{
	/// <summary>
	/// Summary description for ClientSQLDatabase.
	/// </summary>
	[Serializable]
	public class ClientSQLDatabase : Resource
	{
		private string sqlServer = "";
		/// <summary>
		/// A public field rather than a property; it defaults to false.
		/// </summary>
		public bool CreateCopy = false;
		/// <summary>
		/// Starts at ForceFullBackupType.Auto until ForeBackupMethod is set.
		/// </summary>
		private ForceFullBackupType _foreBackupType = ForceFullBackupType.Auto;

		public ClientSQLDatabase()
		{
		}

		public ClientSQLDatabase(string path,string sqlServer)
		{
			Name = path;
			this.sqlServer = sqlServer;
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

		public string SqlServer
		{
			get
			{
				return sqlServer;
			}
			set
			{
				sqlServer = value;
			}
		}
	}
}
