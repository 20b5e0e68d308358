using System;
using System.Runtime;
using System.Collections;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
namespace GarneVio.Plugins.SQLServer
{
	/// <summary>
	/// Summary description for SQLServerDatabase.
	/// </summary>
	[Serializable]
	public class SQLServerDatabase : PluginBackupItem
	{
		//database properties, also represented in GUI 
		public Exception error;
        private String name = null;
        private String restoreName = null;
		private long size = 0;
		private String server = null;
		private String tempLocation = null;
		private String tempFile;

		private bool doBackup = false;
		private bool doRestore = false;
		private bool differential = false;
		private bool recovery;
		private String description = null;
		private bool doMove = false;
		private Hashtable dbFilesFromToNames;

		//other object properties
		[NonSerialized] private SqlCommand backupCommand;
		[NonSerialized] private SqlCommand restoreCommand;
		[NonSerialized] private SqlCommand restoreFileListOnlyCommand;
		[NonSerialized] private SqlCommand restoreHeadersOnlyCommand;
		[NonSerialized] private SqlCommand restoreLabelOnlyCommand;
		[NonSerialized] private SqlCommand restoreVerifyOnlyCommand;

		public SQLServerDatabase()
		{
			DoBackup=false;
			DoRestore=false;
			this.differential = false;
			this.recovery = true;
			this.description = null;
			DbFilesFromToNames=new Hashtable();
		}

		public SQLServerDatabase(String dbName)
		{
			Name=dbName;
			DoBackup=false;
			DoRestore=false;
			this.differential = false;
			this.recovery = true;
			this.description = null;
			DbFilesFromToNames=new Hashtable();
		}

		#region properties

        /// <summary>
        /// Database name
        /// </summary>
        public String Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// Database name to restore
        /// </summary>
        /// <remarks>Set the name of the database when restoring.  This helps alter the logs and files for the database (namely for "tempdb" and "model")</remarks>
        public String RestoreName
        {
            get { return this.restoreName; }
            set { this.restoreName = value; }
        }
        
        /// <summary>
		/// Database size
		/// </summary>
		public long Size
		{
			get {
				return this.size;
			}
			set {
				this.size = value;
			}
		}

        /// <summary>
        /// Name of the server from which we're doing the backup
        /// </summary>
        public String Server
        {
            get
            {
                return this.server;
            }
            set
            {
                this.server = value;
            }
        }

