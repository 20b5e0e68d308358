/*
 * DataExplorer is a user control that builds a tree of backup plugin nodes in folderView and lists
 * the selected node's children in filesView. It shows each node's selection state as a checkbox
 * image. BuildTree adds one top-level tree node for each plugin context whose root is a
 * RootPluginNode and records it in BackupPlugins under a resource type. It then builds that node's
 * subtree and refreshes its checkbox images. A click changes the node's PluginNodeState through
 * ChangeState, then recomputes images on every ancestor and on the expanded descendants. The
 * system state and SQL Server sections track their selections as path strings in
 * systemStateResources and sqlServerResources, set TaskModified whenever those lists change, and
 * work out the three-way tree images from them.
 */
namespace GarneVio.Client.Explorer
{
    #region Uses
    #region System
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;
    #endregion System

    #region External
    using GarneVio.Business.Common;
    using GarneVio.Client.Explorer.Entities;
    using GarneVio.Client.Forms.Controls;
    using GarneVio.Client.Shared;
    using GarneVio.Client.Shared.Common;
    using GarneVio.Client.Shared.IO;
    using GarneVio.Diagnostics;
    using GarneVio.Plugins;
    using GarneVio.Plugins.Common.Enums;
    using GarneVio.Plugins.Common.Implementation;
    using GarneVio.Plugins.Common.Implementation.Base;
    using GarneVio.Plugins.Common.Interfaces;
    using GarneVio.Plugins.Enums;
    using GarneVio.Plugins.HyperV;
    using GarneVio.Plugins.HyperV.Nodes;
    using GarneVio.Plugins.Systemstate;
    using GarneVio.ExchangeVssHelper;
    #endregion External

    #region Internal
    using Explorer.Enums;
    using Plugins.SQLServer;
    #endregion Internal

    using Microsoft.Win32;
    #endregion Uses

    public partial class DataExplorer : UserControl
    {
        #region Consts

        /// <summary>
        /// Fixed plugin name strings, public so they can be compared against from outside the
        /// control.
        /// </summary>
        public const string SqlPluginName = "SQL";
        public const string MapiPluginName = "MAPI";
        public const string ExchangePluginName = "Exchange";
        public const string SystemStatePluginName = "SystemState";
        public const string HyperVPluginName = "HyperV";

        #endregion Consts

        #region Controls

        private System.ComponentModel.IContainer components;
        internal RestrictedTreeView folderView;
        private System.Windows.Forms.Splitter splitter;
        private System.Windows.Forms.Panel pnlLeft;
        private System.Windows.Forms.Panel pnlRight;
        private System.Windows.Forms.ListView filesView;
        internal System.Windows.Forms.ColumnHeader ColumnHeaderName;
        internal System.Windows.Forms.ColumnHeader ColumnHeaderSize;
        internal System.Windows.Forms.ColumnHeader ColumnHeaderType;
        internal System.Windows.Forms.ColumnHeader ColumnHeaderModifyDate;
        internal System.Windows.Forms.ColumnHeader ColumnHeaderCreationDate;
        private System.Windows.Forms.ColumnHeader columnItemsTotalCount;
        private System.Windows.Forms.ColumnHeader columnStoresCount;
        private System.Windows.Forms.ColumnHeader columnMailboxesCount;
        private System.Windows.Forms.ColumnHeader columnPublicFoldersCount;
        private System.Windows.Forms.ColumnHeader columnFoldersCount;
        private System.Windows.Forms.ColumnHeader columnSubfoldersCount;
        private System.Windows.Forms.ColumnHeader columnMessagesCount;
        private System.Windows.Forms.ColumnHeader columnAttachmtensCount;
        private System.Windows.Forms.ContextMenu ListViewContextPopup;
        private System.Windows.Forms.ContextMenu TreeViewContextPopup;
        private System.Windows.Forms.ContextMenu parentViewMenu;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Control hostCbPlugins;
        private System.Windows.Forms.Panel pnlMain;
        private System.Windows.Forms.Panel pnlExplorer;
        private System.Windows.Forms.Panel pnlSelectResource;
        private System.Windows.Forms.PictureBox pictureRefresh;
        private System.Windows.Forms.Label lblSelectFilesAndFolders;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.Button btnUndo;
        private System.Windows.Forms.ComboBox cbUrl;
        private System.Windows.Forms.ImageList stateImageList;
        /// <summary>
        /// Declared dynamic, so every member access on this combo is bound at run time and is not
        /// checked by the compiler.
        /// </summary>
        private dynamic cbPlugins;

