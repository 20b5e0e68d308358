using System;
using System.Collections;
using System.IO;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

using IBackendPlugin = GarneVio.Plugins.Interfaces.IBackendPlugin;
using PluginBackupMethod = GarneVio.Plugins.Enums.PluginBackupMethod;
using PluginBackupItemType = GarneVio.Plugins.Enums.PluginBackupItemType;
using PluginBackupItem = GarneVio.Plugins.PluginBackupItem;
using Win32Helper = GarneVio.Client.Shared.SystemCore.Win32.Win32Helper;

namespace GarneVio.Plugins.SystemState
{
    /// <summary>
    /// System State Backup
    /// </summary>
    /// <remarks>
    /// The use of this class is to create a system state backup using "ntbackup.exe backup systemstate".
    /// A restore moves the downloaded backup file to the working directory of ntbackup.
    /// </remarks>
    [Serializable]
    public class SystemStateBackend : PluginBackupItem, IBackendPlugin
    {
        #region variables

        private const bool nUnitTesting = false;

		/// <summary>
		/// Dictates the working directory of ntbackup
		/// </summary>
		private String workingDirectory = null;

		/// <summary>
		/// Program used for the backup -- "ntbackup.exe"
		/// </summary>
		private String program = null;

		/// <summary>
		/// Arguments to the ntbackup system state backup
		/// </summary>
		private String arguments = null;
		
		/// <summary>
		/// The temp location of the "systemstate" to be backed up
		/// </summary>
		private String tempDir = null;

		/// <summary>
		/// The temp file of the systemstate - only filename, not the directory
		/// </summary>
		private String tempFile = null;

        /// <summary>
        /// After the backup is complete, a serialized file is saved on disk for
        /// backup, Insert from GarneVio, and Restore
        /// </summary>
        private String serializedFilename;

        private SystemStateBackend restoreConfig;

        #endregion


        public override bool IsBackupable
        {
            get {
                return this.IsNTBackupPresent();
            }
        }

        #region properties

		/// <summary>
		/// Gets or Sets the working directory of ntbackup
		/// </summary>
		public String WorkingDirectory
		{
			get { return this.workingDirectory; }
			set { this.workingDirectory = value; }
		}

		public String Program
		{
			get { return this.program; }
			set { this.program = value; }
		}

		public String Arguments
		{
			get { return this.arguments; }
			set { this.arguments = value; }
		}

		public String TempDir
		{
			get { return this.tempDir; }
			set { this.tempDir = value; }
		}
		
		public String TempFile
		{
			get { return this.tempFile; }
			set { this.tempFile = value; }
		}

        /// <summary>
        /// Flag to determine if we're testing
        /// </summary>
        public bool NUnitTesting      
        {
            get { return SystemStateBackend.nUnitTesting; }
        }
        
        /// <summary>
        /// filename of serialized objecl
        /// </summary>
        public String SerializedFilename
        {
            get
            {
                if (this.serializedFilename == null)
                {
                    this.serializedFilename = Win32Helper.MapPath(this.TempDir, "systemstate", this.TempFile + ".serialized");
                }
                return this.serializedFilename;
            }
            set
            {
                this.serializedFilename = value;
            }
        }
		
        /// <summary>
        /// Restore configuration object
        /// </summary>
        public SystemStateBackend RestoreConfig
        {
            get { return restoreConfig; }
            set { restoreConfig = value; }
        }
        /// <summary>
        /// zip file name
        /// </summary>
        /// <returns></returns>
        public override String ZipFileName
        {
            get
            {
                return Path.Combine(new FileInfo(this.SerializedFilename).DirectoryName, Text);
            }
        }

        #endregion


        /// <summary>
        /// constuctor
        /// </summary>
        public SystemStateBackend()
        {
        }


        #region Process Mgmt

		/// <summary>
		/// Starts a program with supplied parameters and then waits for the 
		/// program to exit. 
		/// </summary>
		/// <returns></returns>
		/// <remarks>This is a brand new function for this class, and very elementary.  Checks to make sure the
		/// return is 0</remarks>
		public bool Run()
		{
			bool runProgramSuccess = true;
			Process proc = null;

			try {
				// Create process & setup permissions
				proc = new Process();

				proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				proc.StartInfo.WorkingDirectory = this.workingDirectory;
				proc.StartInfo.FileName  = this.program;
				proc.StartInfo.Arguments = this.arguments;
				proc.StartInfo.CreateNoWindow = true;
				proc.StartInfo.UseShellExecute = true;

				// Starting process
				proc.Start();
				proc.WaitForExit();
				int exitCode = proc.ExitCode;
			}
			catch(Exception e) {
				runProgramSuccess = false;
				
				if (SystemStateBackend.nUnitTesting)
				{
					Console.WriteLine("Exception!\n{0}\n{1}", e.Message, e.StackTrace);
				}
			}

			if (SystemStateBackend.nUnitTesting)
			{
				if (proc != null) 
				{
					Console.WriteLine("program exitted with return code [{0}]", proc.ExitCode);
				}
				if (proc == null) 
				{
					Console.WriteLine("Could not start program!");
				}
			}

			if (runProgramSuccess && proc.ExitCode != 0)
			{
				runProgramSuccess = false;
			}

			if (proc != null)
			{
				proc.Dispose();
			}

			return runProgramSuccess;
		}