        /// <summary>
        /// Location of the temp db file
        /// </summary>
        public String TempLocation
        {
            get
            {
                if (tempLocation == null)
                {
                    string serverAndInstance = Server;


                    if (serverAndInstance.StartsWith(@".\"))
                    {
                        serverAndInstance = @".\" + serverAndInstance.Substring(2).Replace("\\", "_");
                    }
                    else
                    {
                        serverAndInstance = serverAndInstance.Replace("\\", "_");
                    }

					this.tempLocation = Client.Shared.SystemCore.Win32.Win32Helper.MapPath(
						this.TempDirectoryBase, 
						serverAndInstance,
						Name);
										
					if (!Directory.Exists(this.tempLocation))
					{
						Directory.CreateDirectory(this.tempLocation);
					}
                }
                return this.tempLocation;
            }
            set { this.tempLocation = value; }
        }

        /// <summary>
        /// Gets and sets the temporary file used in the backup/restore
        /// </summary>
        public String TempFile
        {
            get
            {
                return this.tempFile;
            }
            set
            {
                this.tempFile = value;
            }
        }

		/// <summary>
		/// true if doing a backup
		/// </summary>
		public bool DoBackup
		{
			get
			{
				return this.doBackup;
			}
			set
			{
				if(!IsBackupable)
				{
					this.doBackup = false;
					return;
				}
				this.doBackup = value;
			}
		}

		/// <summary>
		/// true if doing a restore
		/// </summary>
		public bool DoRestore
		{
			get
			{
				return this.doRestore;
			}
			set
			{
				this.doRestore=value;
				if(this.Name!=null && this.Name.Equals("tempdb")) this.doRestore=false;			
			}
		}

        /// <summary>
        /// Test to see if the Databse is backupable and resotreable
        /// </summary>
        /// <remarks>No, we can NOT backup tempdb because a new one is created when the server is started</remarks>
        public override bool IsBackupable
        {
            get {
                if(this.Name==null) return true;
                if(this.Name.Equals("tempdb")) return false;
                return true;
            }
        }

		/// <summary>
		/// the name of the file when the files are zipped up
		/// </summary>
		/// <returns></returns> 
		public override String ZipFileName
		{
			get
			{
				return Path.Combine(this.TempLocation,this.Name);
			}
		}

        /// <summary>
        /// Gets and sets the BackupMethod for this database
        /// </summary>
        /// <remarks>Checks to see if the method is DIFFERENTIAL or INCREMENTAL.  If so, then the overall
        /// BackupMethod is set to either of those, depending on what at present the Differential flag is set to.</remarks>
        public override GarneVio.Plugins.Enums.PluginBackupMethod BackupMethod
        {
            get
            {
                return base.BackupMethod;
            }
            set
            {
                base.BackupMethod = value;
                if (value == GarneVio.Plugins.Enums.PluginBackupMethod.DIFFERENTIAL || value == GarneVio.Plugins.Enums.PluginBackupMethod.INCREMENTAL)
                {
                    this.Differential = true;
                    base.BackupMethod = (this.Differential == true ? value : GarneVio.Plugins.Enums.PluginBackupMethod.FULL);
                }
            }
        }

        /// <summary>
        /// Gets and sets the Differential flag
        /// </summary>
        /// <remarks>Setting the flag to true will set the BackupMethod to INCREMENTAL or DIFFERENTIAL, depending on what's enabled in the setting.</remarks>
		public bool Differential
		{
			get
			{
				return this.differential;
			}
			set
			{
				this.differential=value;
				if(this.Name!=null && this.Name.Equals("master")) this.differential=false;
				if(this.Name!=null && this.Name.Equals("msdb")) this.differential=false;
			}
		}

		/// <summary>
		/// Gets and sets the Recovery flag
		/// </summary>
        /// <remarks>If set to true, the recovery flag will stop recovery.  Not always wanted, so manually set this flag as needed</remarks> 
		public bool Recovery
		{
			get
			{
				return this.recovery;
			}
			set
			{
				this.recovery=value;
			}
		}

		/// <summary>
		/// Gets and sets the description
		/// </summary>
		public String Description
		{
			get
			{
				return this.description;
			}
			set
			{
				this.description=value;
			}
		}

		/// <summary>
		/// Determines if each file for the database will be moved to it's own path
		/// </summary>
		public bool DoMove
		{
			get
			{
				return this.doMove;
			}
			set
			{
				this.doMove=value;
			}
		}

		/// <summary>
		/// Collection of Hashtables, containing the DbFiles and the DbNames for a given Database
		/// </summary>
		public Hashtable DbFilesFromToNames
		{
			get
			{
				return this.dbFilesFromToNames;
			}
			set
			{
				this.dbFilesFromToNames=value;
			}
		}

		/// <summary>
		/// SQLCommand to Backup a given Database
		/// </summary>
		public SqlCommand BackupCommand
		{
			get
			{
				return this.backupCommand;
			}
			set
			{
				this.backupCommand=value;
			}
		}

		/// <summary>
		/// SQLCommand to Restore a Database
		/// </summary>
		public SqlCommand RestoreCommand
		{
			get
			{
				return this.restoreCommand;
			}
			set
			{
				this.restoreCommand=value;
			}
		}

		/// <summary>
		/// SQLCommand to return info about a file, the database files, that gets restored
		/// </summary>
		public SqlCommand RestoreFileListOnlyCommand
		{
			get
			{
				return this.restoreFileListOnlyCommand;
			}
			set
			{
				this.restoreFileListOnlyCommand=value;
			}
		}

		/// <summary>
		/// SQLCommand to return info about the file header that produced by the backup
		/// </summary>
		public SqlCommand RestoreHeadersOnlyCommand
		{
			get
			{
				return this.restoreHeadersOnlyCommand;
			}
			set
			{
				this.restoreHeadersOnlyCommand=value;
			}
		}

		/// <summary>
		/// SQLCommand to return info about the label on the backup device
		/// </summary>
		public SqlCommand RestoreLabelOnlyCommand
		{
			get
			{
				return this.restoreLabelOnlyCommand;
			}
			set
			{
				this.restoreLabelOnlyCommand=value;
			}
		}

		/// <summary>
		/// SQLCommand to check the integrity of the backup before attempting the restore
		/// </summary>
		public SqlCommand RestoreVerifyOnlyCommand
		{
			get
			{
				return this.restoreVerifyOnlyCommand;
			}
			set
			{
				this.restoreVerifyOnlyCommand=value;
			}
		}
		#endregion

        private String serializedFilename;
        public string SerializedFilename
        {
            get
            {
                if (this.serializedFilename == null)
                {
                    this.serializedFilename = RenderSerializedFileName();
                }

                return this.serializedFilename;
            }
            set { this.serializedFilename = value; }
        }

        public void CreateBackupQuery(SqlConnection connection, bool forceFullBackup)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = connection;
            cmd.CommandType = CommandType.Text;
			cmd.CommandText = "BACKUP DATABASE " + (char)34 + EscapeIdentifier(this.Name) + (char)34 + " TO DISK = '" + EscapeLiteral(Client.Shared.SystemCore.Win32.Win32Helper.MapPath(this.TempLocation, this.TempFile)) + "' WITH";

			if(this.differential && forceFullBackup == false)
			{
				cmd.CommandText += " DIFFERENTIAL,";
			}

			if(this.description != null)
			{
				cmd.CommandText += " DESCRIPTION='" + EscapeLiteral(this.description) + "',";
			}

			cmd.CommandText += " INIT, SKIP";

			this.BackupCommand = cmd;
		}

		public void CreateRestoreQuery(SqlConnection connection)
		{
			SqlCommand cmd=new SqlCommand();
			cmd.Connection=connection;
			cmd.CommandType=CommandType.Text;
            cmd.CommandText = "RESTORE DATABASE " + (char)34 + EscapeIdentifier(this.RestoreName) + (char)34 + " FROM DISK = '" + EscapeLiteral(Client.Shared.SystemCore.Win32.Win32Helper.MapPath(this.TempLocation, this.TempFile)) + "' WITH";
			if(recovery) cmd.CommandText+=" RECOVERY";
			else cmd.CommandText+=" NORECOVERY";
			if(this.doMove) 
			{
				foreach(DictionaryEntry de in this.DbFilesFromToNames)
				{
					cmd.CommandText+=", MOVE '"+EscapeLiteral(de.Key)+"' TO '"+EscapeLiteral(de.Value)+"'";
				}
			}
			cmd.CommandText+=", REPLACE";
			Client.Shared.Generic.Tracing.Instance.TraceMessage(this,string.Format("Restore query: [[{0}]]",cmd.CommandText));
			this.RestoreCommand=cmd;
		}

		public void CreateRestoreFileListOnlyQuery(SqlConnection connection,string fileLocation)
		{
			SqlCommand cmd=new SqlCommand();
			cmd.Connection=connection;
			cmd.CommandType=CommandType.Text;
			cmd.CommandText="RESTORE FILELISTONLY FROM DISK = '" + EscapeLiteral(Client.Shared.SystemCore.Win32.Win32Helper.MapPath(fileLocation,this.TempFile)) + "'";
			this.RestoreFileListOnlyCommand=cmd;
		}
        
        public string RenderSerializedFileName()
        {
            return Client.Shared.SystemCore.Win32.Win32Helper.MapPath(this.TempLocation, GetDatabaseSerializedFileName(this.TempFile));
        }

        public static string GetDatabaseSerializedFileName(string databaseName)
        {
            return string.Format("sql.{0}.serialized", databaseName);
        }

        public string RenderTempFileName()
        {
            string methodSuffix = (this.Differential ? ".diff" : ".full");
            return "sql." + this.Name + methodSuffix;
        }

		/// <summary>
		/// Removes all SQL specific entries in the fileVersions hashtable before the hashtable is passed to the server.
		/// </summary>
		/// <remarks>This is a bit of a hack, but it gets the job done.  Honestly a better way to do this would be to 
		///  write a generic function for this, or use the ResolverObject
		/// also, this is for combining with Exchange
		/// </remarks>
		public static void RemoveSqlSerializedFilesFromLocalView(System.Collections.IDictionary fileVersions)
		{
			System.Collections.Generic.List<string> removeEntryKeyList = new System.Collections.Generic.List<string>();
			foreach(string key in fileVersions.Keys)
			{		
				if(key.StartsWith("sql.") && key.EndsWith(".serialized"))
				{
					removeEntryKeyList.Add(key);
				}
			}
			foreach(string key in removeEntryKeyList)
			{
				fileVersions.Remove(key);
			}
		}

		/// <summary>
		/// Doubles the double quotes of a value written into a quoted identifier
		/// </summary>
		private static string EscapeIdentifier(object value)
		{
			return Convert.ToString(value).Replace("\"", "\"\"");
		}

		/// <summary>
		/// Doubles the single quotes of a value written into a string literal
		/// </summary>
		private static string EscapeLiteral(object value)
		{
			return Convert.ToString(value).Replace("'", "''");
		}

	}