        #endregion Controls

        public string FilesAndFoldersPluginName;

        /// <summary>
        /// Adds one top-level node for each usable context, then fills in its children and its
        /// checkbox images. Contexts whose RootNode is not a RootPluginNode are skipped without
        /// adding anything.
        /// </summary>
        private void BuildTree(IEnumerable<IPluginContext> context, TreeView treeView)
        {
            foreach (IPluginContext ctx in context)
            {
                // Every context must derive from BasePluginContext, because this direct cast
                // throws InvalidCastException for any other implementation.
                var pluginContext = (BasePluginContext)ctx;
                var rootNode = pluginContext.RootNode as RootPluginNode;

                if (rootNode != null)
                {
                    // The node's Name is the plugin Uid string and its text is the context title,
                    // so keyed lookups such as Nodes[key] find it by Uid.
                    var node = treeView.Nodes.Add(pluginContext.Plugin.Uid.ToString(), pluginContext.Title);

                    // The resource type depends on the context type: system state and Hyper-V get
                    // their own types, and every other context is registered as File.
                    if (pluginContext is SystemstatePluginContext)
                    {
                        BackupPlugins.Add(new BackupPlugin(rootNode.Title, node, PluginTaskResourceType.SystemState));
                    }
                    else if (pluginContext is HyperVPluginContext)
                    {
                        BackupPlugins.Add(new BackupPlugin(rootNode.Title, node, PluginTaskResourceType.HyperV));
                    }
                    else
                    {
                        BackupPlugins.Add(new BackupPlugin(rootNode.Title, node, PluginTaskResourceType.File));
                    }

                    // Tag has to be set before the next calls, because SetTreeNodeImage,
                    // BuildTreeNode and UpdateSelectedNode all read node.Tag. Without it, the node
                    // would get no image and no children.
                    node.Tag = rootNode;

                    SetTreeNodeImage(node);

                    // The subtree is built before UpdateSelectedNode runs, so the check-image
                    // refresh can reach the new child tree nodes.
                    BuildTreeNode(node);
                    UpdateSelectedNode(node);
                }
            }
        }

        /// <summary>
        /// Picks the icon from the runtime type of the Tag. A root of any other context, and any
        /// other tag type, keeps its current image. SelectedImageIndex is copied so the icon does
        /// not change when the node is selected.
        /// </summary>
        private void SetTreeNodeImage(TreeNode treeNode)
        {
            if (treeNode.Tag is RootPluginNode)
            {
                var rootNode = treeNode.Tag as RootPluginNode;
                if (rootNode.PluginContext is SystemstatePluginContext)
                {
                    SetSystemStateImage(treeNode);
                }
                else if (rootNode.PluginContext is HyperVPluginContext)
                {
                    treeNode.ImageIndex = PluginConstants.MAPIImgIndexes[3];
                    treeNode.SelectedImageIndex = treeNode.ImageIndex;
                }
            }
            else if (treeNode.Tag is HypervVMNode)
            {
                treeNode.ImageIndex = PluginConstants.MAPIImgIndexes[4];
                treeNode.SelectedImageIndex = treeNode.ImageIndex;
            }
            else if (treeNode.Tag is VHDNode)
            {
                treeNode.ImageIndex = PluginConstants.SysStateImgIndexes[5];
                treeNode.SelectedImageIndex = treeNode.ImageIndex;
            }
        }

        /// <summary>
        /// Clears existing children first, so a rebuild does not add duplicates. Only nodes tagged
        /// with a RootPluginNode that has a PluginContext get rebuilt.
        /// </summary>
        private void BuildTreeNode(TreeNode node)
        {
            if (node.Nodes.Count > 0)
            {
                node.Nodes.Clear();
            }

            var root = node.Tag as RootPluginNode;

            if (root != null && root.PluginContext != null)
            {
                BuildTreeNode(node, root, true);
            }
        }

