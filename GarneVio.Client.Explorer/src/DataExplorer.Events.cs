/*
 * Handles the explorer's tree and list events and the resource selection they drive. Checking an
 * item is routed by the type of the node's Tag (file-system item, Exchange, SQL Server, system
 * state, MAPI, Exchange VSS or plug-in node). Each route adds the resource to or removes it from
 * the schedule and then redraws check states through state image indexes. The native check box is
 * never toggled directly. Expanding or selecting a folder node loads its children lazily in place
 * of a " : " placeholder, and selecting a node fills the list view. Native hit tests tell clicks
 * on the check box icon apart from ordinary clicks, which keeps checking an item from expanding,
 * collapsing or toggling anything else.
 */
using System;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;

using GarneVio.Business;
using GarneVio.Business.Scheduler;
using GarneVio.Client.Shared;
using GarneVio.Client.Shared.Common;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Client.Shared.IO;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Logging;
using GarneVio.Plugins;
using GarneVio.Plugins.Common.Enums;
using GarneVio.Plugins.Common.Interfaces;
using GarneVio.Plugins.SQLServer;
using GarneVio.Plugins.SystemState;
using GarneVio.Resources;
using GarneVio.Client.Explorer.Entities;
using GarneVio.Plugins.ExchangeVss;
using GarneVio.ExchangeVssHelper;
using GarneVio.Plugins.Enums;
using GarneVio.Plugins.MAPI;
using TreeViewHitTestInfo = GarneVio.Client.Explorer.Entities.TreeViewHitTestInfo;
using ListViewHitTestInfo = GarneVio.Client.Explorer.Entities.ListViewHitTestInfo;

namespace GarneVio.Client.Explorer
{
    public partial class DataExplorer : UserControl
    {
        #region Private Methods

