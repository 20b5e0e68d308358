/*
 * Models an ESE backup hierarchy as serializable objects and turns it into a WinForms TreeNode
 * tree. ESEBackupNodeTree nodes form a tree linked through Next (sibling) and Child (first child).
 * Each node holds ESERegisteredApplication entries, each application holds ESEBackupInfo storage
 * groups, and each storage group holds ESEDatabaseBackupInfo databases. GetBackupItems walks that
 * chain top-down and sets Text, Type and a backslash-joined FullPath on each item from its parent
 * node's Tag, so it has to run before Locate, which searches by FullPath. Databases build temp
 * file names under a per-host, per-storage-group folder and share log-file bookkeeping with their
 * parent storage group.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using GarneVio.Plugins.Enums;
using GarneVio.Client.Shared.Common;
using GarneVio.Client.Shared.SystemCore.Win32;

namespace GarneVio.Plugins.ExchangeServer
{
    /// <summary>
    /// One node of a linked tree: Child points to the first node one level down and Next to the
    /// following node on the same level, so a whole level is visited by following Next.
    /// </summary>
    [Serializable]
    public class ESEBackupNodeTree : PluginBackupItem
    {
        private string name;
        private int flags;
        private ESEIconDescription icon;
        private ESEBackupNodeTree next;
        private ESEBackupNodeTree child;
        private string exchangeHost;

        /// <summary>
        /// Holds ESERegisteredApplication objects. GetBackupItems, Locate and GetStorageGroups cast
        /// every element to that type while iterating, so an element of any other type throws
        /// InvalidCastException.
        /// </summary>
        private ArrayList applications;
  
        public ESEBackupNodeTree()
        {
            applications = new ArrayList();
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }
        public int Flags
        {
            get
            {
                return this.flags;
            }
            set
            {
                this.flags = value;
            }
        }
        public ESEIconDescription Icon
        {
            get
            {
                return this.icon;
            }
            set
            {
                this.icon = value;
            }
        }
        public ESEBackupNodeTree Next
        {
            get
            {
                return this.next;
            }
            set
            {
                this.next = value;
            }
        }
        public ESEBackupNodeTree Child
        {
            get
            {
                return this.child;
            }
            set
            {
                this.child = value;
            }
        }
        public string ExchangeHost
        {
            get
            {
                return this.exchangeHost;
            }
            set
            {
                this.exchangeHost = value;
            }
        }
        public ArrayList Applications
        {
            get
            {
                return applications;
            }
            set
            {
                this.applications = value;
            }
        }

        public override bool IsBackupable
        {
            get {return true;}
        }
        
        /// <summary>
        /// Builds the tree view for this node, its applications, its Child subtree and its Next
        /// siblings in one recursive pass. If root is null, a new node tagged with this item is
        /// created and handed back through root, and FullPath is just Name. If refreshRoot is set
        /// and root is attached to a TreeView with a FullPath equal to Name, root is reused.
        /// Otherwise a new child node is made and FullPath becomes the parent item's FullPath plus
        /// a backslash plus Name; for example, "Exchange" and "SRV1" give "Exchange\SRV1".
        /// </summary>
        public void GetBackupItems(ref TreeNode root, bool refreshRoot)
        {
            this.Text = this.Name;
            this.Type = PluginBackupItemType.ExchangeServerNode;

            TreeNode node;
            // root.Tag must be a PluginBackupItem in the else branch; any other tag makes the cast
            // yield null and the FullPath read throws.
            if (root == null || (refreshRoot && root.TreeView != null && root.FullPath == this.Name))
            {
                if (root == null)
                {
                    node = new TreeNode(this.Name);
                    node.Tag = this;
                    root = node;
                }
                else
                {
                    node = root;
                }
                this.FullPath = this.Name;
            }
            else
            {
                node = new TreeNode(this.Name);
                node.Tag = this;
                this.FullPath = (root.Tag as PluginBackupItem).FullPath + "\\" + this.Name;
                // The node joins the visible tree only when its name equals the local machine
                // name. Applications and children are still built beneath it, even when it stays
                // detached.
                if (Name.Equals(System.Environment.MachineName))
                    root.Nodes.Add(node);             
            }

            // Only applications registered for this machine contribute storage groups to the tree.
            foreach (ESERegisteredApplication application in Applications)
                if (application.ExchangeHost.Equals(System.Environment.MachineName))
                    application.GetBackupItems(ref node);

            // The child level hangs under this node, and refreshRoot is false so the child never
            // reuses an existing root.
            if (this.Child != null)
                this.Child.GetBackupItems(ref node, false);
            
            // Siblings attach to the same root as this node. When root was null on entry it now
            // refers to the node made above, so siblings end up beneath that node.
            if (this.Next != null)
              this.Next.GetBackupItems(ref root, false);
        }

    /// <summary>
    /// Depth-first search that returns the first match in this order: this node, its applications,
    /// the Child subtree, then the Next siblings. It returns null when nothing matches. It compares
    /// against the FullPath values set by GetBackupItems, and a null fullpath throws
    /// NullReferenceException.
    /// </summary>
    public  object Locate(string fullpath)
    {
      if (fullpath.Equals(FullPath))
      {
        return this;
      }

      foreach (ESERegisteredApplication application in Applications)
      {
        object obj = application.Locate(fullpath);
        if (obj != null)
        {
          return obj;
        }
      }
      if (Child != null)
      {
        object obj = Child.Locate(fullpath);
        if (obj != null)
        {
          return obj;
        }
      }
      if (Next != null)
      {
        return Next.Locate(fullpath);
      }
     
      return null;
    }

    /// <summary>
    /// Collects the storage groups of this node, its whole Child subtree and all of its following
    /// siblings.
    /// </summary>
    public ArrayList GetStorageGroups()
        {
          return GetStorageGroups(false);
        }
    /// <summary>
    /// returnChildrenOnly skips only this node's own Next chain. The Child call uses the
    /// parameterless overload, so the child's siblings are still included. For example, with
    /// children C1 and C2 and sibling S, passing true returns the groups of this node, C1 and C2,
    /// but not those of S.
    /// </summary>
    public ArrayList GetStorageGroups(bool returnChildrenOnly)
    {
      ArrayList alReturn = new ArrayList();
      foreach (ESERegisteredApplication application in Applications)
        alReturn.AddRange(application.Storagegroups);

        if (Child != null)
            alReturn.AddRange(Child.GetStorageGroups());

        if ((!returnChildrenOnly) && (Next != null))
            alReturn.AddRange(Next.GetStorageGroups());

        return alReturn;
    }
  }

  /// <summary>
  /// The explicit 16-byte layout with the Guid at offset 0 gives the class the same size as the
  /// Guid it wraps.
  /// </summary>
  [Serializable, StructLayout(LayoutKind.Explicit, Size=16)]
  public class GuidStruct
  {
    [FieldOffset(0)]
    public Guid g;
  }

  /// <summary>
  /// One database inside a storage group. Parent must be set before TempDirectoryBase is assigned
  /// or before TempDirectory, LogFilesOnServer or the file-name methods are used, because each of
  /// these dereferences it.
  /// </summary>
  [Serializable]
  public class ESEDatabaseBackupInfo : PluginBackupItem
  {
    private int nStreams;
    private ArrayList streams;
    private string name;
    private Guid guid;
    private int iconIndex;
    private int flags;

    private ESEBackupInfo parent;

    private string tempDirectory;

    /// <summary>
    /// These lists start as null, unlike Streams, so callers have to assign them before adding
    /// entries.
    /// </summary>
    private ArrayList backupDBFiles = null;
    private BackupMethod method;
    private ArrayList backupLogFiles = null;
    private ArrayList logStreams;
    private ArrayList backupTruncateFiles = null;

    private ArrayList restoreDBFiles = null;
    private ArrayList restoreDBTempFiles = null;
    private ArrayList restoreLogFiles = null;

    /// <summary>
    /// Cache for SerializedFilename. It is filled on first read.
    /// </summary>
    private string serializedFilename = null;

        public ESEDatabaseBackupInfo()
        {
            this.streams = new ArrayList();
        }

        public int NStreams
        {
            get { return this.nStreams; }
            set { this.nStreams = value; }
        }

        public ArrayList Streams
        {
            get { return this.streams; }
            set { this.streams = value; }
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public Guid Guid
        {
            get { return this.guid; }
            set { this.guid = value; }
        }

        public int IconIndex
        {
            get { return this.iconIndex; }
            set { this.iconIndex = value; }
        }

        public int Flags
        {
            get { return this.flags; }
            set { this.flags = value; }
        }

        public ESEBackupInfo Parent
        {
            get { return this.parent; }
            set { this.parent = value; }
        }

        /// <summary>
        /// Reads and writes go straight to the parent storage group, so every database in the group
        /// shares one table.
        /// </summary>
        public Hashtable LogFilesOnServer
        {
            get
            {
                return this.parent.LogFilesOnServer;
            }
            set
            {
                this.parent.LogFilesOnServer = value;
            }
        }

        public override string TempDirectoryBase
        {
            get
            {
                return base.TempDirectoryBase;
            }
            // The new base is also pushed to the parent storage group, so the group and its
            // databases build paths from the same base.
            set
            {
                base.TempDirectoryBase = value;
                this.parent.TempDirectoryBase = value;
            }
        }

        /// <summary>
        /// Computed once and then cached, so a later change to TempDirectoryBase does not move it;
        /// assigning null makes the next read compute it again. The path is the base mapped with
        /// the parent's host and storage-group name, and the directory is created if it does not
        /// exist yet.
        /// </summary>
        public string TempDirectory
        {
            get
            {
                if (this.tempDirectory == null)
                {
                    // A base of 62 characters is accepted and a base of 63 characters makes the
                    // getter throw, before any directory is created.
                    if (this.TempDirectoryBase.Length <= 62)
                    {
                        tempDirectory = Win32Helper.MapPath(this.TempDirectoryBase, this.Parent.ExchangeHost, this.Parent.Name);
                        if (!System.IO.Directory.Exists(tempDirectory))
                        {
                            System.IO.Directory.CreateDirectory(tempDirectory);
                        }
                    }
                    else
                    {
                        string message = "The backup for the exchange store has failed due to the fact that the temporary folder name" +
                                         " is longer than " + ((60 - 10)) + " characters.";
                        throw new Exception(message);
                    }
                }
                return tempDirectory;
            }
            set
            {
                this.tempDirectory = value;
            }
        }

        public ArrayList BackupDBFiles
        {
            get
            {
                return this.backupDBFiles;
            }
            set
            {
                this.backupDBFiles = value;
            }
        }

        public BackupMethod Method
        {
            get
            {
                return this.method;
            }
            set
            {
                this.method = value;
            }
        }

        public ArrayList RestoreDBFiles
        {
            get
            {
                return this.restoreDBFiles;
            }
            set
            {
                this.restoreDBFiles = value;
            }
        }

        public ArrayList RestoreDBTempFiles
        {
            get
            {
                return this.restoreDBTempFiles;
            }
            set
            {
                this.restoreDBTempFiles = value;
            }
        }

        public ArrayList RestoreLogFiles
        {
            get
            {
                return this.restoreLogFiles;
            }
            set
            {
                this.restoreLogFiles = value;
            }
        }

        /// <summary>
        /// The first read builds the name through RenderSerializedFileName. That goes through
        /// TempDirectory, so the read can create the temp folder or throw on a base that is too
        /// long.
        /// </summary>
        public string SerializedFilename
        {
            get
            {
                return this.serializedFilename == null ? this.serializedFilename = RenderSerializedFileName() : this.serializedFilename; 
            }
            set
            {
                this.serializedFilename = value;
            }
        }

        /// <summary>
        /// Bitmask test on Flags. For example, Flags of 0 gives false, and any value that includes
        /// the BACKUPABLE bit gives true.
        /// </summary>
        public override bool IsBackupable
        {
            get 
            {
                return (flags & (int)DatabaseFlags.BACKUPABLE) > 0;
            }
        }

        /// <summary>
        /// Reading this touches TempDirectory, so it can create the folder or throw just like that
        /// property.
        /// </summary>
        public override string ZipFileName
        {
            get
            {
                return System.IO.Path.Combine(this.TempDirectory, this.Name);
            }
        }

        /// <summary>
        /// Adds this database as a leaf under root. root.Tag must be a PluginBackupItem, because
        /// its FullPath is the prefix passed to Win32Helper.MapPath.
        /// </summary>
        public void GetBackupItems(ref TreeNode root)
        {
            this.Text = this.Name;
            this.Type = PluginBackupItemType.ExchangeStore;

            FullPath = Win32Helper.MapPath((root.Tag as PluginBackupItem).FullPath, this.Name);
            
            TreeNode node = new TreeNode(this.Name);
            node.Tag = this;
            root.Nodes.Add(node);
        }

        /// <summary>
        /// Leaf lookup: it matches only its own exact FullPath, with no case folding.
        /// </summary>
        public object Locate(string fullpath)
        {
            if(fullpath.Equals(this.FullPath))
                return this;
            else
                return null;
        }

        public string RenderTempFileName(System.IO.FileInfo file)
        {
            return RenderTempFileName(file, false);
        }

        /// <summary>
        /// Log files go into a "log" folder built from TempDirectoryBase, host and storage group,
        /// without going through TempDirectory, so this branch does no length check and creates no
        /// directory. Database files go into the "db" folder of TempDirectory and get a dotted
        /// prefix so that files from different databases cannot collide there.
        /// </summary>
        public string RenderTempFileName(System.IO.FileInfo file, bool isLogFile)
        {
            string result;
            if (isLogFile)
            {
                string baseDir = Win32Helper.MapPath(TempDirectoryBase, Parent.ExchangeHost, Parent.Name, "log");
                result = Win32Helper.MapPath(baseDir, file.Name);
            }
            else
            {
                string dir = "db";
                // For example, host "SRV1", group "SG1", database "Mailbox" and file "priv1.edb"
                // give "db\SRV1.SG1.Mailbox.priv1.edb" under TempDirectory.
                result = Win32Helper.MapPath(this.TempDirectory, dir + '\\' + Parent.ExchangeHost + "." 
                                                       + Parent.Name + "." + this.Name + "." + file.Name);                                     
            }
            return result;
        }

        /// <summary>
        /// Uses the same naming scheme as the database temp files with an "Exchange." prefix. For
        /// example, host "SRV1", group "SG1" and database "Mailbox" give
        /// "db\Exchange.SRV1.SG1.Mailbox.serialized".
        /// </summary>
        public string RenderSerializedFileName()
        {
            return Win32Helper.MapPath(TempDirectory, "db\\Exchange." + Parent.ExchangeHost + "." 
                                + Parent.Name + "." + this.Name + ".serialized");
        }
    }

  [Serializable]
  public class ESEIconDescription
  {
    private int size;

        public int Size
        {
            get { return this.size; }
            set { this.size = value; }
        }
   }

  /// <summary>
  /// Middle level between a tree node and its storage groups. Storagegroups holds ESEBackupInfo
  /// objects, and both methods cast each element to that type.
  /// </summary>
  [Serializable]
  public class ESERegisteredApplication
  {
    private string name;
    private string annotation;
    private int flags;
    private ESEIconDescription icon;
    private string exchangeHost;

    private ArrayList storagegroups;

        public ESERegisteredApplication()
        {
            this.storagegroups = new ArrayList();
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
        public string Annotation
        {
            get { return this.annotation; }
            set { this.annotation = value; }
        }
        public int Flags
        {
            get { return this.flags; }
            set { this.flags = value; }
        }
        public ESEIconDescription Icon
        {
            get { return this.icon; }
            set { this.icon = value; }
        }
        public string ExchangeHost
        {
            get { return this.exchangeHost; }
            set { this.exchangeHost = value; }
        }
        public ArrayList Storagegroups
        {
            get { return this.storagegroups; }
            set { this.storagegroups = value; }
        }

        /// <summary>
        /// The application gets no tree node of its own. Its storage groups attach straight under
        /// root, so the application name never appears in any FullPath.
        /// </summary>
        public void GetBackupItems(ref TreeNode root)
        {
            foreach (ESEBackupInfo ebi in Storagegroups)
            {
                    ebi.GetBackupItems(ref root);
              
            }
        }

        /// <summary>
        /// Returns the first match from the storage groups in list order, or null when none
        /// matches.
        /// </summary>
        public object Locate(string fullpath)
        {
            foreach (ESEBackupInfo ebi in Storagegroups)
            {
                object obj = ebi.Locate(fullpath);
                if (obj != null)
                    return obj;
            }
            return null;
        }
  }

  /// <summary>
  /// One storage group. It owns its Databases list and keeps the log state for incremental backups,
  /// which its databases reach through Parent.
  /// </summary>
  [Serializable]
  public class ESEBackupInfo : PluginBackupItem
  {
    private long instance;
    private string name;
    private int iconIndex;
    private ArrayList databases;
    private ArrayList icons;

        public ESEBackupInfo()
        {
            this.databases = new ArrayList();
            this.icons = new ArrayList();
        }

        public long Instance
        {
            get { return this.instance; }
            set { this.instance = value; }
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public int IconIndex
        {
            get { return this.iconIndex; }
            set { this.iconIndex = value; }
        }

        public ArrayList Databases
        {
            get { return this.databases; }
            set { this.databases = value; }
        }

        public ArrayList Icons
        {
            get { return this.icons; }
            set { this.icons = value; }
        }

    public override bool IsBackupable
    {
      get { return true; }
    }

    

    private IntPtr handle;
    
    public IntPtr Handle
    {
        get { return this.handle; }
        set { this.handle = value; }
    }

    private string exchangeHost;
    
    public string ExchangeHost
    {
        get { return this.exchangeHost; }
        set { this.exchangeHost = value; }
    }

    private string annotation;
    
    public string Annotation
    {
        get { return this.annotation; }
        set { this.annotation = value; }
    }

    #region Incremental Backup properties

    /// <summary>
    /// Unlike the database-level lists, these members start as empty collections, so incremental
    /// code can add to them without a null check.
    /// </summary>
    private ArrayList _backupLogFiles = new ArrayList();

    public ArrayList BackupLogFiles
    {
      get { return _backupLogFiles; }
      set { _backupLogFiles = value; }
    }

    private ArrayList _logStreams = new ArrayList();

    public ArrayList LogStreams
    {
      get { return _logStreams; }
      set { _logStreams = value; }
    }

    private ArrayList _truncateFiles = new ArrayList();

    public ArrayList TruncateFiles
    {
      get { return _truncateFiles; }
      set { _truncateFiles = value; }
    }

    private long _logFileSize = 0; 

    /// <summary>
    /// Approximative size of the log files 
    /// </summary>
    public long LogFileSize
    {
      get { return _logFileSize; }
      set { _logFileSize = value; }
    }

    private Hashtable _logFilesOnServer = new Hashtable();

    /// <summary>
    /// Contains the list of log files stored on the side of the agent
    /// </summary>
    public Hashtable LogFilesOnServer
    {
      get { return _logFilesOnServer; }
      set { _logFilesOnServer = value; }
    }

    #endregion

        /// <summary>
        /// FullPath is the parent item's path plus a backslash plus Name. For example, parent
        /// "SRV1" and name "SG1" give "SRV1\SG1". Each database is then added as a leaf under the
        /// new node.
        /// </summary>
        public void GetBackupItems(ref TreeNode root)
        {
            this.Text = this.Name;
            this.Type = PluginBackupItemType.ExchangeStorageGroup;

            this.FullPath = (root.Tag as PluginBackupItem).FullPath + "\\" + this.Name;
            
            TreeNode node = new TreeNode(this.Name);
            node.Tag = this;
            root.Nodes.Add(node);

            foreach (ESEDatabaseBackupInfo edbi in Databases)
                    edbi.GetBackupItems(ref node);
        }

        /// <summary>
        /// Checks this group first and then its databases in list order. It returns null when
        /// nothing matches.
        /// </summary>
        public object Locate(string fullpath)
        {
            if (fullpath.Equals(this.FullPath))
                return this;

            foreach (ESEDatabaseBackupInfo database in Databases)
            {
                object obj = database.Locate(fullpath);
                if (obj != null)
                    return obj;
            }
            return null;
        }

  }

  /// <summary>
  /// Has only a parameterless constructor and holds no state.
  /// </summary>
  [Serializable]
  public class ESERestoreEnvironment
  {
        public ESERestoreEnvironment()
        {
        }
  }
}