		/// <summary>
		/// Determine if ntbackup is present in the Windows Registry!
		/// </summary>
		/// <returns></returns>
		public bool IsNTBackupPresent()
		{
			try {
				Microsoft.Win32.RegistryKey ntbackupkey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"Applications\ntbackup.exe");
                return (ntbackupkey != null);		
			}
			catch {
			}

			return false;
		}


        #endregion

        #region Backend Interface Methods - ConfigMethods
        /// <summary>
        /// Loads the SystemStateConfig values
        /// </summary>
        /// <param name="cfg"></param>
        /// <returns></returns>
        public bool LoadConfig(PluginConfig cfg)
        {
            SystemStateConfig config = cfg as SystemStateConfig;

            if (config == null)
            {
                return false;
            }

            // load the config details
            this.TempDir = config.TempDir.Replace("/", "\\");
            this.TempFile = config.TempFile;

            return true;
        }

        public PluginConfig GetConfig()
        {
            return new SystemStateConfig
            {
                TempDir = this.TempDir,
                TempFile = this.TempFile
            };
        }

        public bool Initialize(PluginConfig config)
        {
            if (!this.LoadConfig(config))
            {
                return false;
            }

            return Initialize();
        }

        public bool Initialize()
        {
            return true;
        }
        #endregion

        #region Backend Interface Methods - BackupMethods
        /// <summary>
        /// Give back information for a full System State backup
        /// </summary>
        /// <returns></returns>
        public TreeNode GetBackupItems()
        {
            this.Text = "System State";
            this.FullPath = "\\" + this.Text;
            this.Type = PluginBackupItemType.SystemState;

            return new TreeNode(this.Text)
            {
                Tag = this
            };
        }

        /// <summary>
        /// Give back the tree node for a System State restore
        /// </summary>
        /// <returns></returns>
        public TreeNode GetRestoreItems()
        {
            this.Text = "systemstate";
            this.FullPath = "\\" + this.Text;
            this.Type = PluginBackupItemType.SystemState;

            return new TreeNode(this.Text)
            {
                Tag = this
            };
        }

        public ArrayList GetValidPaths(string fullpath)
        {
            if (GetItemFromPath(fullpath) == null)
            {
                return null;
            }

            return new ArrayList() { this.FullPath };
        }

        public object GetItemFromPath(string fullpath)
        {
            if (fullpath.Equals(this.FullPath))
            {
                return this;
            }

            return null;
        }

        public ArrayList Backup(string fullpath)
        {
            if (GetItemFromPath(fullpath) == null)
            {
                return null;
            }

            return Backup(this);
        }

        /// <summary>
        /// Backup the SystemState, perform a serialization too
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public ArrayList Backup(object item)
        {
            if (!item.GetType().Equals(typeof(SystemStateBackend)))
            {
                return null;
            }

            ArrayList backupFiles = new ArrayList();
            SystemStateBackend systemstate = item as SystemStateBackend;

            bool backupSucceeded = systemstate.Backup();
            if (!backupSucceeded)
            {
				if (this.NUnitTesting)
				{
					Console.WriteLine("Could not backup system state!");
				}
                return null;
            }

            FileInfo temp = new FileInfo(Win32Helper.MapPath(this.TempDir, "systemstate", this.TempFile));

            // if we don't have the requisite directories, we create it.
            if (!Directory.Exists(temp.DirectoryName))
            {
                Directory.CreateDirectory(temp.DirectoryName);
            }

            // let's add our bkf file to the master list of returned files.
            backupFiles.Add(temp.FullName);
            this.Length = temp.Length;

            // now we want to add our serialized object, and add it to the list of returned files
            // and then it will be uploaded along with the .bkf file
            this.Serialize(this);
            temp = new FileInfo(this.SerializedFilename);
            if (!temp.Exists)
            {
                return null;
            }
            backupFiles.Add(temp.FullName);

            return backupFiles;
         }
        #endregion

        #region Backend Interface Methods - RestoreMethods

        /// <summary>
        /// Load the SystemState restore config, the deserialized object
        /// </summary>
        /// <param name="serializedfile"></param>
        /// <returns></returns>
        public bool LoadRestoreConfig(string serializedfile)
        {
            return this.LoadRestoreConfig(serializedfile, true);
        }

        public bool LoadRestoreConfig(string serializedfile, bool reset)
        {
            this.RestoreConfig = this.Deserialize(serializedfile);

            if (this.RestoreConfig == null)
            {
                return false;
            }

            return true;
        }