        /// <summary>
        /// When isRoot is true, treeNode itself is used as the entry and no new node is added.
        /// Otherwise a child keyed and titled by the plugin node's title is added. Returns the
        /// entry node so the caller can set its images.
        /// </summary>
        private TreeNode BuildTreeNode(TreeNode treeNode, IPluginNode pluginNode, bool isRoot)
        {
            TreeNode entryNode;

            if (!isRoot)
            {
                // Several children with the same title get the same key, and a keyed lookup then
                // returns the first of them.
                entryNode = treeNode.Nodes.Add(pluginNode.Title, pluginNode.Title);
                entryNode.Tag = pluginNode;
            }
            else
                entryNode = treeNode;

            foreach (var item in pluginNode.Children)
            {
                // Only plugin nodes that have children of their own, or that are Hyper-V VMs,
                // become tree nodes. Plain leaves appear only in the list view through
                // FillListView.
                if (item.Children.Count > 0 || item is HypervVMNode)
                {
                    var child = BuildTreeNode(entryNode, item, false);

                    SetTreeNodeImage(child);
                    UpdateTreeNodeImage(child, GetCheckBoxState(item));
                }
            }

            return entryNode;
        }

        /// <summary>
        /// A checked box sets the plugin node to Manual and an unchecked one sets it to None. Then
        /// ancestors and descendants are refreshed through the overload below.
        /// </summary>
        private void UpdateSelectedNode(TreeNode selectedNode, bool isChecked)
        {
            var selectedPluginNode = selectedNode.Tag as IPluginNode;
            if (selectedPluginNode != null)
            {
                selectedPluginNode.ChangeState(isChecked ? PluginNodeState.Manual : PluginNodeState.None, true);
            }

            UpdateSelectedNode(selectedNode, selectedPluginNode);
        }

        /// <summary>
        /// If pluginNode is null, it is taken from selectedNode.Tag. An independent root
        /// (IsDependent false) only refreshes its own image, so its children are not revisited. Any
        /// other node refreshes its ancestors and then itself and its descendants.
        /// </summary>
        private void UpdateSelectedNode(TreeNode selectedNode, IPluginNode pluginNode = null)
        {
            if (selectedNode != null)
            {
                if (pluginNode == null)
                {
                    pluginNode = selectedNode.Tag as IPluginNode;
                }

                if (pluginNode != null)
                {
                    bool updateChildrenAndParent = true;

                    var root = pluginNode as RootPluginNode;

                    if (root != null && !root.IsDependent)
                    {
                        updateChildrenAndParent = false;
                    }

                    if (updateChildrenAndParent)
                    {
                        UpdateParentNode(selectedNode);
                        UpdateChildrenNodes(selectedNode);
                    }
                    else
                    {
                        UpdateTreeNodeImage(selectedNode, GetCheckBoxState(pluginNode));
                    }
                }
            }
        }

        /// <summary>
        /// Each image is recomputed from the node's own plugin state. Child tree nodes are visited
        /// only when the node is expanded, so collapsed subtrees are not touched here.
        /// </summary>
        private void UpdateChildrenNodes(TreeNode node)
        {
            var pluginNode = node.Tag as IPluginNode;
            if (pluginNode != null)
            {
                UpdateTreeNodeImage(node, GetCheckBoxState(pluginNode));

                if (node.IsExpanded || (node.Nodes.Count == 0 && pluginNode.IsLoaded && pluginNode.Children.Count > 0))
                {
                    foreach (TreeNode childNode in node.Nodes)
                    {
                        UpdateChildrenNodes(childNode);
                    }
                }
            }
        }

        /// <summary>
        /// Walks up one parent at a time. It stops at the top of the tree or at the first ancestor
        /// whose Tag is not an IPluginNode.
        /// </summary>
        private void UpdateParentNode(TreeNode selectedNode)
        {
            TreeNode parentNode = selectedNode.Parent;

            if (parentNode != null)
            {
                var parentPluginNode = parentNode.Tag as IPluginNode;

                if (parentPluginNode != null)
                {
                    UpdateTreeNodeImage(parentNode, GetCheckBoxState(parentPluginNode));
                    UpdateParentNode(parentNode);
                }
            }
        }

        /// <summary>
        /// Passes CheckBoxStateConverter on, so the VisualStyles state is turned into an index in
        /// the state image list.
        /// </summary>
        private void UpdateTreeNodeImage(TreeNode node, CheckBoxState state)
        {
            SetTreeViewItem(node, (int)state, CheckBoxStateConverter);
        }