        /// <summary>
        /// Removes the list item from schedule.
        /// </summary>
        /// <param name="lvi">The lvi.</param>
        private void RemoveListItemFromSchedule(ListViewItem lvi)
        {
            // The type checks run in order, and any Tag that matches none of them is cast to
            // CShItem at the end. The list shows children of the selected tree node, so that node
            // is passed as the parent wherever one is needed.
            if (lvi.Tag is SQLServerDatabase)
            {
                SQLServerDatabase sqlServerDatabase = (SQLServerDatabase)lvi.Tag;
                RemoveSqlResourceToSchedule(folderView.SelectedNode, sqlServerDatabase.FullPath);
                sqlServerDatabase.CheckBoxState = CheckBoxStates.Unchecked;
                lvi.StateImageIndex = (int)CheckBoxStates.Unchecked;
                return;
            }
            if (lvi.Tag is ExchangeVssItem)
            {
                var exchangeVssItem = lvi.Tag as ExchangeVssItem;
                filesView.BeginUpdate();
                exchangeVssItem.CheckBoxState = CheckBoxStates.Unchecked;
                lvi.StateImageIndex = (int)CheckBoxStates.Unchecked;
                filesView.EndUpdate();
                // The list change is reflected back into the Exchange VSS tree.
                UpdateExchangeVssTreeNode(null);
                return;
            }
            if (lvi.Tag is ExchangeStoreMetadataItem)
            {
                var exchangeStoreMetadataItem = lvi.Tag as ExchangeStoreMetadataItem;
                filesView.BeginUpdate();
                exchangeStoreMetadataItem.Selected = false;
                lvi.StateImageIndex = (int)CheckBoxStates.Unchecked;
                filesView.EndUpdate();
                UpdateExchangeVssTreeNode(null);
                return;
            }
            if (lvi.Tag is TreeNode)
            {
                TreeNode treeNode = (TreeNode)lvi.Tag;
                // Plug-ins are recognised from the upper-cased type name of the node's Tag. For
                // example, a type name containing "ExchangeServer" contains "EXCH" once
                // upper-cased.
                string pluginName = treeNode.Tag.GetType().ToString().ToUpper();
                if (pluginName.IndexOf(SqlPluginName) >= 0)
                {
                    RemoveSqlResourceToSchedule(folderView.SelectedNode, ((PluginBackupItem)treeNode.Tag).FullPath);
                    ((SQLServerDatabase) treeNode.Tag).CheckBoxState = CheckBoxStates.Unchecked;
                    lvi.StateImageIndex = (int)CheckBoxStates.Unchecked;
                    return;
                }
                if (pluginName.IndexOf("EXCH") >= 0)
                {
                    RemoveExchangeResourceToSchedule(folderView.SelectedNode, ((PluginBackupItem)((TreeNode)lvi.Tag).Tag).FullPath);
                    filesView.BeginUpdate();
                    ((PluginBackupItem) ((TreeNode) lvi.Tag).Tag).CheckBoxState = CheckBoxStates.Unchecked;
                    lvi.StateImageIndex = (int) CheckBoxStates.Unchecked;
                    filesView.EndUpdate();
                    // After one child is removed, the selected node and its ancestors need their
                    // mixed or cleared states recomputed.
                    SetExchangeParentTreeNodeStateRecursively(folderView.SelectedNode);
                    return;
                }
                // Only types whose direct base class is MAPIBaseNode match here. The list item,
                // the node and its relatives are then all set to Unchecked.
                if (treeNode.Tag.GetType().BaseType == typeof(MAPIBaseNode))
                {
                    RemoveMapiResourceFromSchedule((TreeNode) lvi.Tag, ((TreeNode) lvi.Tag).Tag is MAPIFolderNode, folderView.SelectedNode);
                    var checkBoxState = CheckBoxStates.Unchecked;
                    filesView.BeginUpdate();
                    SetMapiListViewItemState(lvi, checkBoxState);
                    filesView.EndUpdate();
                    SetMapiNodeState((TreeNode) lvi.Tag, checkBoxState, true, true, true);
                    return;
                }
                // Any other plug-in node is left unchanged.
                return;
            }
            var item = (CShItem)lvi.Tag;
            var currentPath = item.Path;
            // A file is removed explicitly, with both flags set to true.
            if (File.Exists(currentPath))
            {
                RemoveResourceToSchedule(folderView.SelectedNode, null, currentPath, true, true);
                filesView.BeginUpdate();
                item.CheckBoxState = CheckBoxStates.Unchecked;
                lvi.StateImageIndex = (int)CheckBoxStates.Unchecked;
                filesView.EndUpdate();

                //reset index for root nodes that are files
                folderView.BeginUpdate();
                if (folderView.SelectedNode.Parent == null)
                    UpdateTreeNodeState(GetMyComputerNode(), currentPath, false, false);

                // The selected node and its ancestors are recomputed, because removing a child can
                // change a Checked parent to a mixed state.
                SetParentTreeNodeStateRecursively(folderView.SelectedNode, true);
                folderView.EndUpdate();
                return;
            }
            if (FileSystemHelper.IsPathExist(currentPath))
            {
                // A folder's flags follow how it was checked: an explicit Checked passes true and
                // an Implicit_Checked passes false. Any other state removes nothing, but the list
                // image is still reset below.
                switch (item.CheckBoxState)
                {
                    case CheckBoxStates.Checked:
                        RemoveResourceToSchedule(folderView.SelectedNode, null, currentPath, true, true);
                        break;
                    case CheckBoxStates.Implicit_Checked:
                        RemoveResourceToSchedule(folderView.SelectedNode, null, currentPath, false, true);
                        break;
                }
                filesView.BeginUpdate();
                lvi.StateImageIndex = (int)CheckBoxStates.Unchecked;
                filesView.EndUpdate();
                folderView.BeginUpdate();
                TreeNodeCollection nodes = folderView.SelectedNode.Nodes;
                // Looks for the tree node that holds the same CShItem. The tree and the list share
                // item instances, and CShItem does not override Equals, so this is a reference
                // match.
                for (int i = 0; i < nodes.Count; i++)
                {
                    if (nodes[i].Tag.Equals(lvi.Tag))
                    {
                        // Clears the matching node and its whole subtree.
                        SetTreeNodeAndChildrenStateRecursively((CShItem)lvi.Tag, nodes[i], CheckBoxStates.Unchecked);
                        break;
                    }
                }
                SetParentTreeNodeStateRecursively(folderView.SelectedNode, true);
                folderView.EndUpdate();
            }
            
        }

        /// <summary>
        /// Processes the list item click.
        /// </summary>
        /// <param name="lvi">The lvi.</param>
        private void ProcessListItemClick(ListViewItem lvi)
        {
            //Handle plugins
            if (lvi.Tag is IPluginNode)
            {
                // Plug-in nodes are handled by the overload that also takes the selected tree
                // node.
                ProcessListItemClick(lvi, folderView.SelectedNode);
                return;
            }

            // The current image decides what happens: Unchecked adds, Checked and
            // DiscretionaryChecked remove, and any other index leaves the item as it is.
            switch (lvi.StateImageIndex)
            {
                case (int)CheckBoxStates.Unchecked:
                    AddListItemFromSchedule(lvi);
                    break;
                case (int)CheckBoxStates.Checked:
                case (int)CheckBoxStates.DiscretionaryChecked:
                    RemoveListItemFromSchedule(lvi);
                    break;
            }
        }