    internal sealed class SqlServerDatabaseSerializationBinder : System.Runtime.Serialization.SerializationBinder
    {

        public override Type BindToType(string assemblyName, string typeName)
        {
            if (assemblyName.Contains("BackupAgent Plugins"))
            {
                switch (typeName)
                {

                    case "BackupAgent.Plugins.SQLServer.SQLServerDatabase":
                        typeName = typeof(SQLServerDatabase).ToString();
                        assemblyName = typeof(SQLServerDatabase).Assembly.FullName;
                        break;
                    // plugin options
                    case "BackupAgent.Plugins.Common.PluginBackupItemType":
                        typeName = typeof(GarneVio.Plugins.Enums.PluginBackupItemType).ToString();
                        assemblyName = typeof(GarneVio.Plugins.Enums.PluginBackupItemType).Assembly.FullName;
                        break;
                    case "BackupAgent.Plugins.Common.PluginBackupMethod":
                        typeName = typeof(GarneVio.Plugins.Enums.PluginBackupMethod).ToString();
                        assemblyName = typeof(GarneVio.Plugins.Enums.PluginBackupMethod).Assembly.FullName;
                        break;
                }
            }
            else if (assemblyName.Contains("BackupAgent Utils"))
            {
                typeName = typeof(GarneVio.Client.Shared.Common.CheckBoxStates).ToString();
                assemblyName = typeof(GarneVio.Client.Shared.Common.CheckBoxStates).Assembly.FullName;
            }

            return Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
        }
    }


	/// <summary>
	///  Exception for SQL Server handling
	/// </summary>
	internal class SQLServerException : System.Exception		
	{
		public SQLServerException(string msg) :
            base(msg){}

        public SQLServerException() : base("SQLServerException") { }

	}
}