        /// <summary>
        /// Unselectable nodes ignore the click. None becomes Manual, and Manual or Included becomes
        /// None. Any other state, such as Imported, is left as it is, though the images are still
        /// refreshed.
        /// </summary>
        private void ProcessListItemClick(ListViewItem lvi, TreeNode treeNode)
        {
            var pluginNode = lvi.Tag as IPluginNode;

            if (pluginNode != null)
            {
                if (pluginNode.IsSelectable)
                {
                    if (pluginNode.State == PluginNodeState.None)
                        pluginNode.ChangeState(PluginNodeState.Manual, true);
                    else if (pluginNode.State == PluginNodeState.Manual || pluginNode.State == PluginNodeState.Included)
                        pluginNode.ChangeState(PluginNodeState.None, true);

                    lvi.StateImageIndex = CheckBoxStateConverter((int)GetCheckBoxState(pluginNode));

                    // The tree node is expanded before propagation because UpdateChildrenNodes
                    // only descends into expanded nodes. Without this step, the children of a
                    // collapsed node would keep stale images.
                    if (!treeNode.IsExpanded)
                        treeNode.Expand();

                    UpdateSelectedNode(treeNode);
                }
            }
        }

        /// <summary>
        /// A null plugin node leaves the list untouched. Otherwise the list is rebuilt with one
        /// item for each child: image 0 first, replaced by SetListViewImage for the known node
        /// types.
        /// </summary>
        private void FillListView(IPluginNode pluginNode)
        {
            if (pluginNode != null)
            {
                filesView.Items.Clear();
                filesView.BeginUpdate();

                foreach (var childNode in pluginNode.Children)
                {
                    var listItem = filesView.Items.Add(childNode.Title, childNode.Title, 0);
                    listItem.Tag = childNode;
                    listItem.StateImageIndex = CheckBoxStateConverter((int)GetCheckBoxState(childNode));

                    SetListViewImage(childNode, listItem);
                }

                filesView.EndUpdate();
            }
        }

        /// <summary>
        /// The icon is chosen by node type, using the same indexes as SetTreeNodeImage. A
        /// SimplePluginNode climbs to its topmost ancestor and takes that ancestor's icon, so
        /// nested items show their plugin's image.
        /// </summary>
        private void SetListViewImage(IPluginNode pluginNode, ListViewItem listViewItem)
        {
            if (pluginNode is RootPluginNode)
            {
                var root = pluginNode as RootPluginNode;
                if (root.PluginContext is SystemstatePluginContext)
                {
                    listViewItem.ImageIndex = PluginConstants.SysStateImgIndexes[1];
                }
                else if (root.PluginContext is HyperVPluginContext)
                {
                    listViewItem.ImageIndex = PluginConstants.MAPIImgIndexes[3];
                }
            }
            else if (pluginNode is HypervVMNode)
            {
                listViewItem.ImageIndex = PluginConstants.MAPIImgIndexes[4];
            }
            else if (pluginNode is VHDNode)
            {
                listViewItem.ImageIndex = PluginConstants.SysStateImgIndexes[5];
            }
            else if (pluginNode is SimplePluginNode)
            {
                while (pluginNode.ParentNode != null)
                {
                    pluginNode = pluginNode.ParentNode;
                }

                SetListViewImage(pluginNode, listViewItem);
            }
        }

        /// <summary>
        /// Builds a VisualStyles CheckBoxState by arithmetic on the enum values: 1 UncheckedNormal,
        /// 4 UncheckedDisabled, 5 CheckedNormal, 8 CheckedDisabled, 9 MixedNormal, 12
        /// MixedDisabled. For example, an Included but unselectable node gives 1+4+3 = 8, which is
        /// CheckedDisabled. An unselectable Imported node gives 1+8+3 = 12, which is MixedDisabled.
        /// </summary>
        private CheckBoxState GetCheckBoxState(IPluginNode node)
        {
            int state = 1;
            if (node.IsSelected || node.State == PluginNodeState.Included)
            {
                state += 4;
            }
            else if (node.State == PluginNodeState.Imported)
            {
                state += 8;
            }

            if (!node.IsSelectable)
            {
                state += 3;
            }

            return (CheckBoxState)state;
        }