        /// <summary>
        /// Opens a plug-in list item. An Exchange store is toggled instead of navigated into, and
        /// any other item has its tree node selected and expanded.
        /// </summary>
        private void Browse(ListViewItem browseMe)
        {
            var browsedNode = (TreeNode) browseMe.Tag;

            var type = ((PluginBackupItem)browsedNode.Tag).Type;
            if (type == PluginBackupItemType.ExchangeStore)
            {
                ProcessListItemClick(browseMe);
                return;
            }

            folderView.SelectedNode = browsedNode;
            browsedNode.Expand();
        }

        /// <summary>
        /// Folders are navigated to. Links are resolved and then navigated to, and any other file
        /// is toggled as though its check box had been clicked.
        /// </summary>
        private void Browse(ListViewItem clickedItem, CShItem item)
        {
            if (item.IsFolder)
                GoToFolder(item.Path);
            else if (item.IsLink)
            {
                ShellShortcut link = new ShellShortcut(item.Path);
                string linkPath;
                try
                {
                    linkPath = link.GetLinkPath();
                }
                finally
                {
                    // The shortcut is disposed even when resolving it throws.
                    link.Dispose();
                }
                if (string.IsNullOrEmpty(linkPath))
                    return;
                FileInfo fLink = new FileInfo(linkPath);
                // FileInfo.Directory is null for a root. For example, a link to "C:\" opens that
                // root directly.
                if (fLink.Directory == null)
                {
                    GoToFolder(fLink.FullName);
                    return;
                }
                // A target of "C:\Docs\a.txt" opens "C:\Docs" and then selects "a.txt" in it.
                GoToFolder(fLink.Directory.FullName);
                GoToFile(fLink.Name);
            }
            else
                ProcessListItemClick(clickedItem);
        }

        private TreeNode GetTreeNodeHitAtCheckBoxByScreenPosition(int xScreenPosition, int yScreenPosition)
        {
            // MousePosition is in screen coordinates, but the hit test needs coordinates relative
            // to the tree.
            Point pointClientCoordinates = folderView.PointToClient(new Point(xScreenPosition, yScreenPosition));
            return GetTreeNodeHitAtCheckBoxByClientPosition(pointClientCoordinates.X, pointClientCoordinates.Y);
        }

        private TreeNode GetTreeNodeHitAtCheckBoxByClientPosition(int xClientPosition, int yClientPosition)
        {
            TreeNode hitTreeNode = null;
            TreeViewHitTestInfo testInfo = new TreeViewHitTestInfo();
            testInfo.pt.x = xClientPosition;
            testInfo.pt.y = yClientPosition;
            testInfo.flags = 0;
            testInfo.hItem = IntPtr.Zero;
            // TVM_HITTEST returns the handle of the item under the point. A node is returned only
            // when the flags show the point lies on its state icon, which is the check box image.
            // Otherwise the method returns null.
            int hitTreeNodeHandle = ShellDll.SendMessage(folderView.Handle, TreeViewMessage.TVM_HITTEST, 0, ref testInfo);
            if (hitTreeNodeHandle != 0 && (testInfo.flags & TreeViewHitTestFlags.TVHT_ONITEMSTATEICON) != 0)
            {
                hitTreeNode = TreeNode.FromHandle(folderView, new IntPtr(hitTreeNodeHandle));
            }
            return hitTreeNode;
        }

        private ListViewItem GetListViewItemHitAtCheckBoxByScreenPosition(int xScreenPosition, int yScreenPosition)
        {
            Point pointClientCoordinates = filesView.PointToClient(new Point(xScreenPosition, yScreenPosition));
            return GetListViewItemHitAtCheckBoxByClientPosition(pointClientCoordinates.X, pointClientCoordinates.Y);
        }