        public bool DoRestore()
        {
            this.WorkingDirectory = restoreConfig.WorkingDirectory;
            this.TempDir = restoreConfig.TempDir;
            this.TempFile = restoreConfig.TempFile;

            bool success = true;
            String source = Win32Helper.MapPath(this.TempDir, this.TempFile);
            String destination = Win32Helper.MapPath(this.WorkingDirectory, this.TempFile);

            try
            {
                File.Move(source, destination);
            }
            catch (Exception)
            {
                success = false;
                if (NUnitTesting)
                {
                    Console.WriteLine("Could not move systemstate restore file to working directory!");
                }
            }

            return success;
        }
        #endregion

        #region Serialization / Deserialization
        /// <summary>
        /// Serializes the object
        /// </summary>
        /// <param name="systemState"></param>
        /// <returns></returns>
        public void Serialize(SystemStateBackend systemstate)
        {
            try
            {
                using (FileStream fs = new FileStream(systemstate.SerializedFilename, FileMode.Create))
                {
                    IFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(fs, systemstate);
                }
            }
            catch
            {
                try { File.Delete(systemstate.SerializedFilename); } catch { }
            }
        }

        /// <summary>
        /// Deserializes and SystemStateBackend object
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public SystemStateBackend Deserialize(String filename)
        {
            SystemStateBackend systemstate = null;

            try
            {
                using (FileStream fs = new FileStream(filename, FileMode.Open))
                {
                    systemstate = this.Deserialize(fs);
                }
            }
            catch
            {
            }

            return systemstate;
        }

        public SystemStateBackend Deserialize(FileStream stream)
        {
            try
            {
                IFormatter formatter = new BinaryFormatter();
                formatter.Binder = new AllowedTypesSerializationBinder(typeof(SystemStateBackend), typeof(PluginBackupItemType), typeof(PluginBackupMethod),
                    typeof(GarneVio.Client.Shared.Common.CheckBoxStates), typeof(ArrayList));
                return formatter.Deserialize(stream) as SystemStateBackend;
            }
            catch
            {
            }

            return null;
        }
        #endregion

        #region Backup and Restore Methods

        /// <summary>
        /// Backs up the System State on the system
        /// </summary>
        /// <returns></returns>
        public bool Backup()
        {        
			this.WorkingDirectory = Path.GetPathRoot(Environment.CurrentDirectory);
			this.Program = "ntbackup";
			this.Arguments = "backup systemstate";

            DateTime dt = DateTime.Now;

            // construct the full temp file name
            this.TempFile = "systemstate." + 
                               dt.Year.ToString("d4") +
                               dt.Month.ToString("d2") +
                               dt.Day.ToString("d2") +
                               "." +
                               dt.Hour.ToString("d2") +
                               dt.Minute.ToString("d2") +
                               dt.Second.ToString("d2") +
                               ".bkf";
            this.serializedFilename = null;
            
            String tempLocation = Win32Helper.MapPath(this.TempDir, "systemstate", this.TempFile);
            FileInfo temp = new FileInfo(tempLocation);

            // if we don't have the requisite directories, we create it.
            if (!Directory.Exists(temp.DirectoryName))
            {
                Directory.CreateDirectory(temp.DirectoryName);
            }

            // build the args
			this.Arguments += " /J \"GarneVio system state backup\"";
			this.Arguments += " /F \"" + tempLocation + "\"";
			this.Arguments += " /V:yes";
			if (this.NUnitTesting) {
				Console.WriteLine("Executing from {0}:\n{1}", this.WorkingDirectory, String.Format("{0} {1}", this.Program, this.Arguments));
			}
            bool backupSuccess = Run();

            if (backupSuccess)
            {
                // So now we know that ntbackup returned with no problems.  But, it is known
                // that ntbackup may have a corrupt bkf or not be comprehensive.  We want to 
                // check the event logs for an indication of success or failure, and we do
                // that by scanning the last 200 entries of the Application log.
                EventLog applicationLog = new EventLog();
                applicationLog.Log = "Application";
				for (int index = applicationLog.Entries.Count - 1; 
					 index >= applicationLog.Entries.Count - 200 &&
					 index >= 0; index--) {

					EventLogEntry entry = applicationLog.Entries[index];

					if (entry.Source.Equals("NTBackup")) {
						// Event 8019 indicates something about "ntbackup completed"
						// Event 8001 indicates successful backup of system state
						if (entry.EventID == 8019 || entry.EventID == 8001) {
							// this section ifs the evetn is not an error, then we know
							// NTBackup was successful
							if (EventLogEntryType.Error != entry.EntryType) {
								// NTBackup succeeded
								break;
							}

							// else ntbackup failed!
							backupSuccess = false;
							break;
						}
					}
				}
            }
            return backupSuccess;
        }

        /// <summary>
        /// Restore the systemstate
        /// </summary>
        /// <returns></returns>
        public bool Restore()
        {
            if (NUnitTesting)
            {
                Console.WriteLine("Restore must be performed manually using ntbackup!");
                return true; 
            }

            return false; 
        }
        #endregion
    }
}
