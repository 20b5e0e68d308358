/*
 * Wraps a native ESE backup and restore helper so the plugin host can list, back up and restore
 * the Exchange storage groups and databases of the local machine. Initialize walks the server tree
 * that the helper returns. For the local Exchange node it opens a backup session only to read the
 * storage groups and databases, which GetBackupItems, GetStorageGroups and GetValidPaths then
 * expose by path. A backup runs as BackupPrepare, then for each storage group BackupSetup, file
 * reads into temporary files and end calls, and finishes with BackupEnd, which also replaces the
 * helper. Restores are queued from serialized ESEDatabaseBackupInfo files by LoadRestoreConfig and
 * replayed by DoRestore as a full or full-plus-differential ESE restore session. Native string
 * lists cross the boundary as zero-separated UTF-16 sequences, built and split by
 * ESECombineStrings and ESESplitStrings.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.DirectoryServices;
using System.Data;
using System.Text;
using System.Threading;
using System.Net;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using GarneVio.Plugins.Interfaces;
using GarneVio.Diagnostics;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Logging;
using GarneVio.KnownObjects;
using GarneVio.Plugins.Enums;
using GarneVio.Plugins.ExchangeServer.Exceptions;
using GarneVio.Client.Shared.Generic;
using GarneVio.Resources;
using GarneVio.ExchangeVssHelper;
using Microsoft.Win32;

namespace GarneVio.Plugins.ExchangeServer
{
    [Serializable]
    public partial class ExchangeServerBackend : IDisposable, IBackendPlugin
    {
        /// <summary>
        /// Results of the helper calls are compared with these named codes. S_OK is the only result
        /// the backup paths treat as success.
        /// </summary>
        private const Int32 S_OK = 0;
        /// <summary>
        /// InitializeStoreBackup turns the three F_MISSING_* codes and
        /// F_NOINCREMENTAL_WITHCIRCULARLOGGING into ExchangeNeedFullBackup. GetLogFiles and
        /// BackupExchangeFiles do the same for a subset of them.
        /// </summary>
        private const Int32 F_MISSING_FULL_BACKUP = -939523536;
        private const Int32 F_MISSING_BACKUP_FILES = -939523534;
        private const Int32 F_MISSING_CURRENT_LOG_FILES = -939523531;
        private const Int32 F_NOINCREMENTAL_WITHCIRCULARLOGGING = -939523570;
        /// <summary>
        /// Declared unsigned because the value does not fit in Int32. The restore methods cast each
        /// RestoreOpenFile result to UInt32 and continue only when it equals this value exactly.
        /// Any other result, zero included, closes the session with abort and throws.
        /// </summary>
        private const UInt32 AVSSFAIL = 3355381669;
        
        /// <summary>
        /// When set, Serialize, RestoreAddDatabase and RestoreCopyFiles also print file names to
        /// the console.
        /// </summary>
        private bool nUnitTesting;

        private string exchangeHost;

        private string annotation;

        /// <summary>
        /// Null whenever the native helper failed to initialize or was disposed. Every ESE wrapper
        /// below dereferences it, so those wrappers need ESEInitialized to be true.
        /// </summary>
        private ESEHelper ESEHelper;

        /// <summary>
        /// Root of the managed server tree built by GetServerList. It stays null until Initialize
        /// succeeds, and the path lookups return null while it is null.
        /// </summary>
        private ESEBackupNodeTree serverList;

        private ArrayList applicationInfo;

        /// <summary>
        /// BackupPrepare replaces this list rather than clearing it, because GetAllRecursive hands
        /// each list object to an application. Replacing it keeps the storage groups of earlier
        /// applications intact.
        /// </summary>
        private ArrayList storageGroupInfo;

        /// <summary>
        /// Size that ESE reported for the file opened last. It bounds the read loops.
        /// </summary>
        private long currentBackupFileSize;

        private long currentBackupFileBytesRead;

        /// <summary>
        /// Bytes written to output files, summed across files until BackupExchangeDatabase resets
        /// it.
        /// </summary>
        private long totalBytesRead;

        private string tempDirectory;

        private bool exchangeActive;

        /// <summary>
        /// Restore configs in load order. DoRestore reads only entries 0 and 1.
        /// </summary>
        private ArrayList restoreConfigs;

        /// <summary>
        /// Chains to the host constructor with the local machine name, so both constructors create
        /// the native helper the same way.
        /// </summary>
        public ExchangeServerBackend()
            : this(Environment.MachineName)
        {
        }

        /// <summary>
        /// The helper created here is disposed and dropped when it reports that it is not
        /// initialized. ESEInitialized then stays false, and Initialize returns false without any
        /// native call. The annotation defaults to the store name that InitializeServerBackup later
        /// passes to BackupPrepare.
        /// </summary>
        public ExchangeServerBackend(string server)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { server }, "Thread name: " + Thread.CurrentThread.Name);

            this.ExchangeHost = server;
            this.ESEHelper = new ESEHelper();

            if (!this.ESEHelper.IsInitialized())
            {
                this.ESEHelper.Dispose();
                this.ESEHelper = null;
            }

            this.applicationInfo = new ArrayList();
            this.storageGroupInfo = new ArrayList();
            this.Annotation = "Microsoft Information Store";
            this.nUnitTesting = false;
        }

        /// <summary>
        /// The finalizer uses the same Dispose. Dispose nulls the field, so a second run finds
        /// nothing to release.
        /// </summary>
        ~ExchangeServerBackend()
        {
            this.Dispose();
        }

        public void Dispose()
        {
            if (this.ESEHelper != null)
            {
                this.ESEHelper.Dispose();
                this.ESEHelper = null;
            }
        }
        /// <summary>
        /// Checks the keys newest first and returns on the first one found. A machine with both the
        /// v15 and v14 keys reports Exchange2013, and a machine with none of the three keys reports
        /// NotInstalled.
        /// </summary>
        public static ExchangeVersion InstalledExchangeVersion
        {
            get
            {
                if (KeyExists(@"SOFTWARE\Microsoft\ExchangeServer\v15"))
                {
                    return ExchangeVersion.Exchange2013;
                }
                if (KeyExists(@"SOFTWARE\Microsoft\ExchangeServer\v14"))
                {
                    return ExchangeVersion.Exchange2010;
                }
                if (KeyExists(@"SOFTWARE\Microsoft\Exchange\v8.0"))
                {
                    return ExchangeVersion.Exchange2003;
                }

                return ExchangeVersion.NotInstalled;
            }
        }

        /// <summary>
        /// True when the key exists under HKEY_LOCAL_MACHINE; the opened key is closed again.
        /// </summary>
        private static bool KeyExists(string key)
        {
            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(key))
            {
                return rk != null;
            }
        }

        /// <summary>
        /// Rebuilds from scratch: Dispose drops the current helper, a new helper is created and, if
        /// it initializes, Initialize re-reads the server tree and storage groups. False means
        /// either that the helper failed to start or that GetAll returned a non-zero ESE code.
        /// </summary>
        public bool Refresh()
        {
            this.Dispose();
            this.ESEHelper = new ESEHelper();
            if (!this.ESEHelper.IsInitialized())
            {
                this.ESEHelper.Dispose();
                this.ESEHelper = null;
                return false;
            }
            return this.Initialize();
        }

        /// <summary>
        /// Reports only whether the helper object exists. The constructor, Refresh and Dispose null
        /// it when it cannot be used.
        /// </summary>
        public bool ESEInitialized
        {
            get
            {
                if (this.ESEHelper != null)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// GetAll, InitializeServerBackup and GetConfig read this property, so they use the local
        /// machine name whatever LoadConfig or the setter stored.
        /// </summary>
        public string ExchangeHost
        {

            // Zawsze zwraca lokalne dane.
            get { return Environment.MachineName; }
            set { this.exchangeHost = value; }
        }

        public string Annotation
        {
            get { return this.annotation; }
            set { this.annotation = value; }
        }

        public ESEBackupNodeTree ServerList
        {
            get { return this.serverList; }
            set { this.serverList = value; }
        }

        /// <summary>
        /// After GetAllRecursive a tree node may hold the same list object in its Applications, so
        /// assigning a new list here does not change that node.
        /// </summary>
        public ArrayList ApplicationInfo
        {
            get { return this.applicationInfo; }
            set { this.applicationInfo = value; }
        }

        public ArrayList StorageGroupInfo
        {
            get { return this.storageGroupInfo; }
            set { this.storageGroupInfo = value; }
        }

        /// <summary>
        /// BackupOpenFile writes this value, and BackupReadFile and BackupReadDummyFile read it as
        /// their loop bound, so it has to be set before either read.
        /// </summary>
        public long CurrentBackupFileSize
        {
            get { return this.currentBackupFileSize; }
            set { this.currentBackupFileSize = value; }
        }

        public long CurrentBackupFileBytesRead
        {
            get { return this.currentBackupFileBytesRead; }
            set { this.currentBackupFileBytesRead = value; }
        }

        public long TotalBytesRead
        {
            get { return this.totalBytesRead; }
            set { this.totalBytesRead = value; }
        }

        public bool NUnitTesting
        {
            get { return this.nUnitTesting; }
            set { this.nUnitTesting = value; }
        }

        /// <summary>
        /// Fallback temp directory for restores. LoadRestoreConfig copies it into each config
        /// unless asked to keep the serialized value, and both restore methods fill it in when a
        /// config's own value is null.
        /// </summary>
        public string TempDirectory
        {
            get { return this.tempDirectory; }
            set { this.tempDirectory = value; }
        }

        public bool ExchangeActive
        {
            get { return this.exchangeActive; }
            set { this.exchangeActive = value; }
        }

        public ArrayList RestoreConfigs
        {
            get { return this.restoreConfigs; }
            set { this.restoreConfigs = value; }
        }
        #region helpers
        public bool IsCircular(string storageGroupName)
        {
            // Without a reachable directory (no domain, or no LDAP here) circular logging is taken as off:
            // ESE itself then refuses an incremental backup of a circular-logged group with
            // F_NOINCREMENTAL_WITHCIRCULARLOGGING, which asks for a full backup.
            try
            {
                return this.IsCircularInDirectory(storageGroupName);
            }
            catch (Exception e)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { storageGroupName }, "Circular logging not read from the directory: " + e.Message);
                // Only the message is traced, so a caller cannot tell a failed lookup from a group
                // whose circular logging is off.
                return false;
            }
        }

        /// <summary>
        /// Finds the storage group's directory object under the Exchange configuration container
        /// and reads its circular-log attribute. It returns false when no group matches. The domain
        /// is taken from the local DNS host name, so the lookup works only where that name carries
        /// the domain.
        /// </summary>
        private bool IsCircularInDirectory(string storageGroupName)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[1], "Thread name: " + Thread.CurrentThread.Name);

            bool circularlogging = false;

            // Get Domain name.
            string hostName = Dns.GetHostByName("LocalHost").HostName;
            // Everything after the first dot is treated as the domain, so "a.b.c" gives "b.c".
            // With no dot, IndexOf returns -1 and Substring(0) keeps the whole host name, which is
            // then used as the LDAP server name.
            int domain = hostName.IndexOf(".");
            string domainName = hostName.Substring(domain + 1);

            // Get base LDAP path.
            string dePath = string.Format("LDAP://{0}", domainName);
            string LDAPBase = null;
            // If this fails because it cannot access "distinguishedName"
            using (DirectoryEntry domainRoot = new DirectoryEntry(dePath))
            {
                // The root entry's distinguishedName, such as DC=b,DC=c, becomes the suffix of the
                // configuration path below. If the property is missing, indexing [0] throws, and
                // IsCircular turns that into false.
                Object objLDAPBase = domainRoot.Properties["distinguishedName"][0];
                LDAPBase = (string)objLDAPBase;
            }

            // Now we can search the services/config section..
            dePath = string.Format("LDAP://CN=Microsoft Exchange,CN=Services,CN=Configuration,{0}", LDAPBase);

            using (DirectoryEntry deRootExchange = new DirectoryEntry(dePath))
            {
                using (DirectorySearcher storageGroupSearcher = new DirectorySearcher(deRootExchange))
                {
                    storageGroupSearcher.PropertiesToLoad.Add("canonicalName");
                    storageGroupSearcher.PropertiesToLoad.Add("msExchESEParamCircularLog");

                    // Only storage group objects are returned, each loaded with just the two
                    // properties requested above.
                    storageGroupSearcher.Filter = "(objectClass=msExchStorageGroup)";
                    using (SearchResultCollection storageGroups = storageGroupSearcher.FindAll())
                    {
                        for (int i = 0; i < storageGroups.Count; i++)
                        {
                            string SGName = storageGroups[i].Properties["canonicalName"][0].ToString();
                            // Canonical names end in ".../<server>/InformationStore/<group>". The
                            // suffix test therefore picks the group with this name on the local
                            // server. The first match wins and ends the loop, and the comparison
                            // is case-sensitive.
                            if (SGName.EndsWith("/" + Environment.MachineName + "/InformationStore/" + storageGroupName))
                            {
                                // Any non-zero attribute value counts as circular logging on. The
                                // cast needs the attribute to be present and to be an int;
                                // otherwise the exception ends the lookup.
                                circularlogging = (((int)storageGroups[i].Properties["msExchESEParamCircularLog"][0] == 0) ? false : true);
                                break;
                            }
                        }
                    }
                }
            }
            return circularlogging;
        }

        /// <summary>
        /// Splits an HRESULT-style code into its bit fields and prints them to the console; nothing
        /// is returned or logged. Example: 0x80070005 read as an int gives severity 2, customer 0,
        /// reserved 0, facility 0x7 and code 0x5. The masks remove the sign bits that the
        /// arithmetic shift copies in for negative values.
        /// </summary>
        public void DisplayESEResult(int error)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { error }, "Thread name: " + Thread.CurrentThread.Name);

            int severity = (error >> 30) & 3;
            int customerCode = (error >> 29) & 1;
            int reserved = (error >> 28) & 1;
            int facility = (error >> 16) & 0xFFF;
            int code = (error >> 0) & 0xFFFF;

            Console.WriteLine("Severity:[0x" + severity.ToString("x") + "]");
            Console.WriteLine("CustomerCode:[0x" + customerCode.ToString("x") + "]");
            Console.WriteLine("Reserved:[0x" + reserved.ToString("x") + "]");
            Console.WriteLine("Facility:[0x" + facility.ToString("x") + "]");
            Console.WriteLine("Code:[0x" + code.ToString("x") + "]");
        }
        #endregion

        #region json like serialization
        /// <summary>
        /// Reads a native list of UTF-16 strings into managed strings. Each string ends with a zero
        /// character, and one extra zero ends the list. Example: memory holding "ab\0c\0\0" gives
        /// ["ab", "c"]. A null pointer gives an empty list. An empty string inside the list would
        /// stop reading early, because it looks the same as the final terminator.
        /// </summary>
        private ArrayList ESESplitStrings(IntPtr stringsPtr)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { stringsPtr }, "Thread name: " + Thread.CurrentThread.Name);

            ArrayList array = new ArrayList();
            StringBuilder curString = new StringBuilder();

            if (IntPtr.Zero == stringsPtr)
                return array;

            Boolean bEmpty = false;
            Int32 i = 0;
            while (!bEmpty)
            {
                Int16 wChar;

                // Each character is read as a 16-bit value at byte offset i*2, and then i
                // advances. The terminating zero is consumed as well, so the next outer pass
                // starts at the first character of the next string.
                while (((wChar = Marshal.ReadInt16(stringsPtr, i++ * 2)) != 0))
                {
                    curString.Append((char)wChar);
                }

                if (curString.Length == 0)
                    bEmpty = true;

                if (!bEmpty)
                {
                    array.Add(curString.ToString());
                    curString = new StringBuilder();
                }
            }
            return array;
        }
        /// <summary>
        /// Builds the same layout for the native side: each string followed by '\0', then one more
        /// '\0'. ["ab", "c"] becomes "ab\0c\0\0", and an empty list becomes a single "\0". Every
        /// element must be a string, or the foreach cast throws.
        /// </summary>
        private string ESECombineStrings(ArrayList strings)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { strings }, "Thread name: " + Thread.CurrentThread.Name);

            StringBuilder sb = new StringBuilder();
            char zeroTerm = '\0';
            foreach (string s in strings)
            {
                sb.Append(s);
                sb.Append(zeroTerm);
            }
            sb.Append(zeroTerm);
            return sb.ToString();
        }
        #endregion

        #region interface implementation
        /// <summary>
        /// Accepts only an ExchangeServerConfig. Any other type, or null, returns false and leaves
        /// the current settings unchanged.
        /// </summary>
        public bool LoadConfig(PluginConfig cfg)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { cfg }, "Thread name: " + Thread.CurrentThread.Name);

            ExchangeServerConfig esCfg = cfg as ExchangeServerConfig;
            if (esCfg == null)
                return false;

            this.ExchangeActive = esCfg.Active;
            this.ExchangeHost = esCfg.HostName;
            this.TempDirectory = esCfg.TempDir;

            return true;
        }

        /// <summary>
        /// Builds a fresh config from the current state. HostName comes from the ExchangeHost
        /// getter and is therefore the local machine name.
        /// </summary>
        public PluginConfig GetConfig()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { }, "Thread name: " + Thread.CurrentThread.Name);

            ExchangeServerConfig esCfg = new ExchangeServerConfig();
            esCfg.Active = this.ExchangeActive;
            esCfg.HostName = this.ExchangeHost;
            esCfg.TempDir = this.TempDirectory;
            return esCfg;
        }

        /// <summary>
        /// Loading the config and ESE discovery must both succeed. A rejected config returns false
        /// before any native call.
        /// </summary>
        public bool Initialize(PluginConfig config)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { config }, "Thread name: " + Thread.CurrentThread.Name);

            if (!this.LoadConfig(config))
                return false;

            return this.Initialize();
        }

        /// <summary>
        /// Returns false without any native call when the helper is missing. Otherwise it returns
        /// true only when GetAll ends with ESE result 0, which has filled ServerList and the
        /// storage groups of the local node.
        /// </summary>
        public bool Initialize()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { }, "Thread name: " + Thread.CurrentThread.Name);

            bool success = false;
            if (!this.ESEInitialized)
                return success;

            if (this.GetAll() == 0)
                success = true;

            return success;
        }

        /// <summary>
        /// Returns null before Initialize has built a server list, and also while Exchange is
        /// inactive, because node then stays null. The tree itself is built by ESEBackupNodeTree,
        /// with false as the second argument.
        /// </summary>
        public TreeNode GetBackupItems()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { }, "Thread name: " + Thread.CurrentThread.Name);

            if (this.serverList == null)
                return null;

            TreeNode node = null;

            if (ExchangeActive)
                this.serverList.GetBackupItems(ref node, false);

            return node;
        }

        /// <summary>
        /// Same as the overload above, but it fills the caller's root and passes true. Root becomes
        /// null when there is no server list or Exchange is inactive.
        /// </summary>
        public void GetBackupItems(ref TreeNode root)
        {
            if (this.serverList == null)
            {
                root = null;
                return;
            }

            if (ExchangeActive)
                this.serverList.GetBackupItems(ref root, true);
            else
                root = null;
        }

        /// <summary>
        /// Restore items are not read from Exchange; each call returns a new empty node.
        /// </summary>
        public TreeNode GetRestoreItems()
        {
            return new TreeNode();
        }

        /// <summary>
        /// Maps a tree path to storage group identifiers. A store gives its own full path, a
        /// storage group gives its name, and a server node gives the names of all its storage
        /// groups. The result is null when the path does not resolve and an empty list for any
        /// other item type. An item has a single Type, so at most one of the three tests matches.
        /// </summary>
        public ArrayList GetStorageGroups(string fullpath)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { fullpath }, "Thread name: " + Thread.CurrentThread.Name);

            // Sanity since GetItemFromPath can fail, we return
            // if null is return from this.
            object selectedItem = this.GetItemFromPath(fullpath);

            if (selectedItem == null)
                return null;

            ArrayList retValue = new ArrayList();

            if ((selectedItem as PluginBackupItem).Type == PluginBackupItemType.ExchangeStore)
            {
                retValue.Add((selectedItem as ESEDatabaseBackupInfo).FullPath);
            }
            if ((selectedItem as PluginBackupItem).Type == PluginBackupItemType.ExchangeStorageGroup)
            {
                retValue.Add((selectedItem as ESEBackupInfo).Name);
            }
            if ((selectedItem as PluginBackupItem).Type == PluginBackupItemType.ExchangeServerNode)
            {
                foreach (ESEBackupInfo esei in (selectedItem as ESEBackupNodeTree).GetStorageGroups(true))
                {
                    retValue.Add(esei.Name);
                }
            }
            return retValue;
        }

        /// <summary>
        /// Like GetStorageGroups, but always expands down to database file paths. A store gives one
        /// path, a storage group gives each of its databases, and a server node gives every
        /// database of every storage group below it.
        /// </summary>
        public ArrayList GetValidPaths(string fullpath)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { fullpath }, "Thread name: " + Thread.CurrentThread.Name);

            // Sanity since GetItemFromPath can fail, we return
            // if null is return from this.
            object selectedItem = this.GetItemFromPath(fullpath);

            if (selectedItem == null)
                return null;

            ArrayList retValue = new ArrayList();

            if ((selectedItem as PluginBackupItem).Type == PluginBackupItemType.ExchangeStore)
            {
                retValue.Add((selectedItem as ESEDatabaseBackupInfo).FullPath);
            }
            if ((selectedItem as PluginBackupItem).Type == PluginBackupItemType.ExchangeStorageGroup)
            {
                foreach (ESEDatabaseBackupInfo edbi in (selectedItem as ESEBackupInfo).Databases)
                {
                    retValue.Add(edbi.FullPath);
                }
            }
            if ((selectedItem as PluginBackupItem).Type == PluginBackupItemType.ExchangeServerNode)
            {
                foreach (ESEBackupInfo esei in (selectedItem as ESEBackupNodeTree).GetStorageGroups(true))
                {
                    foreach (ESEDatabaseBackupInfo edbi in esei.Databases)
                    {
                        retValue.Add(edbi.FullPath);
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Resolves the path with Locate, starting at the root built by Initialize. Returns null
        /// until that tree exists.
        /// </summary>
        public object GetItemFromPath(string fullpath)
        {
            if (this.serverList == null)
                return null;

            return this.serverList.Locate(fullpath);
        }

        /// <summary>
        /// Loads a serialized restore config from file.
        /// </summary>
        /// <param name="serializedfile">The file the restore config should be loaded from.</param>
        /// <returns>Will return true whenever a restore can be initiatid. Will return false whenever more restoreconfigs should be added to the restore.</returns>
        public bool LoadRestoreConfig(string serializedfile)
        {
            return this.LoadRestoreConfig(serializedfile, true, false);
        }
        public bool LoadRestoreConfig(string serializedFile, bool reset)
        {
            return this.LoadRestoreConfig(serializedFile, reset, false);
        }
        /// <summary>
        /// Appends one deserialized database config to RestoreConfigs, creating a new list when
        /// reset is true or none exists yet. A FULL config returns true to mark the chain complete;
        /// any other method returns false and expects another call with reset false. DoRestore
        /// reads the differential at index 0 and the full backup at index 1, so a
        /// full-plus-differential restore loads the differential file first and the full file
        /// second.
        /// </summary>
        public bool LoadRestoreConfig(string serializedfile, bool reset, bool useTempDirFromSerializedFile)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { serializedfile, reset, useTempDirFromSerializedFile }, "Thread name: " + Thread.CurrentThread.Name);

            // Sanity.
            ESEDatabaseBackupInfo config = this.Deserialize(serializedfile);

            // Deserialize traces read and format errors and returns null. An unreadable file, or
            // one whose root object is another type, therefore ends here with false and leaves
            // RestoreConfigs untouched.
            if (config == null)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { serializedfile, reset, useTempDirFromSerializedFile }, "null == config,  Return false!!!! ");

                return false;
            }

            // Set temporary directory to one specified by caller.
            if (!useTempDirFromSerializedFile)
                config.TempDirectory = this.TempDirectory;

            // Addconfig to queue.
            if (this.RestoreConfigs == null || reset)
                this.RestoreConfigs = new ArrayList();

            this.RestoreConfigs.Add(config);

            // Check for last needed backup
            if (config.Method == BackupMethod.FULL)
                return true;

            return false;
        }

        /// <summary>
        /// Picks the restore path from the first queued config. FULL is restored alone.
        /// DIFFERENTIAL needs a FULL config in second place, and then both are restored. Any other
        /// method, a missing second entry, or a second entry that is not FULL returns false without
        /// touching ESE. Entries after index 1 are ignored.
        /// </summary>
        public bool DoRestore()
        {
            // Sanity.
            if (this.RestoreConfigs == null || this.RestoreConfigs.Count < 1)
                return false;

            // Check if FULL or FULL+DIFF
            ESEDatabaseBackupInfo config = (this.RestoreConfigs[0] as ESEDatabaseBackupInfo);
            if (config.Method == BackupMethod.FULL)
                return this.DoRestoreFULL(config);
            else if (config.Method == BackupMethod.DIFFERENTIAL)
            {
                // Sanity.
                if (this.RestoreConfigs.Count < 2)
                    return false;

                ESEDatabaseBackupInfo configFull = (this.RestoreConfigs[1] as ESEDatabaseBackupInfo);
                if (configFull.Method == BackupMethod.FULL)
                    return this.DoRestoreFULLDIFF(configFull, config);
            }
            return false;
        }

        /// <summary>
        /// Runs one ESE restore session for a full backup. The order is: open the session for the
        /// storage group, register the database with its restore file names, open each database
        /// stream, copy the files to the paths ESE returned, open the log files, save the
        /// environment, complete and close. A failed step closes the session with abort and throws,
        /// so no later step runs. The database needs a Parent storage group, which
        /// ReadESEInstanceBackupInfo sets when configs are first read.
        /// </summary>
        public bool DoRestoreFULL(ESEDatabaseBackupInfo database)
        {
            // Set temporary directory to default on if not set.
            if (database.TempDirectory == null)
                database.TempDirectory = this.TempDirectory;

            // Get storage group information..
            ESEBackupInfo storageGroup = database.Parent;

            if (storageGroup == null)
                throw new Exception("No storage group related to database..");

            Int32 hr;
            // Initiate Restore
            hr = this.RestoreOpen(storageGroup.ExchangeHost, storageGroup.Annotation, storageGroup.Name, database.TempDirectory);
            if (hr != 0)
            {
                this.RestoreClose(RestoreCloseStatus.RESTORE_CLOSE_ABORT);
                throw new Exception("Could not initialize restore operation!");
            }

            // Add Exchange Database streams
            database.RestoreDBFiles = new ArrayList();

            foreach (string database_stream in database.Streams)
            {
                FileInfo inputFile = new FileInfo(database_stream);
                FileInfo outputFile = new FileInfo(database.RenderTempFileName(inputFile));
                database.RestoreDBFiles.Add(outputFile);
            }

            hr = this.RestoreAddDatabase(database);

            if (hr != 0)
            {
                this.RestoreClose(RestoreCloseStatus.RESTORE_CLOSE_ABORT);
                throw new Exception("Could not add database for restore!");
            }

            // The open calls use the original stream names, not the temp copies.
            foreach (string database_stream in database.Streams)
            {
                Tracing.Instance.TraceMessage(this, "Adding database file " + database_stream + " to restore.");

                hr = this.RestoreOpenFile(database_stream);
                UInt32 uerr = (UInt32)hr;

                if (AVSSFAIL != uerr)
                {
                    this.RestoreClose(RestoreCloseStatus.RESTORE_CLOSE_ABORT);
                    throw new Exception("Error while opening files during restore!");
                }
            }

            // Copy database and log files to restore destination...
            Tracing.Instance.TraceMessage(this, "Restoring (copying) database files.");

            // Copies RestoreDBFiles[i] to RestoreDBTempFiles[i]. A copy error makes it return 1,
            // which aborts the restore here.
            hr = this.RestoreCopyFiles(database);

            if (hr != 0)
            {
                this.RestoreClose(RestoreCloseStatus.RESTORE_CLOSE_ABORT);
                throw new Exception("Error while copying files for restore!");
            }

            database.RestoreLogFiles = new ArrayList();

            // Log temp names are rendered from the storage group's BackupLogFiles, which
            // BackupExchangeLogsAndPatchs fills during backup. The deserialized Parent must still
            // carry that list.
            foreach (FileInfo log_file in database.Parent.BackupLogFiles)
            {
                FileInfo outputFile = new FileInfo(database.RenderTempFileName(log_file, true));
                database.RestoreLogFiles.Add(outputFile);
            }

            foreach (FileInfo file in database.RestoreLogFiles)
            {
                string logfile = file.FullName;
                Tracing.Instance.TraceMessage(this, "Adding Log File '" + logfile + "'");
                hr = this.RestoreOpenFile(logfile);
                UInt32 uerr = (UInt32)hr;

                if (AVSSFAIL != uerr)
                {
                    this.RestoreClose(RestoreCloseStatus.RESTORE_CLOSE_ABORT);
                    throw new Exception("Error while opening log files during restore!");
                }
            }

            Tracing.Instance.TraceMessage(this, "Saving restore environment.");

            hr = this.RestoreSaveEnvironment();

            if (hr != 0)
            {
                this.RestoreClose(RestoreCloseStatus.RESTORE_CLOSE_ABORT);
                throw new Exception("Could not save restore environment for Exchange!");
            }

            Tracing.Instance.TraceMessage(this, "Completing restore (control back to ESE)\n"
                + "Temp Dir: " + database.TempDirectory + "\n"
                + "SG Name: " + storageGroup.Name);

            // The temp directory serves as both the checkpoint path and the log path, and the
            // storage group name selects the instance.
            hr = this.RestoreComplete(database.TempDirectory, storageGroup.Name);

            if (hr != 0)
            {
                this.RestoreClose(RestoreCloseStatus.RESTORE_CLOSE_ABORT);
                throw new Exception("Could not finalize Exchange RESTORE process!");
            }

            Tracing.Instance.TraceMessage(this, "Closing restore.");

            // Reached only when every step succeeded, so only here is the session closed normally
            // instead of with abort.
            this.RestoreClose(RestoreCloseStatus.RESTORE_CLOSE_NORMAL);

            return true;
        }

        /// <summary>
        /// Restores a full backup and then adds a differential's logs within the same restore
        /// sequence. The full part follows DoRestoreFULL up to saving the environment. The session
        /// is then closed normally and reopened, the differential's log files are opened, the
        /// environment is saved again, and the restore is completed once. Both configs get the
        /// default temp directory when theirs is null, but reopen and complete use only the full
        /// config's directory.
        /// </summary>
        public bool DoRestoreFULLDIFF(ESEDatabaseBackupInfo full, ESEDatabaseBackupInfo differential)
        {
            Tracing.Instance.TraceMessage(this, "Starting DIFFERENTIAL restore.");

            // Set temporary directory to default on if not set.
            if (full.TempDirectory == null)
                full.TempDirectory = this.TempDirectory;

            if (differential.TempDirectory == null)
                differential.TempDirectory = this.TempDirectory;

            // Get storage group information..
            ESEBackupInfo storageGroup = full.Parent;

            if (storageGroup == null)
                throw new Exception("No storage group related to database..");

            Int32 hr;
            // Initiate Restore
            hr = this.RestoreOpen(storageGroup.ExchangeHost, storageGroup.Annotation, storageGroup.Name, full.TempDirectory);
            if (hr != 0)
            {
                this.RestoreClose(RestoreCloseStatus.RESTORE_CLOSE_ABORT);
                throw new Exception("Could not initialize restore operation!");
            }

            // Add Exchange Database streams
            full.RestoreDBFiles = new ArrayList();

            foreach (string database_stream in full.Streams)
            {
                FileInfo inputFile = new FileInfo(database_stream);
                FileInfo outputFile = new FileInfo(full.RenderTempFileName(inputFile));
                full.RestoreDBFiles.Add(outputFile);
            }

            hr = this.RestoreAddDatabase(full);

            if (hr != 0)
            {
                this.RestoreClose(RestoreCloseStatus.RESTORE_CLOSE_ABORT);
                throw new Exception("Could not add database for restore!");
            }

            UInt32 uerr;

            foreach (string database_stream in full.Streams)
            {
                hr = this.RestoreOpenFile(database_stream);
                uerr = (UInt32)hr;

                if (AVSSFAIL != uerr)
                {
                    this.RestoreClose(RestoreCloseStatus.RESTORE_CLOSE_ABORT);
                    throw new Exception("Error while opening files during restore!");
                }
            }

            // Copy database and log files to restore destination...
            hr = this.RestoreCopyFiles(full);

            if (hr != 0)
            {
                this.RestoreClose(RestoreCloseStatus.RESTORE_CLOSE_ABORT);
                throw new Exception("Error while copying files for restore!");
            }

            full.RestoreLogFiles = new ArrayList();

            foreach (FileInfo log_file in full.Parent.BackupLogFiles)
            {
                FileInfo outputFile = new FileInfo(full.RenderTempFileName(log_file, true));
                full.RestoreLogFiles.Add(outputFile);

                Tracing.Instance.TraceMessage(this, "Adding LOG file " + outputFile.FullName);
            }

            foreach (FileInfo file in full.RestoreLogFiles)
            {
                string logfile = file.FullName;
                hr = this.RestoreOpenFile(logfile);
                uerr = (UInt32)hr;

                if (AVSSFAIL != uerr)
                {
                    this.RestoreClose(RestoreCloseStatus.RESTORE_CLOSE_ABORT);
                    throw new Exception("Error while opening log files during restore!");
                }
            }

            hr = this.RestoreSaveEnvironment();

            if (hr != 0)
            {
                this.RestoreClose(RestoreCloseStatus.RESTORE_CLOSE_ABORT);
                throw new Exception("Could not save restore environment for Exchange!");
            }

            Tracing.Instance.TraceMessage(this, "Restore environement saved. Trying to re-open..");

            // The session is closed normally before RestoreReopen. That call takes the same host,
            // annotation and temp directory but no storage group name. A failed reopen closes with
            // abort and throws.
            this.RestoreClose(RestoreCloseStatus.RESTORE_CLOSE_NORMAL);
            hr = this.RestoreReopen(storageGroup.ExchangeHost, storageGroup.Annotation, full.TempDirectory);

            if (hr != 0)
            {
                this.RestoreClose(RestoreCloseStatus.RESTORE_CLOSE_ABORT);
                throw new Exception("Could not re-open restore environment for restore from differential backup!");
            }
            Tracing.Instance.TraceMessage(this, "Restore environment reopened successfully.");

            // Only log files are taken from the differential. Its database streams are neither
            // registered nor copied, and its log list comes from its own Parent.
            differential.RestoreLogFiles = new ArrayList();

            foreach (FileInfo log_file in differential.Parent.BackupLogFiles)
            {
                FileInfo outputFile = new FileInfo(differential.RenderTempFileName(log_file, true));
                differential.RestoreLogFiles.Add(outputFile);

                Tracing.Instance.TraceMessage(this, "Adding LOG file " + outputFile.FullName);
            }

            foreach (FileInfo file in differential.RestoreLogFiles)
            {
                string logfile = file.FullName;
                hr = this.RestoreOpenFile(logfile);

                uerr = (UInt32)hr;

                if (AVSSFAIL != uerr)
                {
                    this.RestoreClose(RestoreCloseStatus.RESTORE_CLOSE_ABORT);
                    throw new Exception("Error while opening log files during restore!");
                }
            }

            Tracing.Instance.TraceMessage(this, "Saving restore environment.");

            hr = this.RestoreSaveEnvironment();

            if (hr != 0)
            {
                this.RestoreClose(RestoreCloseStatus.RESTORE_CLOSE_ABORT);
                throw new Exception("Could not save restore environment for Exchange!");
            }

            Tracing.Instance.TraceMessage(this, "Completing restore.");

            hr = this.RestoreComplete(full.TempDirectory, storageGroup.Name);

            if (hr != 0)
            {
                this.RestoreClose(RestoreCloseStatus.RESTORE_CLOSE_ABORT);
                throw new Exception("Could not finalize Exchange RESTORE process!");
            }

            Tracing.Instance.TraceMessage(this, "Restore finished.");

            this.RestoreClose(RestoreCloseStatus.RESTORE_CLOSE_NORMAL);

            return true;
        }

        /// <summary>
        /// Writes the config with BinaryFormatter to its SerializedFilename. The name is rendered
        /// and stored on the first call only; later calls reuse it, and FileMode.Create replaces
        /// the earlier file.
        /// </summary>
        public void Serialize(ESEDatabaseBackupInfo database)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { database }, "Thread name: " + Thread.CurrentThread.Name);

            if (database.SerializedFilename == null)
            {
                database.SerializedFilename = database.RenderSerializedFileName();
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { database }, "Serialized file: " + database.SerializedFilename);

                if (this.NUnitTesting)
                    System.Console.WriteLine("Serialized file: [{0}]", database.SerializedFilename);
            }

            using (FileStream fs = new FileStream(database.SerializedFilename, FileMode.Create))
            {
                IFormatter f = new BinaryFormatter();
                f.Serialize(fs, database);
            }
        }

        /// <summary>
        /// Opens the file and delegates to the stream overload. A missing file or any other open
        /// error is traced and returns null instead of throwing.
        /// </summary>
        public ESEDatabaseBackupInfo Deserialize(string filename)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { filename }, string.Empty);
            ESEDatabaseBackupInfo database = null;
            try
            {

                using (FileStream fs = new FileStream(filename, FileMode.Open))
                {
                    database = Deserialize(fs);
                }
            }
            catch (Exception e)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { filename }, string.Empty, e.Message, e.StackTrace);
            }
            return database;

        }

        /// <summary>
        /// Deserializes a ESERestoreConfig from a stream.
        /// </summary>
        /// <param name="stream">The file to be read.</param>
        /// <returns>The deserialized backupinfo. null if error occured</returns>
        public ESEDatabaseBackupInfo Deserialize(FileStream stream)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { "stream" }, string.Empty);
            try
            {
                // Deserialize config from specified file, binding only the types Serialize writes into it..
                IFormatter f = new BinaryFormatter();
                f.Binder = new AllowedTypesSerializationBinder(typeof(ESEDatabaseBackupInfo), typeof(ESEBackupInfo), typeof(ESEIconDescription),
                    typeof(BackupMethod), typeof(PluginBackupItemType), typeof(PluginBackupMethod), typeof(GarneVio.Client.Shared.Common.CheckBoxStates),
                    typeof(ArrayList), typeof(Hashtable), typeof(IComparer), typeof(IHashCodeProvider), typeof(FileInfo), typeof(Guid), typeof(IntPtr));

                // The as cast gives null when the stream's root object is some other type, so a
                // wrong file and a failed read both come back as null.
                return f.Deserialize(stream) as ESEDatabaseBackupInfo;
            }
            catch (Exception e)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { "stream" }, string.Empty, e.Message, e.StackTrace);
            }
            return null;
        }
        #endregion

        #region ESEWrapperMethods
        /// <summary>
        /// Fetches the native server tree for the host and converts it into managed
        /// ESEBackupNodeTree nodes. The conversion must finish before BackupRestoreFreeNodes,
        /// because ReadESEBackupNodeTree follows the native child and next pointers. On a non-zero
        /// result nothing is read or freed, and ServerList keeps its previous value.
        /// </summary>
        unsafe private int GetServerList(string host)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { host }, "Thread name: " + Thread.CurrentThread.Name);

            IntPtr nodeServerList = this.ESEHelper.GetServerList(host);

            if (this.ESEHelper.LastResult() != 0)
            {
                int lastResult = this.ESEHelper.LastResult();
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { }, "Thread name: " + Thread.CurrentThread.Name + " exhcnage errono:" + lastResult + " message:" + this.GetMessage(lastResult));
                return lastResult;
            }
            this.ServerList = this.ReadESEBackupNodeTree(nodeServerList, host);
            this.ESEHelper.BackupRestoreFreeNodes();
            return this.ESEHelper.LastResult();
        }

        /// <summary>
        /// Creates a new ApplicationInfo list rather than clearing the old one, because
        /// GetAllRecursive has handed the previous list to a node. If the count call reports an
        /// error, the method returns at once and leaves the new list empty. Each registered
        /// application is then read by index and stamped with the host.
        /// </summary>
        unsafe private int GetApplicationInfo(string host)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { host }, "Thread name: " + Thread.CurrentThread.Name);

            this.ApplicationInfo = null;
            this.ApplicationInfo = new ArrayList();
            int NApplicationRegs = this.ESEHelper.GetRegisteredApplications(host);

            if (this.ESEHelper.LastResult() != 0)
            {
                int lastResult = this.ESEHelper.LastResult();
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { host }, "Thread name: " + Thread.CurrentThread.Name + " exhcnage errono:" + lastResult + " message:" + this.GetMessage(lastResult));
                return lastResult;
            }
            for (int i = 0; i < NApplicationRegs; i++)
            {
                this.ApplicationInfo.Add(
                    this.ReadESERegisteredInfo(i, host));
            }

            return this.ESEHelper.LastResult();
        }

        /// <summary>
        /// Opens an ESE backup session for the host and store annotation. One ESEBackupInfo is
        /// recorded for each instance ESE reports, stamped with host and annotation so a later
        /// restore opens the same target. The session stays open until BackupEnd, and BackupSetup
        /// needs the instance ids read here.
        /// </summary>
        unsafe private int BackupPrepare(string host, string annotation)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { host, annotation }, "Thread name: " + Thread.CurrentThread.Name);

            this.StorageGroupInfo = null;
            this.StorageGroupInfo = new ArrayList();
            int NInstances = this.ESEHelper.PrepareBackup(host, annotation);

            if (this.ESEHelper.LastResult() != 0)
            {
                int lastResult = this.ESEHelper.LastResult();
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { host, annotation }, "Thread name: " + Thread.CurrentThread.Name + " exhchange errono:" + lastResult + " message:" + this.GetMessage(lastResult));
                return lastResult;
            }
            for (int i = 0; i < NInstances; i++)
            {
                ESEBackupInfo storageGroup = this.ReadESEInstanceBackupInfo(i);
                storageGroup.ExchangeHost = host;
                storageGroup.Annotation = annotation;
                this.StorageGroupInfo.Add(storageGroup);
            }

            return this.ESEHelper.LastResult();
        }

        /// <summary>
        /// Ends the session and replaces the helper. The old helper is disposed whatever BackupEnd
        /// returned, and only that result is passed back. Any later LastResult call therefore reads
        /// the new helper.
        /// </summary>
        unsafe private int BackupEnd()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { }, "Thread name: " + Thread.CurrentThread.Name);

            int result = this.ESEHelper.BackupEnd();

            this.ESEHelper.Dispose();
            this.ESEHelper = new ESEHelper();

            return result;
        }

        unsafe private int GetAll()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { }, "Thread name: " + Thread.CurrentThread.Name);

            return this.GetAll(this.ExchangeHost);
        }

        /// <summary>
        /// Loads the server tree and then walks it. If the tree cannot be loaded, the walk is
        /// skipped.
        /// </summary>
        unsafe private int GetAll(string host)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { host }, "Thread name: " + Thread.CurrentThread.Name);

            if (this.GetServerList(host) != 0)
            {
                int lastResult = this.ESEHelper.LastResult();
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { }, "Thread name: " + Thread.CurrentThread.Name + " exhchange errono:" + lastResult + " message:" + this.GetMessage(lastResult));
                return lastResult;
            }

            return this.GetAllRecursive(this.ServerList);
        }

        /// <summary>
        /// Walks the server tree depth first. A node with Flags equal to 1 and named after the
        /// local machine gets its registered applications. For each application on this machine, a
        /// backup session is opened only to read its storage groups and then closed again. Once
        /// such an application is found, the node's child and its following siblings are not
        /// visited. Otherwise the child subtree is walked first, then the next sibling. Any
        /// non-zero step returns at once. Each sibling costs one recursion level.
        /// </summary>
        unsafe int GetAllRecursive(ESEBackupNodeTree node)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { node }, "Thread name: " + Thread.CurrentThread.Name);

            bool bOnExchange = false;

            if ((1 == node.Flags) && node.Name.Equals(Environment.MachineName))
            {
                // The next row does not work with remote boxes..
                if (this.GetApplicationInfo(node.Name) != 0)
                {
                    int lastResult = this.ESEHelper.LastResult();
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { node }, "Thread name: " + Thread.CurrentThread.Name + " exhchange errono:" + lastResult + " message:" + this.GetMessage(lastResult));
                    return lastResult;
                }

                node.Applications = this.ApplicationInfo;
                // Iterates the list that GetApplicationInfo has just filled and attached to the
                // node.
                foreach (ESERegisteredApplication esai in node.Applications)
                {
                    if (esai.ExchangeHost.Equals(Environment.MachineName))
                    {
                        bOnExchange = true;
                        if (this.BackupPrepare(esai.ExchangeHost, esai.Annotation) != 0)
                        {
                            int lastResult = this.ESEHelper.LastResult();
                            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { node }, "Thread name: " + Thread.CurrentThread.Name + " exhchange errono:" + lastResult + " message:" + this.GetMessage(lastResult));
                            return lastResult;
                        }
                        // The application keeps the list object that BackupPrepare created. The
                        // next BackupPrepare creates a new one, so each application keeps its own
                        // storage groups.
                        esai.Storagegroups = this.StorageGroupInfo;
                        if (this.BackupEnd() != 0)
                        {
                            int lastResult = this.ESEHelper.LastResult();
                            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { node }, "Thread name: " + Thread.CurrentThread.Name + " exhchange errono:" + lastResult + " message:" + this.GetMessage(lastResult));
                            return lastResult;
                        }
                    }
                }
            }

            // If not on Exchange server then close node..
            if (!bOnExchange)
            {

                if (node.Child != null)
                {
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { node }, "Thread name: " + Thread.CurrentThread.Name + " exhchange child node:" + node.Child);
                    if (GetAllRecursive(node.Child) != 0)
                    {
                        int lastResult = this.ESEHelper.LastResult();
                        DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { node }, "Thread name: " + Thread.CurrentThread.Name + " exhchange errono:" + lastResult + " message:" + this.GetMessage(lastResult));
                        return lastResult;
                    }
                }

                if (node.Next != null)
                {
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { node }, "Thread name: " + Thread.CurrentThread.Name + " exhchange next node:" + node.Next);
                    if (GetAllRecursive(node.Next) != 0)
                    {
                        int lastResult = this.ESEHelper.LastResult();
                        DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { node }, "Thread name: " + Thread.CurrentThread.Name + " exhchange errorno:" + lastResult + " message:" + this.GetMessage(lastResult));
                        return lastResult;
                    }
                }
            }
            return this.ESEHelper.LastResult();
        }

        /// <summary>
        /// The storage group's 64-bit instance id, read during BackupPrepare, selects the ESE
        /// instance. The backup type is passed as its unsigned enum value.
        /// </summary>
        unsafe private int BackupSetup(ESEBackupInfo storageGroup, BackupType backupType)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { storageGroup, backupType }, "Thread name: " + Thread.CurrentThread.Name);

            return this.ESEHelper.BackupSetup(storageGroup.Instance, (uint)backupType);
        }

        unsafe private int BackupInstanceEnd(BackupInstanceEndFlag flags)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { flags }, "Thread name: " + Thread.CurrentThread.Name);

            return this.ESEHelper.BackupInstanceEnd((uint)flags);
        }

        /// <summary>
        /// Stores the size ESE reports for the opened file. Because that size bounds the next read
        /// loop, BackupOpenFile must be called before each BackupReadFile or BackupReadDummyFile.
        /// </summary>
        unsafe private int BackupOpenFile(string filename)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { filename }, "Thread name: " + Thread.CurrentThread.Name);

            Int64 filesize = this.ESEHelper.BackupOpenFile(filename);
            this.CurrentBackupFileSize = filesize;
            return this.ESEHelper.LastResult();
        }

        unsafe public int BackupCloseFile()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { }, "Thread name: " + Thread.CurrentThread.Name);

            return this.ESEHelper.BackupCloseFile();
        }

        /// <summary>
        /// Reads the open file from ESE in 64 KiB chunks and writes each chunk to outputFile, or
        /// discards it when outputFile is null. The loop stops when ESE reports an error, when the
        /// bytes read reach the reported size, or after 10,000,000 chunks. Example: if every read
        /// returns a full 64 KiB, a 150,000-byte file takes three passes, because after two passes
        /// 131,072 is still below 150,000. CurrentBackupFileBytesRead restarts at zero for each
        /// file, while TotalBytesRead keeps growing.
        /// </summary>
        unsafe private int BackupReadFile(FileInfo outputFile)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { outputFile }, "Thread name: " + Thread.CurrentThread.Name);

            UInt32 nRead = 65536;
            Byte[] abBuff = new Byte[nRead];
            Int64 dwAdvance;
            Int64 fileSize = this.CurrentBackupFileSize;

            this.CurrentBackupFileBytesRead = 0;

            FileStream output = null;

            try
            {
                if (outputFile != null)
                    output = outputFile.Create();

                for (Int32 i = 0; (i < 10000000) && (0 == this.ESEHelper.LastResult()) && (this.CurrentBackupFileBytesRead < fileSize); i++)
                {

                    // The buffer is pinned only for the native call, so the pointer given to ESE
                    // stays valid while ESE fills it.
                    fixed (Byte* pBuff = abBuff)
                    {
                        dwAdvance = this.ESEHelper.BackupReadFile(pBuff, nRead);

                        if (outputFile != null)
                            output.Write(abBuff, 0, (int)dwAdvance);
                    }

                    this.CurrentBackupFileBytesRead += dwAdvance;
                    this.TotalBytesRead += dwAdvance;
                }
            }
            finally
            {
                // Closes the output file even when a native read or a write throws.
                if (output != null)
                    output.Close();
            }

            return this.ESEHelper.LastResult();
        }

        /// <summary>
        /// Runs the same read loop with no output. The bytes are dropped and TotalBytesRead does
        /// not grow, so database and log lengths count only the files actually written.
        /// </summary>
        unsafe private int BackupReadDummyFile()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { }, "Thread name: " + Thread.CurrentThread.Name);

            UInt32 nRead = 65536;
            Byte[] abBuff = new Byte[nRead];
            Int64 dwAdvance;
            Int64 fileSize = this.CurrentBackupFileSize;

            this.CurrentBackupFileBytesRead = 0;

            for (Int32 i = 0; (i < 10000000) && (0 == this.ESEHelper.LastResult()) && (this.CurrentBackupFileBytesRead < fileSize); i++)
            {
                fixed (Byte* pBuff = abBuff)
                {
                    dwAdvance = this.ESEHelper.BackupReadFile(pBuff, nRead);
                }
                this.CurrentBackupFileBytesRead += dwAdvance;
            }
            return this.ESEHelper.LastResult();
        }

        /// <summary>
        /// Asks ESE for the log files of the open session and splits the result into names.
        /// F_MISSING_BACKUP_FILES is written to the event log and raised as ExchangeNeedFullBackup.
        /// Any other non-zero code frees the native list and throws ExchangeException. On success
        /// the list is freed only after it has been copied into managed strings.
        /// </summary>
        unsafe public ArrayList GetLogFiles()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { }, "Thread name: " + Thread.CurrentThread.Name);

            ArrayList ret;
            IntPtr pMultiStrings = new IntPtr();

            // Is there no log files ?
            // In that case make a full backup as next time..
            int rCode = this.ESEHelper.BackupGetLogFiles(ref pMultiStrings);

            // Special case
            if (F_MISSING_BACKUP_FILES == rCode)
            {
                EventLogWriter.Write("Exchange advised us to make a Full backup", LogAction.BackupFileSelection, LogType.Warning, LogStep.BackupTask, LogResult.OkWithException);
                throw new ExchangeNeedFullBackup();
            }

            if (rCode == S_OK)
            {
                ret = this.ESESplitStrings(pMultiStrings);
            }
            else
            {
                string error = string.Format(
                                    "Unexpected error while determining the logfiles. Exchange reported the folowing error: '{0}'", 
                                    this.GetMessage(rCode));

                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { }, "Thread name: " + Thread.CurrentThread.Name + " " + error);
                this.ESEHelper.BackupFree(ref pMultiStrings);
                throw new ExchangeException(error);
            }

            this.ESEHelper.BackupFree(ref pMultiStrings);

            return ret;
        }
        /// <summary>
        /// Same pattern for the logs ESE reports as truncatable. FinalizeStoreBackup uses the
        /// result to decide whether TruncateLogFiles is called.
        /// </summary>
        unsafe private ArrayList GetTruncateLogFiles()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { }, "Thread name: " + Thread.CurrentThread.Name);

            ArrayList ret;
            IntPtr pMultiStrings = new IntPtr();

            int rCode = this.ESEHelper.BackupGetTruncateLogFiles(ref pMultiStrings);

            if (rCode == S_OK)
            {
                ret = this.ESESplitStrings(pMultiStrings);
            }
            else
            {
                string error = string.Format("While determining the Truncated log files there went somting wrong. " +
                    "Exchange reported the folowing error: '{0}'",
                    this.GetMessage(rCode));

                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { }, "Thread name: " + Thread.CurrentThread.Name + " " + error);
                throw new ExchangeException(error);
            }

            this.ESEHelper.BackupFree(ref pMultiStrings);
            return ret;
        }

        unsafe private int TruncateLogFiles()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { }, "Thread name: " + Thread.CurrentThread.Name);

            return this.ESEHelper.BackupTruncateLogFiles();
        }
        #endregion
        #region backupinterface
        // Deprecated
        public ArrayList Backup(String fullpath)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { fullpath }, "Thread name: " + Thread.CurrentThread.Name);

            return null;
        }

        // Deprecated
        public ArrayList Backup(String fullpath, BackupMethod method)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { fullpath, method }, "Thread name: " + Thread.CurrentThread.Name);

            return null;
        }

        // Deprecated
        public ArrayList Backup(object item, BackupMethod method)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { item, method }, "Thread name: " + Thread.CurrentThread.Name);

            return null;
        }

        /// <summary>
        /// Opens the server-wide ESE backup session for the local host and the configured
        /// annotation. This refills StorageGroupInfo with the instance ids that BackupSetup needs.
        /// A failure is written to the event log and returned as false rather than thrown.
        /// </summary>
        public bool InitializeServerBackup()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { }, "Thread name: " + Thread.CurrentThread.Name);
            
            int hr;
            bool result = true;

            // Prepare..
            hr = this.BackupPrepare(this.ExchangeHost, this.Annotation);

            if (hr != S_OK)
            {
                string error = string.Format(
                                    "Could not start the backup task: "+
                                    "Exchange reported the following error: '{0}'.", 
                                    this.GetMessage(hr));
            

                EventLogWriter.Write(error, new Exception(error), LogAction.BackupFileSelection, LogType.Warning, LogStep.BackupTask, LogResult.Error);

                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { }, "Thread name: " + Thread.CurrentThread.Name + " " + error);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Starts the backup of one storage group. DIFFERENTIAL maps to a logs-only ESE backup, and
        /// every other method maps to a full one. The three missing-file codes and the
        /// circular-logging code are logged with the circular-logging text and raised as
        /// ExchangeNeedFullBackup(false). Other failures raise ExchangeException. The method
        /// therefore never returns false.
        /// </summary>
        public bool InitializeStoreBackup(ESEBackupInfo storageGroup)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { storageGroup }, "Thread name: " + Thread.CurrentThread.Name
                + string.Format("\r\nExchange server: '{0}'\r\nExchange storage group: '{1}'", storageGroup.ExchangeHost, storageGroup.Name));

            int hr;

            BackupType type = BackupType.FULL;
            if (storageGroup.BackupMethod == PluginBackupMethod.DIFFERENTIAL)
                type = BackupType.LOGS_ONLY;

            hr = this.BackupSetup(storageGroup, type);

            if (hr == F_MISSING_FULL_BACKUP ||
                hr == F_MISSING_BACKUP_FILES ||
                hr == F_MISSING_CURRENT_LOG_FILES ||
                hr == F_NOINCREMENTAL_WITHCIRCULARLOGGING)
            {
                EventLogWriter.Write(ResourceStrings.GetString("EXCH_CIRCULAR_LOGGING"),
                    LogAction.BackupFileSelection, LogType.Warning, LogStep.BackupTask, LogResult.OkWithException);

                throw new ExchangeNeedFullBackup(false);
            }

            if (hr != S_OK)
            {
                string error = String.Format(
                                        "Backup setup storage group ({1}) has failed. " +
                                        "Exchange reported the folowing error: '{0}'",
                                            this.GetMessage(hr), storageGroup.Name);

                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { storageGroup }, "Thread name: " + Thread.CurrentThread.Name + " "+ error);
                throw new ExchangeException(error);
            }
            return true;
        }

        /// <summary>
        /// After a successful FULL or INCREMENTAL backup, asks ESE which logs may be truncated and
        /// truncates them. An empty list is logged as a warning, and a truncation error throws
        /// ExchangeException. Failed backups and DIFFERENTIAL or COPY backups never truncate.
        /// </summary>
        public void FinalizeStoreBackup(bool successfull, ESEBackupInfo storageGroup)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { successfull }, "Thread name: " + Thread.CurrentThread.Name);

            Int32 hr = S_OK;

            // truncate logfiles if asked to do it..
            if (successfull && (storageGroup.BackupMethod == PluginBackupMethod.FULL ||
                storageGroup.BackupMethod == PluginBackupMethod.INCREMENTAL))
            {
                // Get log list.
                ArrayList truncateLogFileNames = this.GetTruncateLogFiles();

                // Truncate logfiles if any..
                if (truncateLogFileNames != null && truncateLogFileNames.Count > 0)
                {
                    // The list is stored on the storage group before truncation, so it stays
                    // recorded even if truncation then throws.
                    storageGroup.TruncateFiles = truncateLogFileNames;
                    hr = this.TruncateLogFiles();

                    if (hr != S_OK)
                    {
                        string error = string.Format(
                                                "Backup finalize storage group ({1}) has failed during truncation of the log files with the folowing message: '{0}'",
                                                this.GetMessage(hr), storageGroup.Name);

                        DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { storageGroup }, "Thread name: " + Thread.CurrentThread.Name + " " + error);
                        throw new ExchangeException(error);
                    }
                }
                else
                {
                    EventLogWriter.Write(ResourceStrings.GetString("EXCHANGE_NO_LOGFILE_TRUNCATED"),
                    LogAction.BackupFileSelection, LogType.Warning, LogStep.BackupTask, LogResult.OkWithException);
                }
            }
        }

        /// <summary>
        /// Tells ESE that the instance backup ended with SUCCESS or ERROR. A non-zero result is
        /// only written to the event log and diagnostics, never thrown.
        /// </summary>
        public void BackupInstanceEnd(bool successfull)
        {
            int hr = S_OK;
            BackupInstanceEndFlag flag = BackupInstanceEndFlag.ERROR;

            if (successfull)
            {
                flag = BackupInstanceEndFlag.SUCCESS;
            }

            hr = this.BackupInstanceEnd(flag);

            if (hr != S_OK)
            {
                string error = String.Format(
                                        "Error while ending the backup for a storage group following message: '{0}'",
                                        this.GetMessage(hr));
                EventLogWriter.Write(error, new Exception(error), LogAction.BackupFileSelection, LogType.Warning, LogStep.BackupTask, LogResult.Error);

                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { successfull }, "Thread name: " + Thread.CurrentThread.Name + " " + error);
            }

        }

        /// <summary>
        /// Ends the server-wide session through BackupEnd, which also replaces the helper. A
        /// non-zero end code throws, so the method can only return true.
        /// </summary>
        public bool FinalizeBackup()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { }, "Thread name: " + Thread.CurrentThread.Name);

            int hr = S_OK;
            bool result = true;

            hr = this.BackupEnd();

            if (hr != S_OK)
            {
                string error = string.Format(
                    "Backup finalization has failed. Exchange reported the folowing error: '{0}'",
                    this.GetMessage(hr));
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { }, "Thread name: " + Thread.CurrentThread.Name + " " + error);
                throw new ExchangeException(error);
            }

            return result;
        }

        /// <summary>
        /// Copies database files only for FULL and COPY. The running byte count is reset first, so
        /// database.Length ends as the bytes written for this database. Other methods leave
        /// BackupDBFiles empty and Length at zero. An empty starting log name is passed, so
        /// database files get no log-sequence check.
        /// </summary>
        public ArrayList BackupExchangeDatabase(ESEDatabaseBackupInfo database)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { database }, "Thread name: " + Thread.CurrentThread.Name);

            database.Length = 0;
            this.totalBytesRead = 0;

            PluginBackupMethod method = database.BackupMethod;

            database.BackupDBFiles = new ArrayList();

            if (PluginBackupMethod.FULL == method || PluginBackupMethod.COPY == method)
            {
                database.BackupDBFiles = this.BackupExchangeFiles(database, database.Streams, false, string.Empty);
            }
            database.Length = this.TotalBytesRead;

            return database.BackupDBFiles;
        }
        /// <summary>
        /// Compares case-insensitively in the current culture. The hex part of a log name has a
        /// fixed width, so names with the same prefix and length sort in sequence order.
        /// </summary>
        public static int CompareExchangeLogFileNames(string logFile1, string logFile2)
        {
            return string.Compare(logFile1, logFile2, true);
        }

        /// <summary>
        /// Gets the current log list from ESE and copies the logs into the storage group's
        /// BackupLogFiles. The logs are kept on Parent, the storage group that owns the database.
        /// </summary>
        public ArrayList BackupExchangeLogsAndPatchs(ESEDatabaseBackupInfo database, string startingLogFile)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { database }, "Thread name: " + Thread.CurrentThread.Name);

            // The count is taken before the log reads, so LogFileSize below counts only the bytes
            // written by this call.
            long length = this.TotalBytesRead;
            database.Parent.LogStreams = this.GetLogFiles();
            if (database.Parent.LogStreams != null)
            {
                database.Parent.BackupLogFiles = this.BackupExchangeFiles(database, database.Parent.LogStreams, true, startingLogFile);
            }
            database.Parent.LogFileSize = this.TotalBytesRead - length;

            return database.Parent.BackupLogFiles;
        }

        /// <summary>
        /// Reads each listed file through ESE and decides for each one whether to keep a copy. A
        /// file is copied when its name is not in LogFilesOnServer and it is either a database file
        /// or a log that sorts after startingLogFile. Otherwise, under FULL or INCREMENTAL, it is
        /// still read through ESE and dropped; under other methods it is skipped. Returns the temp
        /// paths of the copied files. When a starting log is given, the log after it must appear in
        /// the list, or ExchangeNeedFullBackup is thrown after the loop.
        /// </summary>
        private ArrayList BackupExchangeFiles(ESEDatabaseBackupInfo database, ArrayList files, bool isLogFile, string startingLogFile)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { database, files, isLogFile }, "Thread name: " + Thread.CurrentThread.Name);

            int hr;
            int readResult;
            ArrayList processedFiles = new ArrayList();

            bool starting_log_file_found = false;

            string nextLogFile = String.Empty;

            // Derives the log name that must follow startingLogFile: a three-character prefix, a
            // hex counter and a four-character suffix. Example: "E0000000A1F.log" has the counter
            // "00000A1F". Adding one gives "00000A20", kept at the same width and upper-cased, so
            // nextLogFile is "E0000000A20.log". A counter that is not hex makes Convert.ToUInt32
            // throw FormatException. Names of seven characters or fewer leave nextLogFile empty.
            if (startingLogFile.Length > 7)
            {
                string prefix = startingLogFile.Substring(0, 3);
                string sufix = startingLogFile.Substring(startingLogFile.Length - 4);
                string middle = startingLogFile.Substring(3, startingLogFile.Length - 7);
                UInt32 index = Convert.ToUInt32(middle, 16) + 1;
                nextLogFile = prefix + String.Format("{0:x" + middle.Length + "}", index).ToUpper() + sufix;
            }

            // With no expected successor, the sequence check counts as passed from the start.
            starting_log_file_found = (nextLogFile == String.Empty);

            foreach (string stream in files)
            {
                FileInfo inputFile = new FileInfo(stream);

                if (!starting_log_file_found)
                {
                    // The name match is exact and case-sensitive. Once true, the flag stays true
                    // for the rest of the loop.
                    starting_log_file_found = inputFile.Name == nextLogFile;
                }

                // Example with start "E0000000A1F.log", logs A1F, A20 and A21, and A20 already in
                // LogFilesOnServer, under FULL. A1F does not sort after the start, so it is read
                // and dropped. A20 is already on the server, so it is read and dropped too. A21 is
                // copied. Seeing A20 in the list satisfies the sequence check.
                bool forceonefullbackup = !database.LogFilesOnServer.ContainsKey(inputFile.Name) &&
                                          ((isLogFile && CompareExchangeLogFileNames(inputFile.Name, startingLogFile) > 0) || !isLogFile);
                bool backupempty = !forceonefullbackup && 
                                        (database.BackupMethod == PluginBackupMethod.FULL ||
                                        database.BackupMethod == PluginBackupMethod.INCREMENTAL); 
                if (forceonefullbackup || backupempty)
                {
                    FileInfo outputFile = null;

                    if (forceonefullbackup)
                    {
                        outputFile = new FileInfo(
                            database.RenderTempFileName(inputFile, isLogFile));

                        // Temp directories are created on demand, and only for files that are
                        // copied.
                        if (!Directory.Exists(outputFile.Directory.FullName))
                        {
                            Directory.CreateDirectory(outputFile.Directory.FullName);
                        }

                    }

                    hr = this.BackupOpenFile(stream);

                    if (hr == S_OK)
                    {
                        // The file is closed through ESE whether or not the read failed. A read
                        // error is reported before a close error.
                        readResult = forceonefullbackup ? this.BackupReadFile(outputFile) : this.BackupReadDummyFile();
                        int closeResult = this.BackupCloseFile();

                        if (readResult != S_OK)
                        {
                            string error = String.Format(
                                                        "There was a error while reading the exchange backup file. Exchange reported the folowing error: '{0}'.\r\nThe file to be read is: '{1}'",
                                                        this.GetMessage(readResult), stream);

                            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { }, "Thread name: " + Thread.CurrentThread.Name + " " + error);
                            throw new ExchangeException(error);
                        }
                        if (closeResult != S_OK)
                        {
                            string error = String.Format(
                                "There was a error while closing the exchange backup file. Exchange reported the folowing error: '{0}'.\r\nThe file to closed is: '{1}'",
                                this.GetMessage(closeResult), stream);

                            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { }, "Thread name: " + Thread.CurrentThread.Name + " " + error);
                            throw new ExchangeException(error);
                        }
                        if ((S_OK == closeResult) && (S_OK == readResult))
                        {
                            if (forceonefullbackup)
                            {
                                processedFiles.Add(outputFile.FullName);
                            }
                        }
                    }
                    else 
                    {
                        // Missing log or backup files at open time lead to a request for a full
                        // backup. Any other open error throws ExchangeException.
                        if (hr == F_MISSING_CURRENT_LOG_FILES || hr == F_MISSING_BACKUP_FILES)
                        {
                            // Just show an error in the log...
                            string error = string.Format(
                                "There was a error while opening the exchange backup file. Exchange reported the folowing error: '{0}'.\r\n The file to be opened is: '{1}'",
                                    this.GetMessage(hr), stream);

                            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { }, "Thread name: " + Thread.CurrentThread.Name + " " + error);
                            EventLogWriter.Write("Exchange advised us to make a Full backup", LogAction.BackupFileSelection, LogType.Warning, LogStep.BackupTask, LogResult.OkWithException);
                            throw new ExchangeNeedFullBackup();
                        }
                        else
                        {
                            string error = string.Format(
                                                    "There was a error while opening the exchange backup file. Exchange reported the folowing error: '{0}'.\r\n The file to being opened is: '{1}'",
                                                    this.GetMessage(hr), stream);

                            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { }, "Thread name: " + Thread.CurrentThread.Name + " " + error);
                            throw new ExchangeException(error);
                        }

                    }
                }
            }
            // Checked only after every file has been handled, so files already copied stay in
            // place when the full backup is requested.
            if (!starting_log_file_found)
            {
                EventLogWriter.Write(String.Format("Log sequence is broken. Expecting log sequence to start at '{0}'. Full backup will be made.", nextLogFile), LogAction.BackupFileSelection, LogType.Warning, LogStep.BackupTask, LogResult.OkWithException);
                throw new ExchangeNeedFullBackup();
            }
            return processedFiles;
        }
        #endregion
        #region deprecated functions
        // Temp solution..
        // Deprecated
        public ArrayList Backup(object item)
        {
            return null;
        }
        #endregion

        #region restoreinterface
        unsafe public int RestoreOpen(string server, string annotation, string instance, string tempdir)
        {
            return this.ESEHelper.RestoreOpen(server, annotation, instance, tempdir);
        }

        unsafe public int RestoreClose(RestoreCloseStatus status)
        {
            return this.ESEHelper.RestoreClose((uint)status);
        }

        unsafe public int RestoreReopen(string server, string annotation, string tempdir)
        {
            return this.ESEHelper.RestoreReopen(server, annotation, tempdir);
        }

        /// <summary>
        /// Sends the full names of RestoreDBFiles to ESE and stores the destination names it
        /// returns as RestoreDBTempFiles. RestoreCopyFiles later pairs the two lists by index, and
        /// RestoreDBFiles must hold FileInfo objects.
        /// </summary>
        unsafe public int RestoreAddDatabase(ESEDatabaseBackupInfo database)
        {
            ArrayList src = new ArrayList();
            foreach (FileInfo restoreFile in database.RestoreDBFiles)
            {
                src.Add(restoreFile.FullName);
            }
            
            ArrayList dst = new ArrayList();
            int hr = this.RestoreAddDatabase(database.Name, database.Guid, src, dst);

            database.RestoreDBTempFiles = dst;

            if (this.NUnitTesting)
            {
                foreach (FileInfo fi in database.RestoreDBTempFiles)
                {
                    Console.WriteLine("{0}", fi.FullName);
                }
            }

            return hr;
        }

        /// <summary>
        /// The source names go to ESE as one zero-separated sequence. ESE answers with a native
        /// sequence of destination names, which are split and appended to dstStreams as FileInfo
        /// objects. The Guid parameter is a local copy, so its address can be passed as the GUID
        /// pointer.
        /// </summary>
        unsafe public int RestoreAddDatabase(string name, Guid guid, ArrayList srcStreams, ArrayList dstStreams)
        {
            IntPtr dstNames = IntPtr.Zero;
            int hr = this.ESEHelper.RestoreAddDatabase(name, (GUID*)&guid, this.ESECombineStrings(srcStreams), ref dstNames);
            foreach (string dst in this.ESESplitStrings(dstNames))
            {
                dstStreams.Add(new FileInfo(dst));
            }

            return hr;
        }

        /// <summary>
        /// Here the caller chooses the destinations. dstStreams must contain strings, because
        /// ESECombineStrings casts each element to string; both sequences are then sent to
        /// RestoreAddDatabaseNS.
        /// </summary>
        unsafe public int RestoreAddDatabaseDifferentLocation(ESEDatabaseBackupInfo database, ArrayList dstStreams)
        {
            ArrayList src = new ArrayList();
            foreach (FileInfo restoreFile in database.RestoreDBFiles)
            {
                src.Add(restoreFile.FullName);
            }

            return this.RestoreAddDatabaseDifferentLocation(database.Name, database.Guid, src, dstStreams);
        }

        unsafe public int RestoreAddDatabaseDifferentLocation(string name, Guid guid, ArrayList srcStreams, ArrayList dstStreams)
        {
            string srcNameSeq = this.ESECombineStrings(srcStreams);
            string dstNameSeq = this.ESECombineStrings(dstStreams);

            return this.ESEHelper.RestoreAddDatabaseNS(name, (GUID*)&guid, srcNameSeq, dstNameSeq);
        }



        unsafe public int RestoreOpenFile(string name)
        {
            return this.ESEHelper.RestoreOpenFile(name);
        }

        /// <summary>
        /// Copies each RestoreDBFiles[i] to RestoreDBTempFiles[i] one byte at a time, so the temp
        /// list needs at least as many entries. A missing file or an IO error is printed and
        /// recorded as result 1, and the loop goes on with the next file. A result of 0 means every
        /// copy succeeded. Both streams are closed in finally, even after an error.
        /// </summary>
        public int RestoreCopyFiles(ESEDatabaseBackupInfo database)
        {
            int error = 0;

            for (int i = 0; i < database.RestoreDBFiles.Count; i++)
            {
                FileStream inputStream = null;
                FileStream outputStream = null;

                try
                {
                    FileInfo input = (FileInfo)database.RestoreDBFiles[i];
                    FileInfo output = (FileInfo)database.RestoreDBTempFiles[i];

                    Tracing.Instance.TraceMessage(this, "Exchange restore: Copying: " + input.FullName + " to " + output.FullName);

                    if (this.NUnitTesting)
                        Console.WriteLine("Copying [{0}] to [{1}]..", input.FullName, output.FullName);

                    inputStream = input.OpenRead();
                    outputStream = output.Create();

                    int b = inputStream.ReadByte();
                    while (b >= 0)
                    {
                        outputStream.WriteByte((byte)b);
                        b = inputStream.ReadByte();
                    }
                    outputStream.Close();
                    inputStream.Close();
                }
                catch (FileNotFoundException e)
                {
                    Console.WriteLine("Could not find file [{0}]", e.FileName);
                    error = 1;
                }
                catch (IOException e)
                {
                    Console.WriteLine("{0}", e);
                    error = 1;
                }
                finally
                {
                    if (outputStream != null)
                        outputStream.Close();
                    if (inputStream != null)
                        inputStream.Close();
                }
            }

            return error;
        }

        unsafe public int RestoreSaveEnvironment()
        {
            return this.ESEHelper.RestoreSaveEnvironment();
        }

        unsafe public int RestoreComplete(string path, string instance)
        {
            // RESTORE_FLAG_REPLACE_LOGS and RESTORE_FLAG_RESTART
            // See: Microsoft.Exchange.Store.Interop
            // enum RestoreFlags
            int RESTORE_FLAG_REPLACE_LOGS = 0x1;
            int RESTORE_FLAG_RESTART = 0x00010000;
            // The combined value is 0x00010001.
            int flags = RESTORE_FLAG_REPLACE_LOGS | RESTORE_FLAG_RESTART;
            return this.RestoreComplete(path, path, instance, flags);
        }

        unsafe public int RestoreComplete(string checkpointPath, string logfilePath, string instance, int flags)
        {

            return this.ESEHelper.RestoreComplete(checkpointPath, logfilePath, instance, (uint)flags);
        }
        #endregion

        #region readfromesehelper
        /// <summary>
        /// Converts one native node, then recursively its child and its next sibling, into managed
        /// nodes; a null pointer ends a branch. Flags is read through the pointer the helper
        /// returns, and every node is stamped with the host the list was requested for. It must run
        /// before BackupRestoreFreeNodes, while the native nodes still exist.
        /// </summary>
        unsafe private ESEBackupNodeTree ReadESEBackupNodeTree(IntPtr nodePtr, string host)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { nodePtr, host }, "Thread name: " + Thread.CurrentThread.Name);

            if (IntPtr.Zero == nodePtr)
                return null;

            String name = null;

            IntPtr flagsPtr = IntPtr.Zero;
            IntPtr iconPtr = IntPtr.Zero;
            IntPtr childPtr = IntPtr.Zero;
            IntPtr nextPtr = IntPtr.Zero;

            this.ESEHelper.GetServerListInfo(nodePtr, ref name, ref flagsPtr, ref iconPtr, ref childPtr, ref nextPtr);

            ESEBackupNodeTree node = new ESEBackupNodeTree();
            node.Name = name;
            node.Flags = Marshal.ReadInt32(flagsPtr);
            node.Icon = this.ReadESEIconDescription(iconPtr);
            node.Child = this.ReadESEBackupNodeTree(childPtr, host);
            node.Next = this.ReadESEBackupNodeTree(nextPtr, host);

            node.ExchangeHost = host;
            return node;
        }

        /// <summary>
        /// Reads application number index from the list loaded by GetRegisteredApplications. Name,
        /// annotation and flags come from the helper, and the host comes from the caller.
        /// </summary>
        unsafe private ESERegisteredApplication ReadESERegisteredInfo(int index, string host)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { index, host }, "Thread name: " + Thread.CurrentThread.Name);

            string name = null;
            string annotation = null;

            IntPtr flagsPtr = IntPtr.Zero;
            IntPtr iconIndex = IntPtr.Zero;

            this.ESEHelper.GetApplicationInfo(index, ref name, ref annotation, ref flagsPtr, ref iconIndex);

            ESERegisteredApplication esai = new ESERegisteredApplication();
            esai.Name = name;
            esai.Annotation = annotation;
            esai.Flags = Marshal.ReadInt32(flagsPtr);
            esai.Icon = this.ReadESEIconDescription(iconIndex);
            esai.ExchangeHost = host;
            return esai;
        }

        /// <summary>
        /// Reads storage group number index of the open backup session: its handle, 64-bit instance
        /// id, name and icon index, then its databases and icons. Each database gets Parent set to
        /// this storage group, which the restore methods and the log backup rely on. Icons are
        /// added as empty descriptions, one for each icon ESE reports.
        /// </summary>
        unsafe private ESEBackupInfo ReadESEInstanceBackupInfo(Int32 index)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { index }, "Thread name: " + Thread.CurrentThread.Name);

            IntPtr handlePtr = IntPtr.Zero;
            IntPtr instancePtr = IntPtr.Zero;
            string name = null;
            IntPtr iconIndexPtr = IntPtr.Zero;
            IntPtr databasesPtr = IntPtr.Zero;
            IntPtr ndatabasesPtr = IntPtr.Zero;
            IntPtr iconsPtr = IntPtr.Zero;
            IntPtr iconPtr = IntPtr.Zero;

            this.ESEHelper.GetBackupInfo(index, ref handlePtr, ref instancePtr, ref name, ref iconIndexPtr, ref ndatabasesPtr, ref databasesPtr, ref iconsPtr, ref iconPtr);

            ESEBackupInfo instance = new ESEBackupInfo();
            instance.Handle = handlePtr;
            instance.Instance = Marshal.ReadInt64(instancePtr);
            instance.Name = name;
            instance.IconIndex = Marshal.ReadInt32(iconIndexPtr);

            Int32 nDatabases = Marshal.ReadInt32(ndatabasesPtr);
            Int32 nIcons = Marshal.ReadInt32(iconsPtr);

            for (Int32 j = 0; j < nDatabases; ++j)
            {
                ESEDatabaseBackupInfo database = this.ReadESEDatabaseBackupInfo(databasesPtr, j);
                database.Parent = instance;
                instance.Databases.Add(database);
            }

            for (Int32 j = 0; j < nIcons; ++j)
            {
                ESEIconDescription icon = this.ReadESEIconDescription(iconPtr, j);
                instance.Icons.Add(icon);
            }

            return instance;
        }

        /// <summary>
        /// The single-argument form reads the first database, at index 0.
        /// </summary>
        unsafe private ESEDatabaseBackupInfo ReadESEDatabaseBackupInfo(IntPtr db)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { db }, "Thread name: " + Thread.CurrentThread.Name);

            return this.ReadESEDatabaseBackupInfo(db, 0);
        }

        /// <summary>
        /// The streams are split from a native zero-separated sequence, while NStreams is a
        /// separate count reported by the helper. PtrToStructure fills the existing GuidStruct
        /// object, and its g field supplies the database Guid.
        /// </summary>
        unsafe private ESEDatabaseBackupInfo ReadESEDatabaseBackupInfo(IntPtr db, Int32 index)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { db, index }, "Thread name: " + Thread.CurrentThread.Name);

            IntPtr namesPtr = IntPtr.Zero;
            string name = null;
            IntPtr iconIndexPtr = IntPtr.Zero;
            IntPtr guidPtr = IntPtr.Zero;
            IntPtr nfilenamesPtr = IntPtr.Zero;
            IntPtr flagsPtr = IntPtr.Zero;

            this.ESEHelper.GetDatabaseInfo(db, index, ref namesPtr, ref name, ref guidPtr, ref iconIndexPtr, ref flagsPtr, ref nfilenamesPtr);

            ESEDatabaseBackupInfo database = new ESEDatabaseBackupInfo();
            database.NStreams = Marshal.ReadInt32(nfilenamesPtr);
            database.Streams = this.ESESplitStrings(namesPtr);
            database.Name = name;
            GuidStruct gs = new GuidStruct();
            Marshal.PtrToStructure(guidPtr, gs);
            database.Guid = gs.g;
            database.IconIndex = Marshal.ReadInt32(iconIndexPtr);
            database.Flags = Marshal.ReadInt32(flagsPtr);

            return database;
        }

        unsafe private ESEIconDescription ReadESEIconDescription(IntPtr iconPtr)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { iconPtr }, "Thread name: " + Thread.CurrentThread.Name);

            return this.ReadESEIconDescription(iconPtr, 0);
        }

        /// <summary>
        /// Ignores both the pointer and the index and returns a new empty description on every
        /// call.
        /// </summary>
        unsafe private ESEIconDescription ReadESEIconDescription(IntPtr iconPtr, Int32 index)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { iconPtr, index }, "Thread name: " + Thread.CurrentThread.Name);

            return new ESEIconDescription();
        }

        /// <summary>
        /// Looks up the text for an ESE code. A non-zero helper result is treated as a message
        /// being present: the UTF-16 text is copied and the native buffer released with
        /// FreeHGlobal. A zero result leaves an empty string. Every ".\r\n" is then removed, so
        /// "Disk full.\r\n" becomes "Disk full".
        /// </summary>
        unsafe private string GetMessage(int HResult)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Trace, new object[] { HResult }, "Thread name: " + Thread.CurrentThread.Name);

            void* pMessage = null;
            string ret = String.Empty;
            int hr = this.ESEHelper.GetErrorMessage(&pMessage, HResult);
            if (hr != 0)
            {
                IntPtr iMessage = new IntPtr(pMessage);
                ret = Marshal.PtrToStringUni(iMessage);
                Marshal.FreeHGlobal(iMessage);
            }
            ret = ret.Replace(".\r\n", String.Empty);
            return ret;
        }
        #endregion
    }

}