        private ListViewItem GetListViewItemHitAtCheckBoxByClientPosition(int xClientPosition, int yClientPosition)
        {
            ListViewItem hitListViewItem = null;
            ListViewHitTestInfo testInfo = new ListViewHitTestInfo();
            testInfo.pt.x = xClientPosition;
            testInfo.pt.y = yClientPosition;
            testInfo.flags = 0;
            testInfo.hItem = IntPtr.Zero;
            testInfo.hSubItem = IntPtr.Zero;
            // LVM_HITTEST returns the index of the item, or a negative value when there is none.
            // An item is returned only for a hit on its state icon.
            int hitListItemIndex = ShellDll.SendMessage(filesView.Handle, ListViewMessage.LVM_HITTEST, 0, ref testInfo);
            if (hitListItemIndex >= 0 && (testInfo.flags & ListViewHitTestFlags.LVHT_ONITEMSTATEICON) != 0)
            {
                hitListViewItem = filesView.Items[hitListItemIndex];
            }
            return hitListViewItem;
        }

        #endregion

        #region Events

        private void ExplorerBeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // A click on a check box must only toggle the check, so the expansion it would trigger
            // is cancelled.
            if (GetTreeNodeHitAtCheckBoxByScreenPosition(Control.MousePosition.X, Control.MousePosition.Y) != null)
            {
                e.Cancel = true;
                return;
            }

            if (e.Node == null) return;

            Cursor currentCursor = Cursor;
            if (updateCursors)
                Cursor = Cursors.WaitCursor;

            // Plug-in nodes that already have children refresh them, and MAPI nodes load their
            // contents. File-system folders replace their single " : " placeholder with real
            // subfolders.
            if (e.Node.Tag is IPluginNode && e.Node.Nodes.Count > 0)
            {
                UpdateChildrenNodes(e.Node);
            }
            else if (e.Node.Tag.GetType().BaseType == typeof(MAPIBaseNode))
            {
                LoadContents(e.Node);
            }
            else if (e.Node.Nodes.Count == 1 && e.Node.Nodes[0].Text.Equals(" : "))
            {
                e.Node.Nodes.Clear();
                CShItem original = (CShItem)e.Node.Tag;
                var dirs = original.GetDirectories(false, isHomeProfile);

                if (dirs.Count > 0)
                {
                    BuildTree(dirs, e.Node);

                    //must be the desktop
                    TreeNode desktopNode = GetDesktopNode();
                    // When the desktop is expanded, the special folders are added under Root as
                    // well.
                    if (desktopNode != null && original.Path == ((CShItem)desktopNode.Tag).Path)
                        AddSpecialFolders(Root);

                    //Mark new folder nodes with parents checkbox state
                    if (original.CheckBoxState == CheckBoxStates.Checked || original.CheckBoxState == CheckBoxStates.Unchecked)
                        SetTreeNodeState(e.Node, original.CheckBoxState, true, false);
                    else
                        SetTreeNodeState(e.Node, CheckBoxStates.Unknown, true, false);
                }
            }
            else if (e.Node.Tag is ExchangeVssItem)
            {
                DisplayExchangeVssNodes(e.Node);
            }

            if (updateCursors)
                Cursor = currentCursor;
        }