        /// <summary>
        /// Maps the VisualStyles state to a CheckBoxStates value, and the result is used as a state
        /// image index. Hot, pressed and UncheckedNormal states fall through to Unchecked.
        /// GetCheckBoxState never produces hot or pressed states anyway.
        /// </summary>
        private int CheckBoxStateConverter(int sourceState)
        {
            CheckBoxState sState = (CheckBoxState)sourceState;
            var state = CheckBoxStates.Unchecked;
            switch (sState)
            {
                case CheckBoxState.CheckedNormal:
                    state = CheckBoxStates.Checked;
                    break;
                case CheckBoxState.CheckedDisabled:
                    state = CheckBoxStates.Unproc_Checked;
                    break; ;
                case CheckBoxState.UncheckedDisabled:
                    state = CheckBoxStates.Unproc_Unchecked;
                    break;
                case CheckBoxState.MixedNormal:
                case CheckBoxState.MixedDisabled:
                    state = CheckBoxStates.Indeterminate;
                    break;
            }

            return (int)state;
        }

        #region SystemState

        /// <summary>
        /// Compares each scheduled entry's ToString with fullPath using exact, case-sensitive
        /// string equality.
        /// </summary>
        private bool IsSystemStateResourceScheduled(string fullPath)
        {
            for (var i = 0; i < systemStateResources.Count; i++)
            {
                if (systemStateResources[i].ToString() == fullPath)
                {
                    return true;
                }
            }

            return false;
        }

        private void SetSystemStateImage(TreeNode baseSystemStateNode)
        {
            baseSystemStateNode.ImageIndex = PluginConstants.SysStateImgIndexes[(int)SystemStateImgIndex.SystemState];
            baseSystemStateNode.SelectedImageIndex = baseSystemStateNode.ImageIndex;
        }

        /// <summary>
        /// An explicit state is applied as given. TriStateChecked instead means the state is
        /// derived: Checked if the item is backupable and its FullPath is scheduled, otherwise
        /// Unchecked. The result is stored on the item so the next toggle can read it. The Tag must
        /// be a PluginBackupItem.
        /// </summary>
        private void SetSystemStateNodeState(TreeNode node, CheckBoxStates checkBoxState, bool forceUpdate)
        {
            var newState = CheckBoxStates.Unchecked;
            if (checkBoxState != CheckBoxStates.TriStateChecked)
            {
                newState = checkBoxState;
            }
            else if (((PluginBackupItem)node.Tag).IsBackupable)
            {
                var key = ((PluginBackupItem)node.Tag).FullPath;
                if (IsSystemStateResourceScheduled(key))
                {
                    newState = CheckBoxStates.Checked;
                }
            }

            SetTreeNodeState(node, newState, forceUpdate);
            ((PluginBackupItem)node.Tag).CheckBoxState = newState;
        }

        /// <summary>
        /// Unchecked becomes Checked, and Checked or Indeterminate becomes Unchecked. Any other
        /// stored state is left alone. The redraw is wrapped in BeginUpdate/EndUpdate and finished
        /// with Refresh so the tree repaints once.
        /// </summary>
        private void ToggleSystemStateTreeNodeState(TreeNode treeNode)
        {
            var node = (PluginBackupItem)treeNode.Tag;
            var state = node.CheckBoxState;

            folderView.BeginUpdate();
            switch (state)
            {
                case CheckBoxStates.Unchecked:
                    SetSystemStateNodeState(treeNode, CheckBoxStates.Checked, false);
                    break;
                case CheckBoxStates.Checked:
                case CheckBoxStates.Indeterminate:
                    SetSystemStateNodeState(treeNode, CheckBoxStates.Unchecked, false);
                    break;
            }

            folderView.EndUpdate();
            folderView.Refresh();
        }

