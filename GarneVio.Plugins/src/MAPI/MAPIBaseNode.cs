/*
 * Represents one MAPI item (root, server, store, mailbox, folder, message and so on) as the Tag of
 * a WinForms TreeNode, and derives its paths, server name, store ID and colour from where it sits
 * in that tree. The constructors either build an empty node or read ID, retention, restorability
 * and versions from an XML element; subclasses then set Type and Text. AddNode must run before the
 * tree-walking members are used: it creates the TreeNode, links Owner, builds FullPath and
 * FullIDPath from the parent's values and colours the node. A node can also be held back from the
 * tree in its parent's ChildCollection, with TreeParent standing in for the missing
 * TreeNode.Parent.
 */
using GarneVio.Client.Shared.Common;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Plugins.Enums;
using System;
using System.Collections;
using System.Xml;

namespace GarneVio.Plugins.MAPI
{
    [Serializable]
    public class MAPIBaseNode : PluginBackupItem
    {
        #region fields
        private bool _isBackupable = false;
        /// <summary>
        /// Static, so every instance shares one value: the first ClassInitialize creates it with
        /// Helper.MakeUniqueGuidString and AddNode joins FullPath segments with it. DisplayPath
        /// swaps it for a backslash. The new modifier hides the base class member of the same name.
        /// </summary>
        private new static String _pathSeparator;
        /// <summary>
        /// Stays Unresolved until a subclass assigns an icon through ImageIndex.
        /// </summary>
        private int _imageIndex = (int)IMAGE_INDEX.Unresolved;
        private bool _isRestorable = false;
        private VERSIONS _versions = null;
        /// <summary>
        /// -1 means no retention was read; only XML elements named folder set it.
        /// </summary>
        private int _retention = -1;
        private long _sizeBytes = 0;
        private string _id = null;
        private string _nodeName = null;
        /// <summary>
        /// Starts true; a Mapi_Dummy child added through AddNode sets its parent's value to false.
        /// </summary>
        private bool _isContentsLoaded = true;
        /// <summary>
        /// Set only by AddNode: the parent's FullIDPath, a backslash, then this node's ID or
        /// display name. It is null until then.
        /// </summary>
        private string _fullIDPath;
        /// <summary>
        /// The TreeNode created by AddNode whose Tag is this object. Owner, TreeParent and the tree
        /// walks depend on it.
        /// </summary>
        private System.Windows.Forms.TreeNode _owner;
        /// <summary>
        /// Lazy caches for ServerName, StoreID, DisplayType and DisplayPath. A null value means the
        /// value has not been computed yet.
        /// </summary>
        private string _serverName = null;
        private string _storeID = null;
        private string _displayType = null;
        private string _displayPath = null;
        /// <summary>
        /// This collection stores the children which have not been added to the tree since
        /// the process of adding a child to the tree results in the immediate  callback of 
        /// the GetBackupables, which is really not intended till now it works, but the
        /// GetBackupables doesnt terminate there and continues listing the backupables
        /// as it found fodler, mailbox without adding them in the tree.
        /// </summary>
        private ArrayList childrenNotInTree;


        #endregion fields

        /// <summary>
        /// Returns the live list rather than a copy, so AddNode on a child and ResetChildCollection
        /// both change what callers hold. A list holding a single null means no child has been held
        /// back yet.
        /// </summary>
        public ArrayList ChildCollection
        {
            get
            {
                return this.childrenNotInTree;
            }
        }

        /// <summary>
        /// Set only when AddNode keeps the node out of the tree. Its TreeNode then has no Parent,
        /// so this field records the intended parent.
        /// </summary>
        private System.Windows.Forms.TreeNode myTreeParent;

        public System.Windows.Forms.TreeNode TreeParent
        {
            get
            {
                // The recorded parent wins, so held-back nodes still resolve. Otherwise
                // Owner.Parent is used, which needs AddNode to have run.
                if (this.myTreeParent != null)
                {
                    return this.myTreeParent;
                }
                else
                {
                    return this._owner.Parent;
                }
            }
        }

