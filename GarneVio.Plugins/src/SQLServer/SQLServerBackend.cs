/*
 * Manages SQL Server databases as backup items. It connects using host and credential settings
 * from a plugin config, lists the server's databases as a tree, backs each one up to a temp file
 * plus a binary-serialized description, and later restores from those pairs. Most operations share
 * one SqlConnection field: they open it through Connect and close it again in a finally block, so
 * nothing stays open between public calls. IsSqlServerAvailable is set by Initialize and guards
 * database listing. Restore is two-phase: LoadRestoreConfig collects deserialized databases into
 * RestoreConfigs, then DoRestore chooses a full restore, or a full restore followed by a
 * differential one.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using GarneVio.Logging;
using GarneVio.KnownObjects;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Resources;
using GarneVio.Plugins.Interfaces;
using GarneVio.Plugins.Enums;

namespace GarneVio.Plugins.SQLServer
{
	/// <summary>
	/// Serves both as the server-level backup item shown at the top of the tree and as the backend
	/// that performs backup and restore for its SQLServerDatabase children.
	/// </summary>
	public class SQLServerBackend : PluginBackupItem, IBackendPlugin
	{
		/// <summary>
		/// NUnitTesting starts as true, so the Console messages below are written unless the caller
		/// turns it off.
		/// </summary>
		public SQLServerBackend()
		{
			CreateCopy = false;
			RestoreConfigs = null;
			RestoreDatabases = null;
			Databases = null;
			NUnitTesting = true;
		}

		/// <summary>
		/// When true, the backup, restore and serialization steps also write progress and error
		/// messages to the console.
		/// </summary>
		public bool NUnitTesting
		{
			get;
			set;
		}

		public string SqlHost
		{
			get;
			set;
		}

		public string ServerName
		{
			get;
			set;
		}

		public string SqlUserId
		{
			get;
			set;
		}

		public string SqlUserPass
		{
			get;
			set;
		}

        public bool SqlUseIntegratedSecurity
        {
            get;
            set;
        }

		public bool SqlActive
		{
			get;
			set;
		}

		/// <summary>
		/// Set only by the SetSqlConnectionString overloads. Init reads it each time it builds a
		/// new SqlConnection.
		/// </summary>
		public string SqlConnectionString
		{
			get;
			private set;
		}

		/// <summary>
		/// Created by Init. Connect creates it on demand, but State, GetConnection and
		/// ServerVersion read it as it stands, so they need Init or Connect to have run first.
		/// </summary>
		private SqlConnection sqlConnection;

		private string tempLocation;
		/// <summary>
		/// The getter creates the directory on every read if it is missing, so a null value here
		/// makes Directory.CreateDirectory throw. LoadConfig writes the field directly, so no
		/// directory is created until the first read.
		/// </summary>
		public string TempLocation
		{
			get
			{
				// Refresh it
				if (!Directory.Exists(tempLocation)) {
					Directory.CreateDirectory(tempLocation);
				}
				return tempLocation;
			}
			set
			{
				tempLocation = value;
			}
		}

		/// <summary>
		/// Reads sqlConnection directly, so it throws if Init has not run yet.
		/// </summary>
		public ConnectionState State
		{
			get
			{
				return (sqlConnection.State);
			}
		}

		public ArrayList	Databases
		{
			get;
			set;
		}

		public ArrayList	RestoreDatabases
		{
			get;
			set;
		}

		public ArrayList	RestoreConfigs
		{
			get;
			set;
		}

		public bool CreateCopy
		{
			get;
			set;
		}

		public override bool IsBackupable
		{ 
			get { return true; }
		}

		/// <summary>
		/// Appends the instance name only when the host matches this machine, ignoring case. For
		/// example, host "BOX" on machine "box" with ServerName "SQLEXPRESS" gives
		/// "BOX\SQLEXPRESS", while a remote host "DB1" stays "DB1". SqlHost must not be null.
		/// </summary>
		public string ServerPath {
			get {
				string hostname = SqlHost;
				if (hostname.ToUpper().Equals(Environment.MachineName.ToUpper()))
					hostname += @"\"+ServerName;
				return hostname;
			}
		}

		/// <summary>
		/// Opens and closes the shared connection to read the raw version string. Any exception,
		/// including Open on a connection that is already open, yields "Unknown SQL".
		/// </summary>
		public string ServerVersion
		{
			get
			{			
				string	version;
				
				try {
					sqlConnection.Open();
					version = GetSqlName(sqlConnection.ServerVersion);
					sqlConnection.Close();
				} catch {
					version = "Unknown SQL";
				}
				
				return version;
			}
		}
		
		#region IBackendPlugin implementation

		/// <summary>
		/// Returns false without changing anything when cfg is not a SQLServerConfig. On success it
		/// also sets this item's tree text, its path and its item type.
		/// </summary>
		public bool LoadConfig(PluginConfig cfg)
		{
			SQLServerConfig sqlConfig = cfg as SQLServerConfig;
			
			if (sqlConfig == null)
				return false;
			
			ServerName = sqlConfig.ServerName;
			SqlHost = sqlConfig.HostName;
			SqlUserId = sqlConfig.UserName;
			SqlUserPass = sqlConfig.UserPass;
			SqlActive = sqlConfig.Active;
			SqlUseIntegratedSecurity = sqlConfig.UseIntegratedSecurity;
			// Assigned to the field directly, so the TempLocation getter's directory creation does
			// not run yet.
			tempLocation = sqlConfig.TempDir;

			// FullPath is a backslash plus ServerPath, e.g. "\BOX\SQLEXPRESS". GetDatabases builds
			// database paths on the same prefix, and GetItemFromPath matches against those strings
			// exactly.
			Text = ServerPath;
			FullPath = "\\" + Text;
			Type = PluginBackupItemType.SQLServer;
			
			return true;
		}

		public PluginConfig GetConfig()
		{
			return new SQLServerConfig {
				HostName = SqlHost,
				UserName = SqlUserId,
				UserPass = SqlUserPass,
				TempDir = tempLocation,
				ServerName = ServerName,
				Active = SqlActive,
				UseIntegratedSecurity = SqlUseIntegratedSecurity
			};
		}

		/// <summary>
		/// Loads the config and then probes the server. A config of the wrong type returns false
		/// before any connection is attempted.
		/// </summary>
		public  bool Initialize(PluginConfig config)
		{
			if (!LoadConfig(config))
				return false;
			
			return Initialize();
		}

		/// <summary>
		/// Rebuilds the connection from the current settings and tries one open and close. The
		/// result is stored in IsSqlServerAvailable, which GetBackupItems and GetDatabases check
		/// before touching the server.
		/// </summary>
		public bool	Initialize()
		{
			// init sql server connection
			Init();
		    
		    // Stops before Connect when no connection object exists.
		    if (sqlConnection == null)
		        return false;

			// Connect already logs its own failure, so this only records the outcome.
			bool result = Connect();
            IsSqlServerAvailable = result;
			Disconnect();
			
			return result;
		}

		/// <summary>
		/// Returns null when the server was unavailable at the last Initialize, is inactive, or
		/// cannot be opened. Otherwise it returns a root node tagged with this backend and one
		/// child per database, each tagged with its SQLServerDatabase.
		/// </summary>
		public TreeNode GetBackupItems()
		{
			TreeNode	top = null;
			
			try
			{
                // The connection is opened here and left open so that GetDatabases sees state Open
                // and reuses it. GetDatabases closes it in its own finally, and the finally below
                // closes it again.
                if (IsSqlServerAvailable && SqlActive)
				{
					Connect();
					
					// Connect returns false rather than throwing, so the state check is what
					// decides whether a tree is built.
					if (System.Data.ConnectionState.Open == sqlConnection.State)
					{
						top = new TreeNode(Text);
						top.Tag = this;
						
						// get list of databases
						GetDatabases(false);
						
						// populate top node nodes list
						if (Databases != null)
						{
							foreach (SQLServerDatabase db in Databases)
							{
								db.Text = db.Name;
								// Overwrites the Server value that GetDatabases stored
								// (ServerName) with this item's display text, ServerPath.
								db.Server = Text;
								db.FullPath = Win32Helper.MapPath(FullPath, db.Text);
								db.Type = PluginBackupItemType.SQLDatabase;
								// Length is copied from the size GetDatabases computed, so the
								// tree shows the server-reported database size.
								db.Length = db.Size;

								TreeNode	databaseNode = new TreeNode(db.Text);
								databaseNode.Tag = db;

								top.Nodes.Add(databaseNode);
							}
						}
					}
				}
			}
			catch(Exception e)
			{
				// The error is logged and then rethrown. The finally block still closes the
				// connection.
				Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Error, new object[0], string.Empty, e.ToString(), e.StackTrace);	
				throw;
			}
			finally
			{
				Disconnect();
			}

			return top;
		}

		public TreeNode GetRestoreItems()
		{
			return null;
		}
		#endregion

		/// <summary>
		/// Returns null when the path matches nothing. For a database path it returns that path
		/// when the database is backupable. For the server path it returns every backupable
		/// database path, loading the list first if needed. Other items give an empty list.
		/// </summary>
		public ArrayList GetValidPaths(string fullpath)
		{
			object item = GetItemFromPath(fullpath);
			
			if (item == null)
				return null;
			
			ArrayList paths = new ArrayList();
			
			// The check accepts either the stored item type or the exact runtime type. Both the
			// type and IsBackupable must hold before the path is added.
			if (((item as PluginBackupItem).Type == PluginBackupItemType.SQLDatabase || item.GetType().Equals(typeof(SQLServerDatabase))) &&
			    (item as SQLServerDatabase).IsBackupable)
			{
				paths.Add((item as SQLServerDatabase).FullPath);
			}
			// For the server case, the list is loaded only if it is still null, so a cached list
			// is used as is.
			if (((item as PluginBackupItem).Type == PluginBackupItemType.SQLServer || item.GetType().Equals(typeof(SQLServerBackend))))
			{
				// handle SQL Server database case
				if ((item as SQLServerBackend).Databases == null)
				{
					(item as SQLServerBackend).GetDatabases(false);
				}
				if ((item as SQLServerBackend).Databases != null)
				foreach (SQLServerDatabase db in (item as SQLServerBackend).Databases)
				{
					if (db.IsBackupable)
					{
						paths.Add(db.FullPath);
					}
				}
			}    
			return paths;
		}

		/// <summary>
		/// Matching uses exact, case-sensitive string equality against this backend's FullPath
		/// first and then each database's FullPath. The database list is loaded on demand and may
		/// stay null when the server is unavailable.
		/// </summary>
		public object GetItemFromPath(string fullpath)
		{
			// Returns this backend itself for the server-level path.
			if (fullpath.Equals(FullPath))
				return this;
			
			if (Databases == null)
				GetDatabases(false);
			
			if (Databases != null)
			{
				foreach (SQLServerDatabase db in Databases)
					if (fullpath.Equals(db.FullPath))
						return db;
			}
			
			return null;
		}

		/// <summary>
		/// This function backs up local SQL Server database backup file to the remote 
		/// </summary>
		public ArrayList Backup(string fullpath)
		{
			// The backup kind comes from the database's own BackupMethod: DIFFERENTIAL maps to a
			// differential backup and any other value to FULL. Paths that are not databases return
			// null.
			SQLServerDatabase	item = GetItemFromPath(fullpath) as SQLServerDatabase;
			if (item != null)
			{
			    SqlBackupMethod method = SqlBackupMethod.FULL;
                switch (item.BackupMethod)
                {
                    case PluginBackupMethod.DIFFERENTIAL:
                        method = SqlBackupMethod.DIFFERENTIAL;
                        break;
                    default:
                        break;
                }
				return Backup(fullpath, method);
			}

			return null;
		}

		/// <summary>
		/// Resolves the path and delegates to Backup(object, SqlBackupMethod). Unknown paths return
		/// null.
		/// </summary>
		public ArrayList Backup(string fullpath, SqlBackupMethod method)
		{
			object item = GetItemFromPath(fullpath);
			
			if (item == null)
				return null;
			
			// pass it to Backup(object item, SqlBackupMethod method)
			return Backup(item, method);		
		}

		/// <summary>
		/// Unlike the path overload, this uses the BackupMethod of the backend item, not of the
		/// database passed in.
		/// </summary>
		public ArrayList Backup(object item)
		{
			SqlBackupMethod method = SqlBackupMethod.FULL;
            switch (BackupMethod)
            {
                case PluginBackupMethod.DIFFERENTIAL:
                    method = SqlBackupMethod.DIFFERENTIAL;
                    break;
                default:
                    break;
            }
            return Backup(item, method);		
		}

		/// <summary>
		/// Returns a two-element list, the backup file path followed by the serialized description
		/// path, or null when the item is not exactly a SQLServerDatabase or the backup reports
		/// false. Exceptions are logged to both diagnostics and the event log, then rethrown.
		/// </summary>
		public ArrayList Backup(object item, SqlBackupMethod method)
		{
		    Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Debug, new object[] { item, method }, "Thread name: "+Thread.CurrentThread.Name);

			// create output and fill it with data
			if (!item.GetType().Equals(typeof(SQLServerDatabase)))
				return null;

			ArrayList output = new ArrayList();
			
			// do backup
			SQLServerDatabase db = item as SQLServerDatabase;
			// Reading TempLocation here also creates the temp directory if it is missing.
			db.TempDirectoryBase = TempLocation;
			// Reset on every call so a database object reused from an earlier differential backup
			// does not stay marked differential.
			db.Differential = false;
            if (method == SqlBackupMethod.DIFFERENTIAL)
                db.Differential = true;
			bool result;
			try {
				result = Backup(db);
			} catch (Exception e) {
				Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Error, new object[] { item, method }, string.Empty, e.ToString(), e.StackTrace);
				EventLogWriter.WriteWarning(e.Message, e, LogAction.Backup, LogType.SqlPlugin);
				throw;
			}
			if (result == false)
				return null;
			
			// update the item size according to temp file size
			db.Length = db.Size;

			// add temp file to output
			FileInfo file = new FileInfo(Win32Helper.MapPath(db.TempLocation, db.TempFile));
			// The first entry is the backup file produced by the server, found from the database's
			// TempLocation and TempFile.
			output.Add(file.FullName);
			
			// serialize database
			Serialize(db);
			
			// add serialized file to output
			file = new FileInfo(db.SerializedFilename);
			// The description is written after the backup so it records the final Differential
			// flag and Length. Its file name is rendered on the first Serialize and reused
			// afterwards.
			output.Add(file.FullName);

			// return result as expected (or MakeBackupJob will be failed)
			return output;
		}

		public bool LoadRestoreConfig(string serializedfile)
		{
			return LoadRestoreConfig(serializedfile, true);
		}

		/// <summary>
		/// Defaults to using this backend's TempLocation rather than the one stored in the file.
		/// </summary>
		public bool LoadRestoreConfig(string serializedfile, bool reset)
		{
            return LoadRestoreConfig(serializedfile, reset, false);
		}

        /// <summary>
        /// Returns true only when the loaded database is a full backup and is ready to restore. A
        /// differential is still added to RestoreConfigs but returns false, so the caller then
        /// loads its full base with reset false, placing the full one at index 1. A file that
        /// cannot be deserialized returns false and leaves RestoreConfigs unchanged.
        /// </summary>
        public bool LoadRestoreConfig(string serializedfile, bool reset, bool useTempDirFromSerializedFile)
        {
            Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Debug, new object[] { serializedfile, reset }, "Thread name: "+Thread.CurrentThread.Name);

            // deserialize N-th database
            SQLServerDatabase database = Deserialize(serializedfile);

            if (database == null)
            {
                if (NUnitTesting)
                {
                    Console.WriteLine("Could not deserialize!!");
                }

                return false;
            }

            // set TempLocation according to SQLServerBackend.TempLocation
            if (!useTempDirFromSerializedFile)
                database.TempLocation = TempLocation;

            //
            // add it to the RestoreConfigs list of the SQLServerBackend object
            //
            if (RestoreConfigs == null || reset)
                RestoreConfigs = new ArrayList();

            // Order matters: DoRestore treats index 0 as the item to restore and index 1 as the
            // full base of a differential.
            RestoreConfigs.Add(database);

            if (database.Differential)
            {
                Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Error, new object[] { serializedfile, reset }, "DIFF offered to restore; waiting for FULL");
                if (NUnitTesting)
                {
                    Console.WriteLine("DIFF offered to restore; waiting for FULL");
                }

                return false;
            }

            //
            // do restore after gathering state(s)
            //
            if (NUnitTesting)
            {
                Console.WriteLine("Restoring [{0}]", database.Name);
            }

            return true;
        }

		public bool DoRestore()
		{
			return DoRestore(null, null);
		}

		/// <summary>
		/// Called when the chosen target name already exists. It gets the proposed name and this
		/// backend, and returns the name to use. A null or empty return cancels the restore.
		/// </summary>
		public delegate string NewDatabaseNameCallback(string databaseName, SQLServerBackend sqlServerBackend);

		/// <summary>
		/// Returns false when nothing has been loaded, when the target name ends up empty, or when
		/// a differential at index 0 has no non-differential partner at index 1. Restore failures
		/// are rethrown as exceptions rather than returned as false.
		/// </summary>
		public bool DoRestore(string newName, NewDatabaseNameCallback newDatabaseNameCallback)
		{
			Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Debug, new object[0], "Thread name: "+Thread.CurrentThread.Name);

			// Init below replaces the connection object, because a Backup call may have left state
			// on the previous one.
			if (RestoreConfigs == null || RestoreConfigs.Count < 1)
				return false;

			// re-init because we might used Backup function before
			Init();

            // Index 0 is the first item loaded since the last reset.
            SQLServerDatabase db = RestoreConfigs[0] as SQLServerDatabase;

            string newDatabaseName = db.Name;
		    // With CreateCopy, an explicit newName wins. Otherwise a free "_copy" name is
		    // generated, e.g. "Sales" becomes "Sales_copy".
		    if (CreateCopy)
		    {
		        newDatabaseName = String.IsNullOrEmpty(newName) ? GenerateNewDatabaseName(newDatabaseName) : newName;
		    }
            // The callback is consulted only when a database with this name already exists.
            // Without a callback, the existing name is kept.
            if (GetDatabase(newDatabaseName) != null && newDatabaseNameCallback != null)
		        newDatabaseName = newDatabaseNameCallback(newDatabaseName, this);
            // DoMove makes InitializeRestore relocate the database files into TempLocation, and
            // RestoreName is the database name the restore creates.
            if (!String.IsNullOrEmpty(newDatabaseName))
            {
                db.DoMove = true;
                db.RestoreName = newDatabaseName;
                if (!db.Differential)
                    return DoRestoreFULL(db);

                // A differential needs its full base at index 1. Both get the same target name so
                // the differential applies on top of the full one.
                if (RestoreConfigs.Count < 2)
                    return false;
                
                SQLServerDatabase fullDatabase = RestoreConfigs[1] as SQLServerDatabase;

                fullDatabase.DoMove = true;
                fullDatabase.RestoreName = newDatabaseName;

                if (fullDatabase.Differential)
                    return false;
                
                return DoRestoreFULLDIFF(fullDatabase, db);
            }
			return false;
		}

		/// <summary>
		/// Restores one full backup with recovery, through the shared RestoreDatabases list, which
		/// this method replaces.
		/// </summary>
		private bool DoRestoreFULL(SQLServerDatabase database)
		{
            Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Debug, new object[] { database }, "Thread name: " + Thread.CurrentThread.Name);

            database.DoRestore = true;

            // Recovery is set because no further backup will be applied after this one.
            database.Recovery = true;
            
            if (RestoreDatabases != null)
                RestoreDatabases.Clear();
            else
                RestoreDatabases = new ArrayList();
			
            RestoreDatabases.Add(database);
			
			try
			{
				InitializeRestore();
			}
			catch(SqlException e)
			{
				Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Error, new object[] { database }, "Could not initialize restore!", e.ToString(), e.StackTrace);
				if (NUnitTesting)
				{
					Console.WriteLine("Could not initialize restore!\n{0}", e);
				}
				Disconnect();
				
				throw;
			}
			
			try
			{
				Restore();
			}
			catch(SqlException e)
			{
				Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Error, new object[] { database }, "Could not complete restore!", e.ToString(), e.StackTrace);
				if (NUnitTesting)
				{
					Console.WriteLine("Could not complete restore!\n{0}", e);
				}
				Disconnect();
				
				throw;
			}
			finally
			{
				// in any case close existing sqlconnection
				Disconnect();
			}
			
			return true;
		}

		/// <summary>
		/// The full base is restored without recovery and the differential with recovery. Restore
		/// runs RestoreDatabases in list order, so the full one must be added first.
		/// </summary>
		private bool DoRestoreFULLDIFF(SQLServerDatabase full, SQLServerDatabase diff)
		{
            Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Debug, new object[] { full, diff }, "Thread name: " + Thread.CurrentThread.Name);

            full.DoRestore = true;
            // Leaving recovery off keeps the database able to accept the differential restored
            // next.
            full.Recovery = false;

            diff.DoRestore = true;
            diff.Recovery = true;
			
            if (RestoreDatabases != null)
                RestoreDatabases.Clear();
            else
                RestoreDatabases = new ArrayList();
			
            // Full before differential. Reversing these two adds would run the differential first.
            RestoreDatabases.Add(full);
            RestoreDatabases.Add(diff);
			
			try
			{
				InitializeRestore();
			}
			catch(SqlException e)
			{
				Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Error, new object[] { full, diff }, string.Empty, e.ToString(), e.StackTrace);
	            Disconnect();
				
				throw;
			}
			
			try
			{
				Restore();
			}
			catch(SqlException e)
			{
				Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Error, new object[] { full, diff }, string.Empty, e.ToString(), e.StackTrace);
				Disconnect();
				
				throw;
			}
			finally
			{
				// in any case close existing sqlconnection
				Disconnect();
			}
			
			return true;
		}


		/// <summary>
		/// Writes the whole database object with BinaryFormatter to its serialized file. The file
		/// name is rendered once and reused afterwards, and FileMode.Create overwrites an existing
		/// file. Errors are logged and rethrown.
		/// </summary>
		public void Serialize(SQLServerDatabase database)
		{
            Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Debug, new object[] { database }, "Thread name: " + Thread.CurrentThread.Name);
			// A name set by an earlier call is kept, so repeated backups of the same object reuse
			// one file.
			if (database.SerializedFilename == null)
			{
				database.SerializedFilename = database.RenderSerializedFileName();
				
				if (NUnitTesting)
				{
					Console.WriteLine("Serialized file: [{0}]", database.SerializedFilename);
				}
			}
			
			try
			{
				// The using block closes the file even when serialization throws.
				using (FileStream s = new FileStream(database.SerializedFilename, FileMode.Create))
				{
					IFormatter formatter = new BinaryFormatter();
					formatter.Serialize(s, database);
				}
			}
			catch (Exception e)
			{
				Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Error, new object[] { database }, "Could not serialize!", e.ToString(), e.StackTrace);
				if (NUnitTesting)
				{
					Console.WriteLine("Could not serialize!\n{0}", e);
				}
				throw;
			}
		}

		/// <summary>
		/// Never throws for open or read errors: they are logged and null is returned, which
		/// LoadRestoreConfig treats as failure.
		/// </summary>
		public SQLServerDatabase Deserialize(string filename)
		{
            Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Debug, new object[] { filename }, "Thread name: " + Thread.CurrentThread.Name);
			SQLServerDatabase obj = null;
			try
			{
				using (FileStream s = new FileStream(filename, FileMode.Open))
				{
					obj = Deserialize(s);
				}
			}
			catch (Exception e)
			{
				Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Error, new object[] { filename }, "Could not deserialize!", e.ToString(), e.StackTrace);
			}
			return obj;
		}

		/// <summary>
		/// Returns null both on a formatter error and when the stream holds an object of another
		/// type, because of the as cast.
		/// </summary>
		public SQLServerDatabase Deserialize(FileStream stream)
		{
            Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Debug, new object[] { stream }, "Thread name: " + Thread.CurrentThread.Name);
			try
			{
				IFormatter formatter = new BinaryFormatter();
				// The custom binder decides which types the formatter resolves while reading.
				formatter.Binder = new SqlServerDatabaseSerializationBinder();
				return formatter.Deserialize(stream) as SQLServerDatabase;
			}
			catch (Exception e)
			{
				Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Error, new object[] { stream }, "Could not deserialize!", e.ToString(), e.StackTrace);
			}
			return null;
		}



		/// Sql Server routines
        public void SetSqlConnectionString(string host, string user, string pass, bool useIntegratedSecurity)
        {
        	SqlHost = host;
        	SqlUserId = user;
        	SqlUserPass = pass;
        	SetSqlConnectionString(useIntegratedSecurity);
        }

        public void SetSqlConnectionString()
        {
            SetSqlConnectionString(SqlUseIntegratedSecurity);
        }

        /// <summary>
        /// Uses a 60-second connect timeout for the shared connection. TestConnection uses 5.
        /// </summary>
        public void SetSqlConnectionString(bool useIntegratedSecurity)
        {
            SqlConnectionString = BuildConnectionString(SqlHost, SqlUserId, SqlUserPass, useIntegratedSecurity, 60);
        }

        /// <summary>
        /// Null host, user or password become empty strings. With integrated security the user and
        /// password are not written at all.
        /// </summary>
        private static string BuildConnectionString(string host, string user, string pass, bool useIntegratedSecurity, int timeout)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = host ?? string.Empty;
            // Only one authentication mode is written. User ID and Password are left unset when
            // IntegratedSecurity is on.
            if (false == useIntegratedSecurity)
            {
                builder.UserID = user ?? string.Empty;
                builder.Password = pass ?? string.Empty;
            }
            else
                builder.IntegratedSecurity = true;
            // ConnectTimeout is in seconds.
            builder.ConnectTimeout = timeout;
            return builder.ConnectionString;
        }

        /// <summary>
        /// Keeps the current SqlUseIntegratedSecurity flag while replacing host and credentials,
        /// then rebuilds the connection.
        /// </summary>
        public void Init(string host, string user, string pass)
        {
        	SetSqlConnectionString(host, user, pass, SqlUseIntegratedSecurity);
        	Init();
        }

        /// <summary>
        /// Each call rebuilds the connection string from the current properties and replaces
        /// sqlConnection with a new object.
        /// </summary>
        public void Init()
        {
            SetSqlConnectionString();
        	// A setting changed after this line affects the connection only after the next Init.
        	sqlConnection = new SqlConnection(SqlConnectionString);
            Client.Shared.Generic.Tracing.Instance.TraceStack();
        }

        /// <summary>
        /// Creates the connection on first use. An open failure, including Open on an already open
        /// connection, is logged to the event log and diagnostics and reported as false instead of
        /// thrown.
        /// </summary>
        public bool Connect()
        {
            Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Debug, new object[0], "Thread name: " + Thread.CurrentThread.Name);

            if (sqlConnection == null)
                Init();

            try
            {
                sqlConnection.Open();
            }
            catch (Exception e)
            {
                EventLogWriter.WriteError(e.Message, LogAction.Backup, LogType.SqlPlugin);
                Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Error, new object[0], string.Empty, e.ToString(), e.StackTrace);
                return false;
            }
            return true;
        }

		/// <summary>
		/// Closing a connection that is already closed is harmless, so callers invoke this freely
		/// from finally blocks.
		/// </summary>
		public void Disconnect()
		{
			if (sqlConnection != null)
			{
				sqlConnection.Close();
			}
		}

		/// <summary>
		/// This function populates Databases list with the available SQL Server databases
		/// for backup
		/// </summary>
		public ArrayList	GetDatabases(bool refresh)
		{
            // Returns null when the server was unavailable at the last Initialize. With refresh
            // false, an existing list is returned without contacting the server.
            Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Debug, new object[0], "Thread name: " + Thread.CurrentThread.Name);

            if (!IsSqlServerAvailable)
                return null;

            // Any non-null list counts as cached, even an empty one left by an earlier failed
            // query.
            if (Databases != null && !refresh)
				return Databases;
			
			// if list is not empty, empty it before re-populating it
			if (Databases != null)
				Databases.Clear();
			// The old list object is cleared before being replaced, so other code holding it sees
			// it empty.
			Databases = new ArrayList();
			
			try
			{
				// actually not needed: state control
				if ((System.Data.ConnectionState.Open != State) && (!Connect()))
				{
					return null;
				}
				
				// get it from master database
				SqlCommand command = new SqlCommand("sp_databases", sqlConnection);
				command.CommandType = CommandType.StoredProcedure;
				// CommandTimeout is in seconds, and the listing may take up to 300 of them.
				command.CommandTimeout = 300;

				// execute add database list to collection
				SqlDataReader reader = command.ExecuteReader();
				while(reader.Read())
				{
					SQLServerDatabase database = new SQLServerDatabase();
					database.Name = reader.GetString(0);
					database.FullPath = "\\" + ServerPath + @"\" + reader.GetString(0);
					// Column 1 is multiplied by 1024 in long arithmetic so large values do not
					// overflow int. For example, 2,097,152 becomes 2,147,483,648, which is just
					// past int.MaxValue.
					database.Size = reader.GetInt32(1) * 1024L;
					// Stores ServerName here. GetBackupItems later replaces it with the display
					// path.
					database.Server = ServerName;

					Databases.Add(database);
				}
				reader.Close();

				return Databases;
			}
			catch (SqlException e)
			{
				Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Error, new object[0], string.Empty, e.ToString(), e.StackTrace);
				// On a SQL error the caller gets whatever rows were read before the failure,
				// possibly an empty list.
				return Databases;
			}
			finally
			{
                // Closes the connection even if the caller opened it, so callers must reconnect
                // afterwards.
                Disconnect();
			}
		}

		/// <summary>
		/// Requires Databases to be loaded already: a null list makes the foreach throw. The match
		/// is exact and case-sensitive.
		/// </summary>
		public SQLServerDatabase GetDatabaseByFullPath(string fullPath)
		{
			// go through Databases
			// if found then return item
			foreach (SQLServerDatabase d in Databases)
			{
				if (d.FullPath.Equals(fullPath))
					return d;
			}

			// else return null

			return null;
		}

        /// <summary>
        /// Forces a fresh listing when none is cached. Returns null when the listing fails or no
        /// name matches exactly, with case.
        /// </summary>
        public SQLServerDatabase GetDatabase(string name)
        {
            // if Databases are not populated, call GetDatabases
            if (Databases == null)
                GetDatabases(true);

            if (Databases == null)
                return null;

            // go through Databases
            // if found then return item
            foreach (SQLServerDatabase d in Databases)
            {
                if (d.Name.Equals(name))
                    return d;
            }

            // else return null
            return null;
        }

		public SqlConnection GetConnection()
		{
			return sqlConnection;
		}

		/// <summary>
		/// Uses its own throwaway connection with a 5-second timeout, so it leaves the stored
		/// settings and shared connection untouched.
		/// </summary>
		public bool TestConnection(string hostname, string username, string password, bool useIntegratedSecurity)
		{
			string conStr = BuildConnectionString(hostname, username, password, useIntegratedSecurity, 5);
			
			SqlConnection sqlCon =
				new SqlConnection(conStr);

			bool result = true;
			try
			{
				sqlCon.Open();
			}
			catch (Exception e)
			{
				Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Error, new object[0], string.Empty, e.ToString(), e.StackTrace);
				result = false;
			}
			finally
			{
				sqlCon.Dispose();
			}
			
			return result;
		}

		/// <summary>
		/// Returns the start date of the most recent type 'D' backup set in msdb for the named
		/// database, or DateTime.MinValue when there is none or an error occurs.
		/// </summary>
		public DateTime GetLastBackupDateForDatabase(string databasename)
		{
			DateTime result = DateTime.MinValue;
			// Returns early only when the server is both unavailable and inactive. If either flag
			// is true, the query is attempted.
			if (!IsSqlServerAvailable && !SqlActive)
                return result;
                
			try
			{
				// actually not needed: state control
				if ((System.Data.ConnectionState.Open != State) && (!Connect()))
				{
					return result;
				}
				
				// The subquery picks the highest backup_set_id of type 'D' for the same database,
				// and the outer query returns that row's start date.
				string sql = @"SELECT bs.backup_start_date "+
					"FROM msdb.dbo.backupset bs "+
					"WHERE bs.database_name = @DatabaseName "+
						"AND bs.backup_set_id IN ("+
						"SELECT MAX(backup_set_id) "+
						"FROM msdb.dbo.backupset "+
						"WHERE database_name = bs.database_name "+
						"AND type = 'D'"+
						")";
				
				SqlCommand command = new SqlCommand(sql, sqlConnection);
				command.Parameters.Add("@DatabaseName", databasename);
				SqlDataReader reader = command.ExecuteReader();
				// Normally one row comes back. If there are more, the last row read wins.
				while(reader.Read())
				{
					result = reader.GetDateTime(0);
				}
				reader.Close();
				
				return result;
			}
			catch (Exception e) {
				Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Error, new object[0], string.Empty, e.ToString(), e.StackTrace);
			}
			finally
			{
                Disconnect();
            }
			
			return result;
		}

        /// <summary>
        /// These suffixes drive the copy naming used by GetOriginalDataBaseName and
        /// GenerateNewDatabaseName.
        /// </summary>
        private const string Copy = "_copy";
        private const string CopyWithBracket = "_copy(";
	    private const string NumberedCopy = "_copy({0})";

	    /// <summary>
	    /// Cuts the name at the first "_copy". For example, "Sales_copy(3)" gives "Sales", and a
	    /// name without "_copy" is returned unchanged.
	    /// </summary>
	    public static string GetOriginalDataBaseName(string databaseName)
	    {
	        string originalName = databaseName;
	        if (databaseName.Contains(Copy))
	        {
	            int startIndex = databaseName.IndexOf(Copy);
	            originalName = databaseName.Remove(startIndex);
	        }

	        return originalName;
	    }

        /// <summary>
        /// Produces the next copy name and recurses until the name is not taken. For example,
        /// "Sales" gives "Sales_copy", "Sales_copy" gives "Sales_copy(1)", and "Sales_copy(1)"
        /// gives "Sales_copy(2)". Exceptions are logged, and the name computed so far is returned.
        /// </summary>
        public string GenerateNewDatabaseName(string databaseName)
        {
            string newDatabaseName = databaseName;
            try
            {
                if (databaseName != GetOriginalDataBaseName(databaseName))
                {
                    string databaseNameWithoutCopy = GetOriginalDataBaseName(databaseName);
                    if (databaseName.Contains(CopyWithBracket))
                    {
                        // This points just past the "(". For "Sales_copy(1)" that is index 11, so
                        // indexStr is "1)" and dropping the last character leaves "1".
                        int startIndex = databaseName.IndexOf(Copy) + Copy.Length + 1; // for bracket
                        string indexStr = databaseName.Substring(startIndex, databaseName.Length - startIndex);
                        int index = Convert.ToInt32(indexStr.Remove(indexStr.Length - 1));
                        newDatabaseName = String.Format(databaseNameWithoutCopy + NumberedCopy, index + 1);
                    }
                    else
                    {
                        newDatabaseName = String.Format(databaseNameWithoutCopy + NumberedCopy, 1);
                    }
                }
                else
                {
                    newDatabaseName = databaseName + Copy;
                }

                // Each recursion advances the counter by one until GetDatabase finds no database
                // with that name.
                if (GetDatabase(newDatabaseName) != null)
                    newDatabaseName = GenerateNewDatabaseName(newDatabaseName);
            }
            catch (Exception ex)
            {
                LoggerService.LogError(String.Format("Can not generate new database name for '{0}' in '{1}'", databaseName, ServerName), ex);
            }
            return newDatabaseName;
        }

		/// <summary>
		/// This function actually initializes BackupCommands list
		/// </summary>
		public void InitializeBackup()
		{
            Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Debug, new object[0], "Thread name: " + Thread.CurrentThread.Name);

            // initialize backup queries
			foreach (SQLServerDatabase db in Databases)
			{
				// Every listed database gets a temp file name, even those not selected for backup.
				db.TempFile = db.RenderTempFileName();
				
				// Cleared first so a database deselected since the last run keeps no old command.
				db.BackupCommand = null;
				if (db.DoBackup) {
					db.CreateBackupQuery(sqlConnection, false);
				}
			}

			backupInitialized = true;
		}

		/// <summary>
		/// Runs the prepared backup command of every DoBackup database in list order over one
		/// connection. InitializeBackup runs only once, the first time this is called.
		/// </summary>
		public void Backup()
		{
            Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Debug, new object[0], "Thread name: " + Thread.CurrentThread.Name);

            // Once set, backupInitialized stays true, so later calls reuse the commands built the
            // first time.
            if (!backupInitialized)
				InitializeBackup();
			
			if (backupInitialized)
			{
				try
				{
					Connect();

					foreach (SQLServerDatabase db in Databases)
					{
						if (db.DoBackup)
						{
							db.BackupCommand.ExecuteNonQuery();						
	
							if (NUnitTesting)
							{
								Console.WriteLine("Executed SQL=["+db.BackupCommand.CommandText+"]");
							}
						}
					}
				}
				catch (SqlException e)
				{
					Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Error, new object[0], string.Empty, e.ToString(), e.StackTrace);
					throw;
				}
				finally 
				{
					Disconnect();
				}
			}
		}
		
		/// <summary>
		/// Backs up a single database to TempLocation\TempFile and returns true, or false when the
		/// connection cannot be opened. Other errors are stored on the database and rethrown after
		/// logging.
		/// </summary>
		public bool Backup(SQLServerDatabase database)
		{
            Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Debug, new object[0], "Thread name: " + Thread.CurrentThread.Name);

            bool	result = true;
			
			// initialize backup queries	
			
			database.DoBackup = true;
			// The temp file takes the database name rather than a rendered name.
			database.TempFile = database.Name;
			
			// force create backup query
			database.CreateBackupQuery(sqlConnection, false);
			
			// When DoBackup is false after the query is built, an empty file is created at the
			// temp path instead, so the output path still exists.
			if (database.DoBackup)
			{
				try
				{
					if (Connect())
					{
                        if (!Directory.Exists(database.TempLocation))
                            Directory.CreateDirectory(database.TempLocation);

                        // A CommandTimeout of 0 lets the backup run without a time limit.
                        database.BackupCommand.CommandTimeout = 0;
						
						try
						{
							database.BackupCommand.ExecuteNonQuery();
                            // GetLastBackupDateForDatabase reuses the open connection and closes
                            // it. The file's creation time then carries the server's backup start
                            // date.
                            if (database.BackupMethod == PluginBackupMethod.FULL)
                            {
                                // If it is FULL backup we gather the time of backup and apply this date
                                // This param will be uploaded to the cloud with the file and restored in the file
                                DateTime lastBackupDateForDatabase = GetLastBackupDateForDatabase(database.Name);
                                File.SetCreationTime(Win32Helper.MapPath(database.TempLocation, database.TempFile), lastBackupDateForDatabase);
                            }
						}
						catch(SqlException e)
						{
							// Only server error number 3035 triggers a rebuilt query, with the
							// second argument true, which runs once more. Any other SQL error
							// propagates.
							if (e.Number == 3035)
							{
								database.CreateBackupQuery(sqlConnection, true);
								database.BackupCommand.ExecuteNonQuery();
							}
							else
								throw;
						}
					} else
						result = false;
				}
				catch(Exception e)
				{
					Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Error, new object[0], string.Empty, e.ToString(), e.StackTrace);
                    // Kept on the database object so the caller can inspect the failure after the
                    // rethrow.
                    database.error = e;
                    result = false;
					throw;
				}
				finally 
				{
 					Disconnect();
				}
			} else {
				// create empty dummy file				
				using (FileStream dummystream = File.Open(Win32Helper.MapPath(database.TempLocation, database.TempFile), System.IO.FileMode.Create)) {
				    dummystream.Close();
                }
			}
			
            return result;
		}

		/// <summary>
		/// Each flag is set by its Initialize method and never reset, so later Backup and Restore
		/// calls skip their automatic initialization.
		/// </summary>
		private bool backupInitialized = false;
		private bool restoreInitialized = false;
		
		/// <summary>
		/// Starts as true so that listing can be attempted before Initialize has run. Initialize
		/// overwrites it with the probe result.
		/// </summary>
		private bool IsSqlServerAvailable = true;

		/// <summary>
		/// Builds each restore database's temp file name, target name, file relocation map and
		/// restore command. With DoMove set it first reads the backup's file list, mapping each
		/// logical file to a file of the same name inside TempLocation.
		/// </summary>
		public void InitializeRestore()
		{
            Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Debug, new object[0], "Thread name: " + Thread.CurrentThread.Name);

            // Without an explicit restore list, the backup list itself is restored.
            if (RestoreDatabases == null)
			{
				RestoreDatabases = Databases;
			}
			
			foreach (SQLServerDatabase db in RestoreDatabases)
			{
				db.TempFile = db.RenderTempFileName();

				if (db.RestoreName == null)
				    db.RestoreName = db.Name;

				db.RestoreFileListOnlyCommand = null;
				// Relocation opens its own connection for each database and closes it in the
				// finally below.
				if (db.DoMove)
				{
					db.CreateRestoreFileListOnlyQuery(sqlConnection, TempLocation);
					
					// execute query and get the list of logical database file names
					// rename them in db.DbFiles, save in db.DbFilesFromToNames
					try
					{
						Connect();

						SqlDataReader reader = db.RestoreFileListOnlyCommand.ExecuteReader();
						while(reader.Read())
						{
							// Column 0 is the logical file name and column 1 the original physical
							// path.
							string from = reader.GetString(0);
							string to = reader.GetString(1);
						    FileInfo fileInfo = new FileInfo(to);

						    // Only the file name is kept. For example, "C:\Data\Sales.mdf" ends up
						    // as TempLocation\Sales.mdf.
						    String fileName = fileInfo.Name.Substring(0, fileInfo.Name.Length - fileInfo.Extension.Length);

							to = Win32Helper.MapPath(TempLocation, fileName + fileInfo.Extension);
							db.DbFilesFromToNames.Add(from, to);
						}
						reader.Close();
					}
					catch (SqlException e)
					{
					    Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Error, new object[0], string.Empty, e.ToString(), e.StackTrace);

						// The media family on device ... is formatted
						// to support 1 media families, but 2 media families are present on the device.
						
						if (e.Message.StartsWith("The media family on device"))
						{
							// A SQL error whose message starts this way is wrapped in an
							// ApplicationException carrying this hint. Other SQL errors are
							// rethrown as they are.
							string hint = "Perhaps you are trying to restore a backup of a database coming from a more recent version of SQL to an older version.";
							throw new ApplicationException(hint, e);
						}
						
						throw;
					} finally {
						Disconnect();
					}
				}
				// Cleared first so a database with DoRestore off keeps no command from an earlier
				// run.
				db.RestoreCommand = null;
				if (db.DoRestore)
				{
					db.CreateRestoreQuery(sqlConnection);
				}
			}
			restoreInitialized = true;
		}

		/// <summary>
		/// Executes each DoRestore command in RestoreDatabases order over one connection, with no
		/// command timeout. DoRestoreFULLDIFF relies on that order.
		/// </summary>
		public void Restore()
		{
            Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Debug, new object[0], "Thread name: " + Thread.CurrentThread.Name);

            // Initialization runs automatically only the first time. DoRestoreFULL and
            // DoRestoreFULLDIFF call InitializeRestore themselves so that each restore gets fresh
            // commands.
            if (!restoreInitialized)
			{
				InitializeRestore();
			}
            
			if (restoreInitialized)
			{
				try
				{
					Connect();

					foreach (SQLServerDatabase db in RestoreDatabases)
					{
						if (db.DoRestore)
						{
							if (NUnitTesting)
							{
								Console.WriteLine("Executing SQL=["+db.RestoreCommand.CommandText+"]");
							}
						    // A CommandTimeout of 0 means no time limit, since restores can run
						    // long.
						    db.RestoreCommand.CommandTimeout = 0;
							db.RestoreCommand.ExecuteNonQuery();
						}
					}
				}
				catch (SqlException e)
				{
					Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(Diagnostics.Interfaces.DiagnosticLevel.Error, new object[0], string.Empty, e.ToString(), e.StackTrace);
                    Disconnect();
                    
					throw;
				}
				finally 
				{
 					Disconnect();
				}
			}
		}
		
		
		/// <summary>
		/// Maps a version string to a product name from its first two parts. For example,
		/// "9.0.3042" gives "MS SQL Server 2005" and "10.50.1600" gives "MS SQL Server 2008 R2". A
		/// string that fails to parse leaves major at 0 and gives "Unknown SQL".
		/// </summary>
		public static string GetSqlName(string version)
		{
		    int major = 0;
		    int minor = 0;

			string productName = "error";
			string versionSuffix = "";
			
			try {
				// eg. 9.0.3042
				string[] items;
				
				// A missing minor part throws inside the try. Any major already parsed is kept,
				// and minor stays 0.
				items = version.Split('.');
				
				major = Convert.ToInt16(items[0]);
				minor = Convert.ToInt16(items[1]);
			} catch {}
			
			// Unlisted majors fall back to the number, e.g. major 13 gives "MS SQL Server 13".
			switch (major)
			{
				case 8: productName = "MS SQL Server 2000";
					break;
				case 9: productName = "MS SQL Server 2005";
					break;
				case 10: productName = "MS SQL Server 2008";
					break;
				case 11: productName = "MS SQL Server 2012";
					break;
				case 0: productName = "Unknown SQL";
					break;
				default: productName = "MS SQL Server "+major;
					break;
			}
			
			// Minor 50 adds " R2" for majors above 6 and ".50" otherwise, e.g. "6.50.201" gives
			// "MS SQL Server 6.50".
			if (minor == 50)
			{
				if (major > 6) {
					versionSuffix = " R2";
				} else {
					versionSuffix = ".50";
				}
			}
			
			return productName+versionSuffix;
		}
	}
}