        /// <summary>
        /// Every row gets the same unprocessed state image, chosen from isChecked, so no single
        /// component can be toggled here. Active Directory and SYSVOL are listed only when Settings
        /// reports a domain controller.
        /// </summary>
        private void DisplaySystemStateItems(bool isChecked)
        {
            UpdateListView(ListViews.SystemState);

            var state = isChecked ? CheckBoxStates.Unproc_Checked : CheckBoxStates.Unproc_Unchecked;
            filesView.BeginUpdate();
            try
            {
                filesView.Items.Clear();
                ListViewItem item = null;

                if (Settings.IsDomainController)
                {
                    item = new ListViewItem("Active directory");
                    item.ImageIndex = PluginConstants.SysStateImgIndexes[(int)SystemStateImgIndex.ActiveDirectory];
                    item.StateImageIndex = (int)state;

                    filesView.Items.Add(item);
                }

                item = new ListViewItem("Boot Files");
                item.ImageIndex = PluginConstants.SysStateImgIndexes[(int)SystemStateImgIndex.BootFiles];
                item.StateImageIndex = (int)state;

                filesView.Items.Add(item);

                item = new ListViewItem("COM+ Class Registration Database");
                item.ImageIndex = PluginConstants.SysStateImgIndexes[(int)SystemStateImgIndex.ClassDatabase];
                item.StateImageIndex = (int)state;

                filesView.Items.Add(item);

                item = new ListViewItem("Registry");
                item.ImageIndex = PluginConstants.SysStateImgIndexes[(int)SystemStateImgIndex.Registry];
                item.StateImageIndex = (int)state;

                filesView.Items.Add(item);

                if (Settings.IsDomainController)
                {
                    item = new ListViewItem("SYSVOL");
                    item.ImageIndex = PluginConstants.SysStateImgIndexes[(int)SystemStateImgIndex.SysVol];
                    item.StateImageIndex = (int)state;

                    filesView.Items.Add(item);
                }
            }
            finally
            {
                // Runs in finally so the list view leaves update mode even if adding an item
                // throws.
                filesView.EndUpdate();
            }
        }

        /// <summary>
        /// Clears the list before adding, so at most one system state resource is ever scheduled.
        /// </summary>
        private void AddSystemStateResourceToSchedule(string resource)
        {
            systemStateResources.Clear();
            systemStateResources.Add(resource);
            TaskModified = true;
        }

        private void RemoveSystemStateResourceToSchedule()
        {
            systemStateResources.Clear();
            TaskModified = true;
        }

        #endregion SystemState

        #region SqlServer

        /// <summary>
        /// Matches an entry equal to fullPath. The next method matches entries below it instead.
        /// </summary>
        private bool IsSqlResourceScheduled(string fullPath)
        {
            return FindScheduledSqlItem(fullPath, false) >= 0;
        }

        private bool IsSqlResourceChildScheduled(string fullPath)
        {
            return FindScheduledSqlItem(fullPath, true) >= 0;
        }

        /// <summary>
        /// Finds the scheduled SQL item.
        /// </summary>
        /// <param name="fullPath">The full path.</param>
        /// <param name="findChild">if set to <c>true</c> [find child].</param>
        /// <returns>if found returns >=0 item index, -1 otherwise</returns>
        private int FindScheduledSqlItem(string fullPath, bool findChild)
        {
            // The loop does not stop at the first hit, so the index of the last match is returned.
            // For a child search with fullPath "SRV", the entry "SRV\\Sales" matches, but "SRV"
            // itself and "SRV2\\Sales" do not.
            int ret = -1;
            for (var i = 0; i < sqlServerResources.Count; i++)
            {
                if (!findChild)
                {
                    if (sqlServerResources[i].ToString() == fullPath)
                    {
                        ret = i;
                    }
                }
                else if (sqlServerResources[i].ToString().StartsWith(fullPath + "\\"))
                {
                    ret = i;
                }
            }

            return ret;
        }

        /// <summary>
        /// Each node gets its image before recursion. Because a server node's children are cleared
        /// in that step, the loop only reaches children of nodes that are not servers.
        /// </summary>
        private void SetSqlImages(TreeNode baseSqlNode)
        {
            SetSqlImage(baseSqlNode);
            foreach (TreeNode node in baseSqlNode.Nodes)
            {
                SetSqlImages(node);
            }
        }