        #region constructors
        /// <summary>
        /// Class initialization
        /// </summary>
        private void ClassInitialize(bool backupable)
        {            
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Finest, new object[] { backupable }, System.Threading.Thread.CurrentThread.Name);

            this._isBackupable = backupable;
            this._sizeBytes = 0;
            this._isRestorable = false;
            this._versions = new VERSIONS();
            this._retention = -1;
            this._isContentsLoaded = true;
            this._serverName = null;
            this._displayType = null;

            // The single null entry marks the list as untouched. AddNode removes it when the first
            // held-back child arrives, and ResetChildCollection puts it back.
            this.childrenNotInTree = new ArrayList();
            this.childrenNotInTree.Add(null);

            // Only the first node constructed creates the separator, so every FullPath built later
            // uses the same one.
            if (MAPIBaseNode._pathSeparator == null)
            {
                MAPIBaseNode._pathSeparator = Helper.MakeUniqueGuidString();
            }
        }

        /// <summary>
        /// Parameterless construction yields a backupable node; the XML constructor yields a
        /// non-backupable one.
        /// </summary>
        public MAPIBaseNode()
            : this(true)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="node">Xml node.</param>
        public MAPIBaseNode(XmlNode node)
            : this(false)
        {
            // Attachment elements stop here, leaving ID, name, retention and versions at their
            // ClassInitialize defaults.
            if (node.Name == "attachment")
                return;

            this._id = node.Attributes["ID"].Value;
            this._nodeName = node.Name;
            if (node.Name == "folder")
            {
                // Retention is read only for folder elements, and int.Parse throws when the value
                // is not an integer.
                this._retention = int.Parse(node.Attributes["Retention"].Value);
            }

            // The assignment sits inside the condition: IsRestorable is stored, and only when it
            // is true are the version entries loaded. SizeBytes then takes the Size of the last
            // version. For example, versions of 100 and 250 give 250, and the size stays 0 when
            // there are no versions.
            if (this._isRestorable = bool.Parse(node.Attributes["IsRestorable"].Value))
            {
                this.AddVersions(node);
                if (this.Versions.Count > 0)
                {
                    this._sizeBytes = this.Versions[this.Versions.Count - 1].Size;
                }
            }
        }

        public MAPIBaseNode(bool backupable)
        {
            this.ClassInitialize(backupable);
        }
        #endregion constructors