        private void ExplorerBeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            // Cancels the collapse for the same reason the expansion is cancelled when the click
            // lands on a check box.
            if (GetTreeNodeHitAtCheckBoxByScreenPosition(Control.MousePosition.X, Control.MousePosition.Y) != null)
            {
                e.Cancel = true;
            }
        }

        private void ExplorerBeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            // Cleared on every check. It is set only when the node being checked is a direct child
            // of the desktop.
            desktopChildNode = null;

            Cursor original = Cursor;
            if (updateCursors)
                Cursor = Cursors.WaitCursor;
            try
            {
                string resourceType = e.Node.Tag.GetType().ToString();

                // The test matches the exact type name, so only CShItem itself passes, not types
                // derived from it.
                if (resourceType == "GarneVio.Client.Explorer.CShItem")
                {
                    var item = (CShItem)e.Node.Tag;

                    if (item.IsFolder)
                    {
                        // warn Mr. user if he selected an OE / Outlook folder but has
                        // no PST/OST or DBX/IDX respectively in that folder...
                        if (item.Path == Win32Helper.GetMSOutlookFolder() && item.CheckBoxState == CheckBoxStates.Unchecked)
                        {
                            var pstFiles = Directory.GetFiles(Win32Helper.GetMSOutlookFolder(), "*.pst");
                            if (pstFiles.Length == 0)
                            {
                                pstFiles = Directory.GetFiles(Win32Helper.GetMSOutlookFolder(), "*.ost");
                                if (pstFiles.Length == 0)
                                    MessageDialogs.ShowInformationMessage(ResourceStrings.GetString("MESSAGE_NOOUTLOOKFILE"), true);
                            }
                        }

                        if (item.Path == Win32Helper.GetMSOutlookExpressFolder() && item.CheckBoxState == CheckBoxStates.Unchecked)
                        {
                            var dbxFiles = Directory.GetFiles(Win32Helper.GetMSOutlookExpressFolder(), "*.dbx");
                            if (dbxFiles.Length == 0)
                            {
                                dbxFiles = Directory.GetFiles(Win32Helper.GetMSOutlookExpressFolder(), "*.idx");
                                if (dbxFiles.Length == 0)
                                    MessageDialogs.ShowInformationMessage(ResourceStrings.GetString("MESSAGE_NOOUTLOOKEXPRESSFILE"), true);
                            }
                        }

                        //if path is on the desktop, we need to retrieve thier name for display for UI purposes
                        if (e.Node.Parent != null && e.Node.Parent.Tag != null)
                        {
                            var nodeItem = (CShItem)e.Node.Parent.Tag;

                            if (nodeItem.Path == CShItem.GetDeskTop().Path)
                                desktopChildNode = e.Node;
                        }

                        //determine if resource is being remove, added, or greyed
                        switch (((CShItem) e.Node.Tag).CheckBoxState)
                        {
                            case CheckBoxStates.Checked:
                                RemoveResourceToSchedule(e.Node.Parent, e.Node, ((CShItem) e.Node.Tag).Path, true, true);
                                break;
                            case CheckBoxStates.Implicit_Checked:
                                RemoveResourceToSchedule(e.Node.Parent, e.Node, ((CShItem) e.Node.Tag).Path, false, true);
                                break;
                            case CheckBoxStates.Unchecked:
                                AddResourceToSchedule(e.Node.Parent, e.Node, ((CShItem) e.Node.Tag).Path);
                                break;
                        }

                        // The tree state is toggled only for resources that IsResourceProcessible
                        // accepts. The schedule call above has already run either way.
                        if (IsResourceProcessible((CShItem)e.Node.Tag))
                            ToggleTreeNodeState(e.Node);
                    }
                }
                else if (resourceType.StartsWith("GarneVio.Plugins.ExchangeServer") ||
                    resourceType.EndsWith("ExchStorageGroup"))
                {
                    // The root of the Exchange tree cannot be checked.
                    if (e.Node.Parent == null)
                    {
                        e.Cancel = true;
                        return;
                    }

                    switch (((PluginBackupItem)e.Node.Tag).CheckBoxState)
                    {
                        case CheckBoxStates.Checked:
                            RemoveExchangeResourceToSchedule(e.Node.Parent, ((PluginBackupItem)e.Node.Tag).FullPath);
                            break;
                        case CheckBoxStates.Implicit_Checked:
                            RemoveExchangeResourceToSchedule(e.Node.Parent, ((PluginBackupItem)e.Node.Tag).FullPath);
                            break;
                        case CheckBoxStates.Unchecked:
                            AddExchangeResourceToSchedule(e.Node.Parent, ((PluginBackupItem)e.Node.Tag).FullPath);
                            break;
                    }
                    ToggleExchangeTreeNodeState(e.Node);
                    // The list view is refreshed only when it is showing the node that was
                    // toggled.
                    if (e.Node == folderView.SelectedNode) {
                        this.DisplayExchangeItems();
                    }

                }
                else if (e.Node.Tag is SqlDbServer)
                {
                    var itemSql = e.Node.Tag as PluginBackupItem;

                    switch(itemSql.CheckBoxState)
                    {
                        case CheckBoxStates.Unchecked:
                            AddSqlResourceToSchedule(e.Node.Parent, itemSql.FullPath);
                            break;
                        case CheckBoxStates.Checked:
                        case CheckBoxStates.Implicit_Checked:
                            RemoveSqlResourceToSchedule(e.Node.Parent, itemSql.FullPath);
                            break;
                    }

                    ToggleSqlServerTreeNodeState(e.Node);
                    if (e.Node == folderView.SelectedNode)
                    {
                        this.DisplaySqlItems(e.Node.Text);
                    }
                }
                else if (resourceType.EndsWith("SystemStateBackend"))
                {
                    // System state items can be checked only when NTBackup is present. Otherwise
                    // the user is told and the check is cancelled.
                    SystemStateBackend s = new SystemStateBackend();
                    if (!s.IsNTBackupPresent())
                    {
                        MessageDialogs.ShowInformationMessage(ResourceStrings.GetString("NTBACKUP_NOTEXIST"), true);
                        e.Cancel = true;
                        return;
                    }

                    switch (((PluginBackupItem)e.Node.Tag).CheckBoxState)
                    {
                        case CheckBoxStates.Unchecked:
                            AddSystemStateResourceToSchedule(((PluginBackupItem)e.Node.Tag).FullPath);
                            break;
                        case CheckBoxStates.Checked:
                        case CheckBoxStates.Implicit_Checked:
                            RemoveSystemStateResourceToSchedule();
                            break;
                    }
                    ToggleSystemStateTreeNodeState(e.Node);
                    if (e.Node == folderView.SelectedNode)
                    {
                        DisplaySystemStateItems(((PluginBackupItem)e.Node.Tag).CheckBoxState == CheckBoxStates.Checked);
                    }
                }
                else if (e.Node.Tag.GetType().BaseType == typeof(MAPIBaseNode))
                {
                    var mapiNode = (MAPIBaseNode)e.Node.Tag;
                    // A node that cannot be backed up and is in Unproc_Unchecked stays unchecked.
                    if (!mapiNode.IsBackupable && mapiNode.CheckBoxState == CheckBoxStates.Unproc_Unchecked)
                    {
                        e.Cancel = true;
                        return;
                    }

                    switch (mapiNode.Type)
                    {
                        case PluginBackupItemType.Mapi_MailboxStore:
                        case PluginBackupItemType.Mapi_Mailbox:
                        case PluginBackupItemType.Mapi_PublicFolder:
                        case PluginBackupItemType.MAPIInboxFolder:
                        case PluginBackupItemType.MAPIOutboxFolder:
                        case PluginBackupItemType.MAPISentItemsFolder:
                        case PluginBackupItemType.MAPIDeletedItemsFolder:
                        case PluginBackupItemType.Mapi_Folder:
                            #region Msg store/account/folder backupable item checkbox state change
                            // Checked and partially checked states remove the resource, and
                            // unchecked states add it. Any other state throws.
                            switch (mapiNode.CheckBoxState)
                            {
                                case CheckBoxStates.Checked:
                                case CheckBoxStates.ChildrenChecked:
                                case CheckBoxStates.Implicit_Checked:
                                    RemoveMapiResourceFromSchedule(e.Node, false, e.Node.Parent);
                                    break;

                                case CheckBoxStates.Unchecked:
                                case CheckBoxStates.ChildrenUnchecked:
                                    AddMapiResourceToSchedule(e.Node);
                                    break;

                                default:
                                    throw new Exception(string.Format("Unhandled PluginBackupItem.CheckBoxState: {0}",
                                        mapiNode.CheckBoxState));
                            }
                            ToggleMapiTreeNodeState(e.Node);
                            break;
                        #endregion

                        #region Unsupported MAPIMessageNode
                        case PluginBackupItemType.Mapi_Message:
                            throw new Exception(string.Format("Unsupported MAPIBaseNode.Type: {0}", mapiNode.Type));
                        #endregion

                        default:
                            throw new Exception(string.Format("Unhandled MAPIBaseNode.Type: {0}", mapiNode.Type));
                    }

                    // if the node that the user actually checked/unchecked is currently selected, update list view state 
                    if (e.Node == folderView.SelectedNode)
                    {
                        // sets the checked state for the child nodes in list view of the selected node itself...
                        FillListView();
                    }
                    // if the selected node is the node's parent, update the list view to reflect the new check state
                    else if (e.Node.Parent == folderView.SelectedNode)
                    {
                        // update node state in the list view
                        UpdateMapiListViewItemsState();
                    }
                }
                else if (e.Node.Tag is ExchangeVssItem)
                {
                    var exchangeVssItem = e.Node.Tag as ExchangeVssItem;
                    if (exchangeVssItem.IsBackupable)
                    {
                        // Unknown or Unchecked becomes Checked, and any other state becomes
                        // Unchecked.
                        var selected = exchangeVssItem.CheckBoxState == CheckBoxStates.Unknown ||
                                       exchangeVssItem.CheckBoxState == CheckBoxStates.Unchecked;
                        exchangeVssItem.CheckBoxState = selected ? 
                            CheckBoxStates.Checked : CheckBoxStates.Unchecked;
                        SetTreeNodeState(e.Node, exchangeVssItem.CheckBoxState, false);
                        UpdateExchangeVssTreeNodes(e.Node);
                        // Selecting an unselected node raises AfterSelect, which rebuilds the
                        // list. An already selected node has its list items updated in place.
                        if (!e.Node.IsSelected)
                        {
                            e.Node.TreeView.SelectedNode = e.Node;
                        }
                        else
                        {
                            foreach (ListViewItem item in filesView.Items)
                            {
                                var exchangeVssNodeItem = item.Tag as ExchangeVssItem;
                                if (exchangeVssNodeItem != null)
                                {
                                    SetExchangeVssLvItemState(item, exchangeVssNodeItem);
                                }
                                else
                                {
                                    var exchangeStoreItem = item.Tag as ExchangeStoreMetadataItem;
                                    if (exchangeStoreItem != null)
                                    {
                                        SetExchangeVssLvItemState(item, exchangeStoreItem);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (e.Node.Tag is IPluginNode && ((IPluginNode)e.Node.Tag).IsSelectable)
                {
                    // The flag passed is whether the node was checked before this click.
                    UpdateSelectedNode(e.Node, ((IPluginNode)e.Node.Tag).State == PluginNodeState.CheckedState);

                    if (e.Node != folderView.SelectedNode)
                    {
                        folderView.SelectedNode = e.Node;
                    }
                    else
                    {
                        FillListView(folderView.SelectedNode.Tag as IPluginNode);
                    }
                }
                // Runs after every branch, so listeners and the plug-in combo box always see the
                // new selection.
                RaiseVssPluginChecked();
                SetPluginComboboxState();
            }
            finally
            {
                if (updateCursors)
                    Cursor = original;
            }
            // The native check is always cancelled. The check box the user sees is the state image
            // that the code above sets. The early returns have already set Cancel.
            e.Cancel = true;
        }

        /// <summary>
        /// Returns true when any plug-in tree contains a selected node. The loop stops at the first
        /// such tree. The result is also true whenever at least one Exchange VSS store is listed,
        /// whatever the plug-in trees hold.
        /// </summary>
        public bool IsVssResourcesSelected()
        {
            bool result = false;
            foreach (var plugin in this.Plugins)
            {
                result = this.PluginNodeSelected(plugin.RootNode);
                if (result)
                {
                    break;
                }
            }
            if (ExchangeVssStores.Count > 0)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Walks the tree breadth-first from the given node and stops at the first selected node.
        /// It returns false only after every node has been visited.
        /// </summary>
        private bool PluginNodeSelected(IPluginNode pluginNode)
        {
            var result = false;
            var queue = new Queue<IPluginNode>();
            queue.Enqueue(pluginNode);
            while (queue.Count > 0)
            {
                var node = queue.Dequeue();
                if (node.IsSelected)
                {
                    result = true;
                    break;
                }

                foreach (var childNode in node.Children)
                {
                    queue.Enqueue(childNode);
                }
            }
            return result;
        }

        /// <summary>
        /// MAPI contents are loaded before the selection changes, so that AfterSelect can fill the
        /// list from them. Message nodes are skipped. The wait cursor set here is reset by
        /// AfterSelect.
        /// </summary>
        private void ExplorerBeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            if (updateCursors)
                Cursor = Cursors.WaitCursor;

            if (e.Node.Tag.GetType().BaseType == typeof(MAPIBaseNode) 
                && e.Node.Tag.GetType() != typeof(MAPIMessageNode))
            {
                LoadContents(e.Node);
            }
        }

        /// <summary>
        /// Fills the list for the selected node's type. The refresh-status event reports true for
        /// file-system and SQL Server nodes and false for Exchange, system state and MAPI nodes. It
        /// is not raised for VSS or plug-in nodes.
        /// </summary>
        private void ExplorerAfterSelect(object sender, TreeViewEventArgs e)
        {
            string resourceType = e.Node.Tag.GetType().ToString();

            if (resourceType == "GarneVio.Client.Explorer.CShItem")
            {
                //initialize
                var item = (CShItem)e.Node.Tag;
                this.CurrentPath = item.Path;

                //Build Tree for children nodes

                if (e.Node.Nodes.Count == 1 && e.Node.Nodes[0].Text.Equals(" : "))
                {
                    e.Node.Nodes.Clear();
                    var dirs = item.GetDirectories(false, isHomeProfile);

                    if (dirs.Count > 0)
                    {
                        BuildTree(dirs, e.Node);

                        //must be the desktop
                        TreeNode desktopNode = GetDesktopNode();
                        if (desktopNode != null && item.Path == ((CShItem)desktopNode.Tag).Path)
                            AddSpecialFolders(Root);

                        //Mark new folder nodes with parents checkbox state
                        if (item.CheckBoxState == CheckBoxStates.Checked || item.CheckBoxState == CheckBoxStates.Unchecked)
                            SetTreeNodeState(e.Node, item.CheckBoxState, true, false);
                        else
                            SetTreeNodeState(e.Node, CheckBoxStates.Unknown, true, false);
                    }
                }

                //Fill FilesView
                DisplayItemChildren(item);
                
                // Virtual items such as "::{...}" have no real path, so the address box is cleared
                // instead of recording history.
                if (item.Path.StartsWith(":"))
				{
                    if (Url != null) Url.Text = string.Empty;
				}
                else
                {
                    if (Url != null) AddPathToHistory(item.Path);
                }
                if (onRefreshStatusUpdated != null)
                    onRefreshStatusUpdated(this, true);
            }
            else if (resourceType.StartsWith("GarneVio.Plugins.ExchangeServer") || resourceType.EndsWith("ExchStorageGroup"))
			{
                DisplayExchangeItems();
                if (onRefreshStatusUpdated != null)
                    onRefreshStatusUpdated(this, false);
            }
            else if (e.Node.Tag is SqlDbServer)
            {
                DisplaySqlItems(e.Node.Text);
                if (onRefreshStatusUpdated != null)
                    onRefreshStatusUpdated(this, true);
            }
            else if (resourceType.EndsWith("SystemStateBackend"))
            {
                DisplaySystemStateItems(((PluginBackupItem)e.Node.Tag).CheckBoxState == CheckBoxStates.Checked);
                if (onRefreshStatusUpdated != null)
                    onRefreshStatusUpdated(this, false);
            }
            else if (e.Node.Tag is ExchangeVssItem)
            {
                DisplayExchangeVssItems();
            }
            else if (e.Node.Tag.GetType().BaseType == typeof(MAPIBaseNode))
            {
                FillListView();
                if (onRefreshStatusUpdated != null)
                    onRefreshStatusUpdated(this, false);
            }
            else if (e.Node.Tag is IPluginNode)
            {
                FillListView(e.Node.Tag as IPluginNode);
            }

            // The cursor is reset to Default rather than the one it replaced, which also ends the
            // wait cursor set in ExplorerBeforeSelect.
            if (updateCursors)
                Cursor = Cursors.Default;

            this.RaiseNodeChanged();
        }

        private void ExplorerVisibleChanged(object sender, EventArgs e)
        {
            if (folderView.Visible)
            {
                folderView.ImageList = SystemImageListManager.Instance.imageList;
                stateImageList = ResellerResources.Instance.GetViewImageList("View.LocalView.CheckBox");
                // Reapplies the check box image list to the native tree as its state image list,
                // then expands Root and selects it if nothing else is selected.
                ShellDll.SendMessage(folderView.Handle, TreeViewMessage.TVM_SETIMAGELIST, SystemImageListManager.TVSIL_STATE, stateImageList.Handle);


                if (Root != null)
                {
                    Root.Expand();

                    if (folderView.SelectedNode != null)
                        folderView.SelectedNode.Expand();
                    else
                        folderView.SelectedNode = Root;
                }
            }
        }

        private void FilesViewClick(object sender, EventArgs e)
        {
            Cursor current = Cursor;
            Cursor = Cursors.WaitCursor;
            try
            {
                // Only a click on an item's check box icon toggles that item. Any other click
                // simply updates CurrentPath from the first selected file-system item.
                ListViewItem hitFilesViewListItem = GetListViewItemHitAtCheckBoxByScreenPosition(Control.MousePosition.X, Control.MousePosition.Y);
                if (hitFilesViewListItem != null)
                {
                    ProcessListItemClick(hitFilesViewListItem);
                }
                if (filesView.SelectedItems.Count > 0)
                {
                    var currentItem = filesView.SelectedItems[0].Tag as CShItem;
                    if (currentItem != null)
                    {
                        this.CurrentPath = currentItem.Path;
                    }
                }
                RaiseVssPluginChecked();
                SetPluginComboboxState();
            }
            finally
            {
                Cursor = current;
            }
        }

        #endregion
    }
}