        /// <summary>
        /// Sets the icon from the item type. Types other than server or database keep their
        /// existing ImageIndex.
        /// </summary>
        private void SetSqlImage(TreeNode sqlNode)
        {
            var pluginBackupItem = sqlNode.Tag as PluginBackupItem;

            switch (pluginBackupItem.Type)
            {
                case PluginBackupItemType.SQLServer:
                    sqlNode.ImageIndex = PluginConstants.SQLServerImgIndexes[(int)SQLServerImgIndex.Server];

                    // Replace the SQLServerBackend object with SqlDbServer
                    var key = ((PluginBackupItem)sqlNode.Tag).FullPath;
                    // The backend is read before Tag is replaced, because the SqlDbServer below
                    // wraps it together with the server's FullPath.
                    var tmpSqlServer = (SQLServerBackend)sqlNode.Tag;
                    var tmpTreeNode = (TreeNode)sqlNode.Clone();
                    foreach (TreeNode node in tmpTreeNode.Nodes)
                    {
                        SetSqlImage(node);
                    }

                    // DisplaySqlItems and AddSqlResourceToSchedule cast a server node's Tag to
                    // SqlDbServer, so this replacement has to happen before they run. Databases
                    // are listed from the wrapper rather than from child tree nodes.
                    sqlNode.Tag = new SqlDbServer(tmpSqlServer, key);

                    // Remove all child nodes
                    sqlNode.Nodes.Clear();
                    break;
                case PluginBackupItemType.SQLDatabase:
                    sqlNode.ImageIndex = PluginConstants.SQLServerImgIndexes[(int)SQLServerImgIndex.Database];
                    break;
            }

            sqlNode.SelectedImageIndex = sqlNode.ImageIndex;
        }

        /// <summary>
        /// Same scheme as the system state version, with an extra partial case. If
        /// sqlServerResources holds only "SRV\\Sales", the node "SRV" is not an exact match but has
        /// a scheduled child, so it becomes Indeterminate.
        /// </summary>
        private void SetSqlNodeState(TreeNode node, CheckBoxStates checkBoxState, bool forceUpdate)
        {
            var newState = CheckBoxStates.Unchecked;
            if (checkBoxState != CheckBoxStates.TriStateChecked)
            {
                newState = checkBoxState;
            }
            else if (((PluginBackupItem)node.Tag).IsBackupable)
            {
                var key = ((PluginBackupItem)node.Tag).FullPath;
                if (IsSqlResourceScheduled(key))
                {
                    newState = CheckBoxStates.Checked;
                }
                else if (IsSqlResourceChildScheduled(key))
                {
                    newState = CheckBoxStates.Indeterminate;
                }
            }

            SetTreeNodeState(node, newState, forceUpdate);
            ((PluginBackupItem)node.Tag).CheckBoxState = newState;
        }

        /// <summary>
        /// Unchecked becomes Checked, and Checked or Indeterminate becomes Unchecked. Any other
        /// state is unchanged, and the tree repaints once after EndUpdate.
        /// </summary>
        private void ToggleSqlServerTreeNodeState(TreeNode objTreeNode)
        {
            var node = (PluginBackupItem)objTreeNode.Tag;
            var state = node.CheckBoxState;

            folderView.BeginUpdate();
            switch (state)
            {
                case CheckBoxStates.Unchecked:
                    SetSqlNodeState(objTreeNode, CheckBoxStates.Checked, false);
                    break;
                case CheckBoxStates.Checked:
                case CheckBoxStates.Indeterminate:
                    SetSqlNodeState(objTreeNode, CheckBoxStates.Unchecked, false);
                    break;
            }

            folderView.EndUpdate();
            folderView.Refresh();
        }

        /// <summary>
        /// The server is looked up by its tree node key under SqlServersRoot. Each database row
        /// inherits the server's stored checkbox state, unless that state is partial.
        /// </summary>
        private void DisplaySqlItems(string serverName)
        {
            UpdateListView(ListViews.SqlServer);

            filesView.BeginUpdate();

            filesView.Items.Clear();
            try
            {
                // A key with no matching node yields null here, so the Tag access throws before
                // any rows are added.
                var dbServer = (SqlDbServer)SqlServersRoot.Nodes[serverName].Tag;
                foreach (SQLServerDatabase db in (dbServer.DbServer.Databases))
                {
                    AddSqlListViewItem(db, dbServer.CheckBoxState);
                }
            }
            finally
            {
                filesView.EndUpdate();
            }
        }