        #region methods
        public string DisplayPath
        {
            get
            {
                // Computed from FullPath on the first read and cached, so it reflects FullPath as
                // it was at that moment.
                if ((this._displayPath == null))
                {
                    this._displayPath = Helper.PathReplace(this.FullPath, this.PathSeparator, @"\");
                }

                return this._displayPath;
            }
        }

        public string FormattedSize
        {
            get
            {
                // N0 gives group separators and no decimals in the current culture; for example,
                // 1234567 becomes 1,234,567 in en-US.
                return this._sizeBytes.ToString("N0");
            }
        }
        public String ServerName
        {
            get
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Finest, new object[] { }, System.Threading.Thread.CurrentThread.Name);

                string serverName = null;
                // On a cache miss, the code walks up to the nearest Mapi_Server and caches its
                // Text. Store, mailbox and folder levels are passed through, and any other type
                // met on the way, Mapi_Root included, throws.
                if (this._serverName == null)
                {
                    if (this.Type == PluginBackupItemType.Mapi_Server)
                    {
                        // A server starts the walk at its own Owner, so the first pass hits its
                        // own Mapi_Server tag and returns its own Text.
                        System.Windows.Forms.TreeNode parent = this.Owner;
                        do
                        {
                            MAPIBaseNode parentTag = (MAPIBaseNode)(parent.Tag);
                            switch (parentTag.Type)
                            {
                                case PluginBackupItemType.Mapi_Server:
                                    serverName = parentTag.Text;
                                    break;
                                case PluginBackupItemType.Mapi_MailboxStore:
                                case PluginBackupItemType.Mapi_PublicFolderStore:
                                case PluginBackupItemType.Mapi_Mailbox:
                                case PluginBackupItemType.Mapi_PublicFolder:
                                case PluginBackupItemType.Mapi_Folder:
                                    parent = parent.Parent;
                                    break;
                                default:
                                    throw new Exception(String.Format("Unexpected MAPIBaseNode.Type: {0}", parentTag.Type));
                            }
                        } while (serverName == null);
                    }
                    else if (this.Type == PluginBackupItemType.Mapi_Root && this.Owner.Parent.GetType() == typeof(System.Windows.Forms.TreeNode))
                    {
                        // Reached for a root whose parent's runtime type is exactly TreeNode: that
                        // parent's Text is cached directly. A root under a TreeNode subclass falls
                        // through to the general walk below.
                        this._serverName = this.Owner.Parent.Text;
                        return this._serverName;
                    }
                    else
                    {

                        // Other nodes start at Owner.Parent, so their own type is never checked by
                        // the switch.
                        System.Windows.Forms.TreeNode parent = this.Owner.Parent;
                        do
                        {
                            MAPIBaseNode parentTag = (MAPIBaseNode)(parent.Tag);
                            switch (parentTag.Type)
                            {
                                case PluginBackupItemType.Mapi_Server:
                                    serverName = parentTag.Text;
                                    break;
                                case PluginBackupItemType.Mapi_MailboxStore:
                                case PluginBackupItemType.Mapi_PublicFolderStore:
                                case PluginBackupItemType.Mapi_Mailbox:
                                case PluginBackupItemType.Mapi_PublicFolder:
                                case PluginBackupItemType.Mapi_Folder:
                                    parent = parent.Parent;
                                    break;
                                default:
                                    throw new Exception(String.Format("Unexpected MAPIBaseNode.Type: {0}", parentTag.Type));
                            }
                        } while (serverName == null);
                    }

                    this._serverName = serverName;
                }
                return this._serverName;
            }
        }

        public string StoreID
        {
            get
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Finest, new object[] { }, System.Threading.Thread.CurrentThread.Name);

                string storeID = null;
                if (this._storeID == null)
                {
                    // Starts from the recorded parent when one exists, so held-back nodes work.
                    // The walk passes through public folder and folder levels up to the nearest
                    // public folder store or mailbox and caches its ID. Any other type throws, so
                    // this works only for nodes below one of those two.
                    System.Windows.Forms.TreeNode parent = (this.myTreeParent != null) ? this.myTreeParent : this.Owner.Parent;
                    do
                    {
                        MAPIBaseNode parentTag = (MAPIBaseNode)(parent.Tag);
                        switch (parentTag.Type)
                        {
                            case PluginBackupItemType.Mapi_PublicFolderStore:
                            case PluginBackupItemType.Mapi_Mailbox:
                                storeID = parentTag.ID;
                                break;
                            case PluginBackupItemType.Mapi_PublicFolder:
                            case PluginBackupItemType.Mapi_Folder:
                                parent = parent.Parent;
                                break;
                            default:
                                throw new Exception(String.Format("Unexpected MAPIBaseNode.Type: {0}", parentTag.Type));
                        }
                    } while (storeID == null);

                    this._storeID = storeID;
                }

                return this._storeID;
            }
        }

        public string DisplayType
        {
            get
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Finest, new object[] { }, System.Threading.Thread.CurrentThread.Name);

                if (this._displayType == null)
                {
                    // Drops the Mapi_ prefix (Mapi_PublicFolderStore becomes PublicFolderStore),
                    // then joins the words from Helper.SplitWords with single spaces. The result
                    // is cached.
                    string result = this.Type.ToString();
                    result = result.Replace("Mapi_", "");
                    string[] words = Helper.SplitWords(result);
                    result = String.Join(" ", words);
                    this._displayType = result;
                }

                return this._displayType;
            }
        }

        public string FullIDPath
        {
            get
            {
                return this._fullIDPath;
            }
        }

        public System.Windows.Forms.TreeNode Owner
        {
            get
            {
                return this._owner;
            }
        }

        public bool IsContentsLoaded
        {
            get
            {
                return this._isContentsLoaded;
            }
            set
            {
                // The assignment sits inside the condition. Setting true stores the value and
                // calls UpdateColorAfterExpanded, which needs Owner to be set. Setting false only
                // stores the value.
                if (this._isContentsLoaded = value)
                {
                    this.UpdateColorAfterExpanded();
                }
            }
        }

        public string NodeName
        {
            get
            {
                return this._nodeName;
            }
        }

        public string ID
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
            }
        }

        public override bool IsBackupable
        {
            get
            {
                return this._isBackupable;
            }
            set
            {
                // Only an object whose runtime type is exactly MAPIMailboxNode may change this;
                // every other type throws, including classes derived from it.
                if (this.GetType() != typeof(MAPIMailboxNode))
                {
                    throw new Exception(String.Format("Unexpected MAPIBaseNode type: '{0}'", this.GetType().Name));
                }

                this._isBackupable = value;
            }
        }

        public bool IsRestorable
        {
            get
            {
                return this._isRestorable;
            }
        }


        public int ImageIndex
        {
            get
            {
                return this._imageIndex;
            }

            set
            {
                this._imageIndex = value;
            }
        }

        public new string PathSeparator
        {
            get
            {
                // Returns the shared static value, the same for every instance.
                return MAPIBaseNode._pathSeparator;
            }
        }

        public VERSIONS Versions
        {
            get
            {
                return this._versions;
            }
        }

        public int Retention
        {
            get
            {
                return this._retention;
            }
        }

        public long SizeBytes
        {
            get
            {
                return this._sizeBytes;
            }
            set
            {
                this._sizeBytes = value;
            }
        }

        public string XmlNodeType
        {
            get
            {
                string backupType;
                // Maps each type to the element label used in XML. Attachments, dummies and any
                // unlisted type throw instead of returning a label.
                switch (this.Type)
                {
                    case PluginBackupItemType.Mapi_Root:
                        backupType = "ROOT";
                        break;
                    case PluginBackupItemType.Mapi_Server:
                        backupType = "SERVER";
                        break;
                    case PluginBackupItemType.Mapi_MailboxStore:
                        backupType = "MAILBOX STORE";
                        break;
                    case PluginBackupItemType.Mapi_Mailbox:
                        backupType = "MAILBOX";
                        break;
                    case PluginBackupItemType.Mapi_PublicFolderStore:
                        backupType = "PUBLIC FOLDER STORE";
                        break;
                    case PluginBackupItemType.Mapi_PublicFolder:
                        backupType = "PUBLIC FOLDER";
                        break;
                    case PluginBackupItemType.Mapi_Folder:
                        backupType = "FOLDER";
                        break;
                    case PluginBackupItemType.Mapi_Message:
                        backupType = "MESSAGE";
                        break;
                    case PluginBackupItemType.Mapi_Attachment:
                        throw new Exception(String.Format("Unsupported PluginBackupItemType.Type: {0}", this.Type));
                    default:
                        throw new Exception(String.Format("Unhandled PluginBackupItemType.Type: {0}", this.Type));
                }
                return backupType;
            }
        }
        #endregion methods

        public void ResetChildCollection()
        {
            // Puts back the single-null marker so the next held-back child clears the list instead
            // of being appended after old entries.
            this.childrenNotInTree.Clear();
            this.childrenNotInTree.Add(null);
        }

        #region utility methods

        public virtual void UpdateColorAfterExpanded()
        {
            // Virtual: in this class it turns Owner black, so Owner must already be set by
            // AddNode.
            this.Owner.ForeColor = System.Drawing.Color.Black;
        }

        /// <summary>
        /// Adds version data.
        /// </summary>
        /// <param name="node">XmlNode.</param>
        private void AddVersions(XmlNode node)
        {
            // The relative XPath matches only version elements under direct versions children of
            // this element.
            XmlNodeList nodes = node.SelectNodes("versions/version");
            foreach (XmlNode versionNode in nodes)
            {
                this._versions.Add(versionNode);
            }
        }

        /// <summary>
        /// Adds node
        /// </summary>
        /// <param name="parent">Parent tree node.</param>
        /// <returns>New tree node.</returns>
        public System.Windows.Forms.TreeNode AddNode(System.Windows.Forms.TreeNode parent, bool addInTree)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Finest, new object[] { parent, addInTree }, System.Threading.Thread.CurrentThread.Name);

            System.Windows.Forms.TreeNode newNode;
            string nodeName;
            bool addSorted = false;

            // Stores, mailboxes and public folder stores read Text through their subclass type.
            // Only mailboxes are inserted in sorted order.
            switch (this.Type)
            {
                case PluginBackupItemType.Mapi_MailboxStore:
                    nodeName = ((MAPIMailboxStoreNode)this).Text;
                    break;

                case PluginBackupItemType.Mapi_Mailbox:
                    addSorted = true;
                    nodeName = ((MAPIMailboxNode)this).Text;
                    break;

                case PluginBackupItemType.Mapi_PublicFolderStore:
                    nodeName = ((MAPIPublicFolderStoreNode)this).Text;
                    break;

                default:
                    nodeName = this.Text;
                    break;
            }

            if (parent == null)
            {
                // Without a parent, the TreeNode is created detached and this node becomes a path
                // root whose FullPath and FullIDPath are its name.
                newNode = new System.Windows.Forms.TreeNode(nodeName);
            }
            else
            {
                newNode = new System.Windows.Forms.TreeNode(nodeName);
                if (addInTree)
                {
                    // add mailboxes and public store in a particular position
                    if (addSorted)
                    {
                        // Finds the first sibling whose Text sorts after the name and inserts
                        // before it; equal names go after existing ones. For example, with
                        // siblings Alice and Carol, Bob passes Alice (index 1), stops at Carol and
                        // is inserted at 1.
                        int index = 0;
                        foreach (System.Windows.Forms.TreeNode siblingNode in parent.Nodes)
                        {
                            if (nodeName.CompareTo(siblingNode.Text) < 0)
                                break;
                            ++index;
                        }

                        parent.Nodes.Insert(index, newNode);
                    }
                    else
                    {
                        // add others at the end of the list
                        parent.Nodes.Add(newNode);
                    }
                }
                else
                {
                    //Code to make sure that the newNodes is not added in the tree right away.


                    ArrayList parentChildrenNotInTree = ((MAPIBaseNode)parent.Tag).ChildCollection;
                    // On the first held-back child, the parent's single-null marker is removed
                    // before the child is stored.
                    if (parentChildrenNotInTree.Count == 1)
                    {
                        object nullValue = parentChildrenNotInTree[0];
                        if (nullValue == null)
                        {
                            parentChildrenNotInTree.Clear();
                        }

                    }
                    parentChildrenNotInTree.Add(newNode);
                    // Recorded because newNode has no Parent; TreeParent and StoreID read this
                    // value instead.
                    this.myTreeParent = parent;
                }
            }
            {
                if (parent == null)
                {
                    this.FullPath = nodeName;
                    this._fullIDPath = nodeName;
                }
                else
                {
                    MAPIBaseNode parentTag = (MAPIBaseNode)(parent.Tag);
                    this.FullPath = String.Format("{0}{1}{2}", parentTag.FullPath, MAPIBaseNode._pathSeparator, nodeName);
                    // Children of the root, and dummy nodes, use the display name in the ID path;
                    // all others use ID.
                    if (parentTag.Type == PluginBackupItemType.Mapi_Root || this.Type == PluginBackupItemType.Mapi_Dummy)
                    {
                        this._fullIDPath = String.Format("{0}\\{1}", parentTag.FullIDPath, nodeName);
                    }
                    else
                    {
                        // A null ID is allowed only for an unmounted mailbox store or an error
                        // mailbox. String.Format renders the null as empty text, so the ID path
                        // then ends in a backslash.
                        if (this.ID == null)
                        {
                            //It may from single mounted mailbox store of which part of the entry id is zero
                            if (this.Type != PluginBackupItemType.Mapi_MailboxStore || ((MAPIMailboxStoreNode)this).IsMounted)
                            {
                                if (this.Type != PluginBackupItemType.Mapi_Mailbox || !((MAPIMailboxNode)this).IsErrorNode)
                                {
                                    // DisplayPath is read after FullPath was set above, so the
                                    // message shows the new path.
                                    throw new Exception(String.Format("ID property not set for MAPIBaseNode '{0}'", this.DisplayPath));
                                }
                            }

                        }
                        this._fullIDPath = String.Format("{0}\\{1}", parentTag.FullIDPath, this.ID);
                    }
                }

                if (this.Type == PluginBackupItemType.Mapi_Message)
                {
                    // Each attachment gets the message's own FullPath (parent path, separator,
                    // message name). This needs a non-null parent.
                    foreach (System.Windows.Forms.TreeNode node in ((MAPIMessageNode)this).ChildNodes)
                    {
                        (((MAPIBaseNode)node.Tag)).FullPath = String.Format("{0}{1}{2}",
                            ((MAPIBaseNode)(parent.Tag)).FullPath, MAPIBaseNode._pathSeparator, nodeName);
                    }
                }

                // color node names..
                newNode.Tag = this;
                // Owner is set before the colour switch because the IsContentsLoaded setter used
                // below recolours through Owner.
                this._owner = newNode;

                #region determine properties

                switch (this.Type)
                {
                    case PluginBackupItemType.Mapi_Root:
                        // A root turns red when its Error is non-null.
                        newNode.ForeColor = Helper.IIf<System.Drawing.Color>(((MAPIRootNode)this).Error == null,
                            System.Drawing.Color.Black, System.Drawing.Color.Red);
                        break;

                    case PluginBackupItemType.Mapi_MailboxStore:
                        newNode.ForeColor = Helper.IIf<System.Drawing.Color>(((MAPIMailboxStoreNode)this).IsMounted,
                            System.Drawing.Color.Black, System.Drawing.Color.Red);
                        break;

                    case PluginBackupItemType.Mapi_Mailbox:
                        MAPIMailboxNode mailboxNode = (MAPIMailboxNode)this;
                        newNode.ForeColor = Helper.IIf<System.Drawing.Color>((mailboxNode.IsAccessible && mailboxNode.IsLinkedToUser && !mailboxNode.IsErrorNode),
                            System.Drawing.Color.Black, System.Drawing.Color.Red);
                        // Error mailboxes count as loaded. Setting true calls
                        // UpdateColorAfterExpanded, which in this class repaints the node black
                        // over the red just chosen; other mailboxes are marked not loaded and keep
                        // their colour.
                        mailboxNode.IsContentsLoaded = mailboxNode.IsErrorNode;
                        break;

                    case PluginBackupItemType.Mapi_PublicFolderStore:
                        newNode.ForeColor = Helper.IIf<System.Drawing.Color>(((MAPIPublicFolderStoreNode)this).IsMounted,
                            System.Drawing.Color.Black, System.Drawing.Color.Red);
                        break;

                    case PluginBackupItemType.Mapi_Dummy:

                        // newNode.Parent is non-null only when the node was added with a parent
                        // and addInTree true. The parent turns blue and is marked not loaded;
                        // setting false does not recolour it.
                        newNode.Parent.ForeColor = System.Drawing.Color.Blue;
                        ((MAPIBaseNode)newNode.Parent.Tag).IsContentsLoaded = false;
                        break;
                }
                #endregion determine properties

                return newNode;
            }
        }
        #endregion utility methods
    }
}