        /// <summary>
        /// The database's state is taken from a fully checked or fully unchecked server; otherwise
        /// it is looked up in the schedule. The state is stored on the database so
        /// AddSqlResourceToSchedule can inspect the sibling databases later.
        /// </summary>
        private void AddSqlListViewItem(SQLServerDatabase db, CheckBoxStates parentState)
        {
            var lvi = new ListViewItem(db.Name);
            lvi.SubItems.Add(Format.GetHumanSize(db.Size));
            lvi.ImageIndex = PluginConstants.SQLServerImgIndexes[(int)SQLServerImgIndex.Database];
            lvi.Tag = db;

            filesView.Items.Add(lvi);

            CheckBoxStates dbState;
            if (db.IsBackupable)
            {
                if (parentState == CheckBoxStates.Checked || parentState == CheckBoxStates.Unchecked)
                {
                    dbState = parentState;
                }
                else if (IsSqlResourceScheduled(db.FullPath))
                {
                    dbState = CheckBoxStates.Checked;
                }
                else
                {
                    dbState = CheckBoxStates.Unchecked;
                }

                // State image 2 shows checked and 1 shows unchecked. Databases that are not
                // backupable get image 4 and are always stored as Unchecked.
                lvi.StateImageIndex = dbState == CheckBoxStates.Checked ? 2 : 1;
            }
            else
            {
                dbState = CheckBoxStates.Unchecked;
                lvi.StateImageIndex = 4;
            }

            db.CheckBoxState = dbState;
        }

        private void AddSqlResourceToSchedule(TreeNode parentNode, string resource)
        {
            if (parentNode == null) // means that we toggle an item that is not in the list
            {
                sqlServerResources.Add(resource);
                TaskModified = true;
            }
            else
            {
                // The two flags track whether every other backupable database is Checked, or every
                // one is Unchecked. Non-backupable databases count toward both, and the scan stops
                // early once both flags are false.
                var markAsChecked = true;
                var markAsUnchecked = true;
                var databases = ((SqlDbServer)parentNode.Tag).DbServer.Databases;
                var databasesCount = databases.Count;
                for (var i = 0; i < databasesCount; i++)
                {
                    var db = (SQLServerDatabase)databases[i];
                    if (db.FullPath != resource)
                    {
                        markAsChecked = markAsChecked && (!db.IsBackupable || db.CheckBoxState == CheckBoxStates.Checked);
                        markAsUnchecked = markAsUnchecked && (!db.IsBackupable || db.CheckBoxState == CheckBoxStates.Unchecked);
                        if (!markAsChecked && !markAsUnchecked)
                        {
                            break;
                        }
                    }
                }

                // If every sibling is already checked, the whole server is scheduled and marked
                // Checked instead of listing each database. With no other databases, both flags
                // stay true and this branch runs, so checking a server's only database schedules
                // the whole server.
                if (markAsChecked)
                {
                    // The related entries are cleared before the server path is added, so the
                    // schedule does not hold both the server and its databases.
                    DeleteAllSqlResourcesRelatedToSqlServer(resource);
                    sqlServerResources.Add(((PluginBackupItem)parentNode.Tag).FullPath);
                    TaskModified = true;

                    folderView.BeginUpdate();
                    SetSqlNodeState(parentNode, CheckBoxStates.Checked, false);
                    folderView.EndUpdate();
                }
                else if (markAsUnchecked)
                {
                    sqlServerResources.Add(resource);
                    TaskModified = true;

                    folderView.BeginUpdate();
                    SetSqlNodeState(parentNode, CheckBoxStates.Indeterminate, false);
                    folderView.EndUpdate();
                }
                else
                {
                    sqlServerResources.Add(resource);
                    TaskModified = true;
                }
            }
        }

        #endregion SqlServer

        #region Combo

        /// <summary>
        /// Callback that takes the resource type of a plugin to display; it stays null until
        /// assigned.
        /// </summary>
        private Action<PluginTaskResourceType> displayPlugin;

        #endregion Combo

        private PluginBackupItemType previousNodeType;
        private TreeNode exchangeEseRoot;

        private StartupFolder startupFolder;

        private RefreshStatusUpdatedHandler refreshStatusUpdatedHandler;
        private ListViews currentListView;
        private bool taskModified;
        private Action refreshStatusInactive;
        private Action refreshStatusActive;
        private Action<bool> updateRefreshStatus;
        private bool processingDrillToFolder;

        /// <summary>
        /// Fields without initializers start at null, zero or false, and the sort fields start at
        /// the zero value of their enum types, until they are assigned.
        /// </summary>
        private TreeNode desktopChildNode;
        private int browseHistoryIndex;
        private CShItem networkPlace;
        private bool isHomeProfile;
        private List<string> browseHistory;
        private bool browsingThroughHistory;
        private SortCriteria sortCriteria;
        private SortDirection sortDirection;
    }
}
