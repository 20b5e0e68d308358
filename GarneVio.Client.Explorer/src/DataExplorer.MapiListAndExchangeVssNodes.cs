/*
 * Drives the DataExplorer's two backup-selection views: the MAPI tree with its companion list, and
 * the Exchange VSS tree. For MAPI, LoadContents expands a node on demand by swapping its single
 * placeholder child for nodes built by PluginConstants.MapiBackend. FillListView then shows the
 * selected node's children in filesView. Add/RemoveMapiResourceToSchedule keep the shared
 * mapiResources collection in step with the user's checks and raise TaskModified. For Exchange
 * VSS, DisplayExchangeVssNodes loads items through the backend and builds tree nodes for them.
 * Check states come from the saved ExchangeVssStores and are pushed down to children and up to
 * parents by UpdateExchangeVssTreeNodes.
 */
namespace GarneVio.Client.Explorer
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Forms;
    using GarneVio.Business.Common;
    using GarneVio.Client.Explorer.Entities;
    using GarneVio.Client.Shared.Common;
    using GarneVio.GarneVioWebService;
    using GarneVio.ExchangeVssHelper;
    using GarneVio.KnownObjects;
    using GarneVio.Plugins;
    using GarneVio.Plugins.Common.Interfaces;
    using GarneVio.Plugins.Enums;
    using GarneVio.Plugins.ExchangeVss;
    using GarneVio.Plugins.MAPI;
    using GarneVio.Resources;

    using Common = GarneVio.Client.Shared.Common;

    /// <summary>
    /// Summary description for DataExplorer.
    /// </summary>
    public partial class DataExplorer : UserControl
    {
        #region Looks View and Details View routines

        /// <summary>
        /// Fills the contents of the ListView based on what is selected in the TreeView.
        /// </summary>
        private void FillListView()
        {
            // BeginUpdate is paired with EndUpdate in the finally block. Redrawing stays suspended
            // while the list is rebuilt and is switched back on even when one of the state
            // switches below throws.
            filesView.BeginUpdate();
            try
            {
                TreeNode selectedNode = this.folderView.SelectedNode;
                // Columns are built for the selected node's kind before the old items are cleared
                // and the new ones added.
                this.BuildListViewHeaders(selectedNode);
                filesView.Items.Clear();
                // An exact type comparison, not an 'is' test, so a subclass of MAPIMessageNode
                // would take one of the other branches.
                if (selectedNode.Tag.GetType() == typeof(MAPIMessageNode))
                {
                    MAPIMessageNode msgMetadata = (MAPIMessageNode)selectedNode.Tag;
                    // A message's items come from its own ChildNodes collection rather than from
                    // the tree's Nodes, so they appear only in the list.
                    foreach (TreeNode tn in msgMetadata.ChildNodes)
                    {
                        this.SetMapiNodeImage(tn);
                        Common.CheckBoxStates state;
                        // Items under a message take a partial state derived from the message's
                        // own state. Checked and PartialOffPending both map to PartialOnPending,
                        // and Unchecked maps to PartialOff. Any other state, such as
                        // Indeterminate, throws out of FillListView after EndUpdate has run.
                        switch (((PluginBackupItem)msgMetadata).CheckBoxState)
                        {
                            case Common.CheckBoxStates.Checked:
                            case Common.CheckBoxStates.PartialOffPending:
                                state = Common.CheckBoxStates.PartialOnPending;
                                break;
                            case Common.CheckBoxStates.Unchecked:
                                state = Common.CheckBoxStates.PartialOff;
                                break;
                            default:
                                throw new Exception(string.Format("Unhandled PluginBackupItem.CheckBoxState: {0}", ((PluginBackupItem)msgMetadata).CheckBoxState));
                        }

                        this.AddMapiListViewItem(tn, state);
                    }
                }
                else if (selectedNode.Tag.GetType() == typeof(MAPIMailboxNode))
                {
                    // A mailbox's children are read from ChildCollection, not from the tree's
                    // Nodes.
                    ArrayList childColl = ((MAPIMailboxNode)selectedNode.Tag).ChildCollection;

                    // A collection holding exactly one null entry is the not-yet-loaded
                    // placeholder (LoadContents checks the same shape), and it is skipped so that
                    // null is never dereferenced. An empty collection simply adds nothing.
                    if (childColl.Count != 1 || childColl[0] != null)
                    {
                        foreach (TreeNode tn in childColl)
                        {
                            this.AddMapiListViewItem(tn, ((MAPIBaseNode)tn.Tag).CheckBoxState);
                        }
                    }
                }
                else
                {
                    // For every other node kind the list mirrors the tree children one-to-one.
                    foreach (TreeNode tn in selectedNode.Nodes)
                    {
                        // A mailbox flagged as an error node is always shown as PartialOff,
                        // whatever state it has stored.
                        if (tn.Tag.GetType() == typeof(MAPIMailboxNode) && ((MAPIMailboxNode)tn.Tag).IsErrorNode)
                        {
                            this.AddMapiListViewItem(tn, Common.CheckBoxStates.PartialOff);
                        }
                        else
                        {
                            this.AddMapiListViewItem(tn, ((MAPIBaseNode)tn.Tag).CheckBoxState);
                        }
                    }
                }
            }
            finally
            {
                filesView.EndUpdate();
            }
        }

        /// <summary>
        /// Invokes AddMapiResourceToSchedule for selectedNode using selectedNode.Parent as the parent.
        /// </summary>
        /// <param name="selectedNode">Selected individual.</param>
        private void AddMapiResourceToSchedule(TreeNode selectedNode)
        {
            // The parent comes from the MAPI metadata's TreeParent, not from TreeNode.Parent. A
            // null TreeParent makes the overload below discard every recorded resource first.
            TreeNode parentNode = ((MAPIBaseNode)selectedNode.Tag).TreeParent;
            this.AddMapiResourceToSchedule(parentNode, selectedNode);
        }

        /// <summary>
        /// Adds MAPI resources to the task.
        /// </summary>
        /// <param name="parentNode">parent node.</param>
        /// <param name="selectedNode">selected node.</param>
        private void AddMapiResourceToSchedule(TreeNode parentNode, TreeNode selectedNode)
        {
            // With no parent, every previously recorded resource is dropped so that the selected
            // node becomes the only entry.
            if (parentNode == null)
            {
                this.mapiResources.Clear();
            }

            // No check is made here for a node that is already present.
            this.mapiResources.Add(selectedNode);
            // Marks the task as changed so the new selection is treated as unsaved.
            this.TaskModified = true;
        }

        /// <summary>
        /// If 'Node' IS in my ArrayList, then remove it and any children.
        /// If 'Node' IS NOT in my ArrayList, then remove any children and not the 'node'.
        /// 'parentNode' is used for indirect removal when another child or itself is removed.
        /// </summary>
        /// <param name="node">TreeNode that is to be removed.</param>
        /// <param name="removeFolderItemFromList">parent node removed flag..</param>
        /// <param name="parentNode">parent node.</param>
        private void RemoveMapiResourceFromSchedule(TreeNode node, bool removeFolderItemFromList, TreeNode parentNode)
        {
            int i;

            // My contents are exactly selected, so remove me if found
            if (this.mapiResources.Contains(node))
            {
                // Exact match: removing the node's own entry ends the work, so neither the
                // descendant sweep nor the ancestor handling below runs.
                this.mapiResources.Remove(node);
                this.TaskModified = true;
                return;
            }

            // Go through ArrayList to locate children that are lower than my node
            for (i = this.mapiResources.Count - 1; i >= 0; i--)
            {
                // Start with last item and go backwards...
                if (this.mapiResources.StartsWith(i, node))
                {
                    // Remove child Object(s) from the array
                    this.mapiResources.RemoveAt(i);
                    // TaskModified is raised for each descendant entry removed; the flag is left
                    // untouched if nothing lies beneath the node.
                    this.TaskModified = true;
                }
            }

            // Check to see if my parent is in my ArrayList
            if (removeFolderItemFromList)
            {
                // Only the first covering entry found from the end of the list is removed, because
                // the loop breaks right after it.
                bool isFound = false;

                for (i = this.mapiResources.Count - 1; i >= 0; i--)
                {
                    MAPIBaseNode mapiNode = (MAPIBaseNode)node.Tag;
                    var parentPath = this.mapiResources[i].IDPath;

                    // An entry counts as covering the node when its IDPath is a string prefix of
                    // the node's FullIDPath, which makes it an ancestor selection that included
                    // this node.
                    if (mapiNode.FullIDPath.StartsWith(parentPath))
                    {
                        // Remove parent Object from the array
                        this.mapiResources.RemoveAt(i);
                        this.TaskModified = true;
                        isFound = true;
                        break;
                    }
                }

                // If we couldn't find the parent in the ArrayList, then no contents will be checked state
                if (isFound)
                {
                    // Removing an ancestor entry would also drop the node's siblings. Each list
                    // item that is still Checked, apart from the node itself, is therefore
                    // re-added individually through the single-argument AddMapiResourceToSchedule.
                    // That call clears the whole collection first if the sibling's TreeParent is
                    // null.
                    bool anyChildChecked = false;
                    foreach (ListViewItem listItem in filesView.Items)
                    {
                        TreeNode tempNode = (TreeNode)listItem.Tag;
                        MAPIBaseNode tempInfo = (MAPIBaseNode)tempNode.Tag;
                        if (node != tempNode && tempInfo.CheckBoxState == Common.CheckBoxStates.Checked)
                        {
                            anyChildChecked = true;
                            this.AddMapiResourceToSchedule(tempNode);
                        }
                    }

                    // The parent shows Indeterminate if any sibling stayed checked, otherwise
                    // Unchecked. Example: unchecking one of three checked folders leaves two
                    // re-added, so the parent becomes Indeterminate.
                    this.SetMapiNodeState(parentNode, anyChildChecked ? Common.CheckBoxStates.Indeterminate : Common.CheckBoxStates.Unchecked, false, false, false);
                }
            }
        }

        /// <summary>
        /// Expands the treeview node and loads children nodes from the plugins.
        /// </summary>
        /// <param name="node">TreeView node that needs to be loaded to expand.</param>
        private void LoadContents(TreeNode node)
        {
            // Every exception raised here, including the consistency checks below, is caught at
            // the end. It is logged and marks the node with an error icon instead of propagating
            // to the expand handler.
            try
            {
                MAPIBaseNode infoItem = (MAPIBaseNode)node.Tag;
                switch (infoItem.Type)
                {
                    case PluginBackupItemType.Mapi_Root:
                        // The root is loaded only once, and only while it still holds its single
                        // MAPIDummyNode placeholder child.
                        if (!infoItem.IsContentsLoaded && node.Nodes.Count == 1
                            && node.Nodes[0].Tag != null && node.Nodes[0].Tag.GetType() == typeof(MAPIDummyNode))
                        {
                            // This is a TreeViewRootNode that has a dummy node;
                            PluginConstants.MapiBackend.GetBackupItems(ref node);
                            // The order matters. Images are applied to the freshly loaded nodes,
                            // the whole MapiRoot subtree is then set Checked, and
                            // MapMapiResourcesToNodes runs last, so whatever it assigns lands on
                            // top of that default.
                            this.SetMapiImages(node);
                            this.SetMapiNodeState(this.MapiRoot, Common.CheckBoxStates.Checked, false, true, false);
                            this.MapMapiResourcesToNodes();
                        }

                        break;

                    case PluginBackupItemType.Mapi_MailboxStore:
                    case PluginBackupItemType.Mapi_Mailbox:
                    case PluginBackupItemType.MAPIFolderMsg:
                    case PluginBackupItemType.Mapi_Folder:
                    case PluginBackupItemType.Mapi_PublicFolder:
                    case PluginBackupItemType.MAPIFolderCalendar:
                        // Folders whose contents are already loaded need no work. The flag is set
                        // only at the end of a successful load.
                        if (infoItem.IsContentsLoaded)
                        {
                            break;
                        }

                        {
                            // Holds the start and end times of the expansion for the trace line
                            // written below.
                            DateTime[] dtList = new DateTime[2];

                            dtList[0] = DateTime.Now;

                            // This is TreeViewFolderNode of some sort and we haven't expanded it out yet
                            if (infoItem.Type == PluginBackupItemType.Mapi_PublicFolder)
                            {
                                // Public folders keep their placeholder in ChildCollection as
                                // exactly one null entry. Every other folder kind keeps it in the
                                // tree as exactly one MAPIDummyNode. Any other shape throws and
                                // ends up as an error node.
                                if (infoItem.ChildCollection.Count != 1)
                                {
                                    throw new Exception(string.Format("Node '{0}' contains {1} child node(s); expected exactly 1", node.Text, infoItem.ChildCollection.Count));
                                }

                                if (infoItem.ChildCollection[0] != null)
                                {
                                    throw new Exception(string.Format("Node '{0}' contains 1 child which is not null; expected null child", node.Text));
                                }
                            }
                            else
                            {
                                if (node.Nodes.Count != 1)
                                {
                                    throw new Exception(string.Format("Node '{0}' contains {1} child node(s); expected exactly 1", node.Text, node.Nodes.Count));
                                }

                                if (node.Nodes[0].Tag.GetType() != typeof(MAPIDummyNode))
                                {
                                    throw new Exception(string.Format("Node '{0}' contains 1 child node of type '{1}'; expected '{2}'", node.Text, node.Nodes[0].Tag.GetType().Name, typeof(MAPIDummyNode).Name));
                                }
                            }

                            // The placeholder is removed before the backend adds the real
                            // children; for a public folder this clears whatever tree children the
                            // node has.
                            node.Nodes.Clear();

                            // Each node kind has its own backend call. A type with no case here
                            // (MAPIFolderCalendar, for instance) returns before images, states or
                            // the loaded flag are set.
                            switch (infoItem.Type)
                            {
                                case PluginBackupItemType.Mapi_Root:
                                    PluginConstants.MapiBackend.Nodes_AddStoreNodes(node);
                                    break;
                                case PluginBackupItemType.Mapi_MailboxStore:
                                    PluginConstants.MapiBackend.Nodes_AddMailboxNodes(node);
                                    break;
                                case PluginBackupItemType.Mapi_Mailbox:
                                    PluginConstants.MapiBackend.Nodes_AddMailboxFolderNodes(node);
                                    break;
                                case PluginBackupItemType.Mapi_PublicFolder:
                                    PluginConstants.MapiBackend.Nodes_AddPublicFolderNodes(node);
                                    break;
                                case PluginBackupItemType.MAPIFolderMsg:
                                case PluginBackupItemType.Mapi_Folder:
                                    PluginConstants.MapiBackend.Nodes_AddFolderNodes(node);
                                    break;
                                default:
                                    return;
                            }

                            // Public-folder children are read back from ChildCollection; every
                            // other kind is read from the tree Nodes the backend filled.
                            if (infoItem.Type == PluginBackupItemType.Mapi_PublicFolder)
                            {
                                foreach (TreeNode tn in ((MAPIBaseNode)node.Tag).ChildCollection)
                                {
                                    SetMapiImages(tn);
                                    // Each new child is first matched against the saved resources.
                                    // It gets the default Checked state only when
                                    // MapMapiResourcesToNodes returns false.
                                    if (!MapMapiResourcesToNodes(tn, false))
                                    {
                                        SetMapiNodeState(tn, Common.CheckBoxStates.Checked, false, false, false);
                                    }
                                }
                            }
                            else
                            {
                                foreach (TreeNode tn in node.Nodes)
                                {
                                    SetMapiImages(tn);
                                    if (!MapMapiResourcesToNodes(tn, false))
                                    {
                                        SetMapiNodeState(tn, Common.CheckBoxStates.Checked, false, false, false);
                                    }
                                }
                            }

                            dtList[1] = DateTime.Now;

                            // The elapsed time is only traced; nothing else uses it.
                            string diff = Common.Helper.GetTimeInterval(dtList[0], dtList[1]);

                            var msg = string.Format("_explorer_MAPIBeforeExpand; node.Text='{0}'; node.Nodes.Count={1}; diff='{2}'", node.Text, node.Nodes.Count, diff);
                            Trace.WriteLine(msg);

                            // Set last, so an exception anywhere above leaves the node marked as
                            // not loaded.
                            infoItem.IsContentsLoaded = true;
                        }

                        break;
                    default:
                        // Any other node type is a programming error and surfaces as an error node
                        // through the catch below.
                        throw new Exception(string.Format("Unhandled MAPIBaseNode.Type: {0}", infoItem.Type));
                }
            }
            catch (Exception e)
            {
                // The node's text is included in the log message so the failing branch can be
                // identified.
                this.SetMapiTreeNodeToError(string.Format("LoadContents failed when expanding '{0}' node", node.Text), node, e);
            }
        }

        /// <summary>
        /// Handles a failed MAPI tree node load.
        /// </summary>
        /// <param name="message">Log message.</param>
        /// <param name="node">TreeNode.</param>
        /// <param name="e">Exception.</param>
        private void SetMapiTreeNodeToError(string message, TreeNode node, Exception e)
        {
            // The failure is written to the event log first; the only visible change afterwards is
            // the node's icon.
            GarneVio.Logging.EventLogWriter.Write(message, e, LogAction.Status, LogType.Error, LogStep.Status, LogResult.Failure);

            node.TreeView.BeginUpdate();

            // The root node gets the server error image, and every other MAPI node gets the
            // closed-box error image.
            if (node.Tag.GetType() == typeof(MAPIRootNode))
            {
                node.ImageIndex = GarneVio.Business.Common.PluginConstants.MAPIImgIndexes[(int)MAPIImageType.ServerMapi_Error];
            }
            else
            {
                node.ImageIndex = GarneVio.Business.Common.PluginConstants.MAPIImgIndexes[(int)MAPIImageType.ClosedBox_Error];
            }

            // The selected image matches, so the error icon stays the same when the node is
            // selected.
            node.SelectedImageIndex = node.ImageIndex;
            node.TreeView.EndUpdate();
        }

        /// <summary>
        /// Sets list item status.
        /// </summary>
        /// <param name="lvi">List item.</param>
        /// <param name="state">state.</param>
        private void SetMapiListViewItemState(ListViewItem lvi, Common.CheckBoxStates state)
        {
            // Most states use their own enum value as the StateImageIndex, while Indeterminate and
            // PartialOffPending use fixed literal indexes. Unknown, or any state not listed,
            // throws.
            switch (state)
            {
                case Common.CheckBoxStates.Checked:
                    lvi.StateImageIndex = (int)Common.CheckBoxStates.Checked;
                    break;

                case Common.CheckBoxStates.Unchecked:
                    lvi.StateImageIndex = (int)Common.CheckBoxStates.Unchecked;
                    break;

                case Common.CheckBoxStates.Indeterminate:
                    lvi.StateImageIndex = 3;
                    break;

                case Common.CheckBoxStates.PartialOnPending:
                    lvi.StateImageIndex = (int)Common.CheckBoxStates.PartialOnPending;
                    break;

                case Common.CheckBoxStates.PartialOff:
                    lvi.StateImageIndex = (int)Common.CheckBoxStates.PartialOff;
                    break;

                case Common.CheckBoxStates.PartialOffPending:
                    lvi.StateImageIndex = 6;
                    break;

                default:
                    throw new Exception(string.Format("Unhandled PluginBackupItem.CheckBoxState: {0}", state));
            }
        }

        /// <summary>
        /// Sets state of all list items.
        /// </summary>
        private void UpdateMapiListViewItemsState()
        {
            // Each list item's state is refreshed from the MAPIBaseNode held by the tree node
            // stored in the item's Tag, so the list follows state changes made in the tree.
            foreach (ListViewItem lvi in this.filesView.Items)
            {
                TreeNode tn = (TreeNode)lvi.Tag;
                MAPIBaseNode infoItem = (MAPIBaseNode)tn.Tag;
                SetMapiListViewItemState(lvi, ((PluginBackupItem)infoItem).CheckBoxState);
            }
        }
        #endregion

        #region ExchangeVSS
        /// <summary>
        /// Loads treeview items.
        /// </summary>
        /// <param name="parent">Treeview parent node.</param>
        /// <param name="setParentState">checkbox state.</param>
        private void LoadExchangeVssItems(TreeNode parent, bool setParentState)
        {
            // Tags that are not ExchangeVssItem are ignored, and an item is loaded only while its
            // Loaded flag is false. The setParentState argument has no effect here.
            var item = parent.Tag as ExchangeVssItem;
            if (item != null && !item.Loaded)
            {
                PluginConstants.ExchangeVssBackend.LoadNodes(item);
                foreach (ExchangeVssItem subItem in item.Children)
                {
                    // Only backupable children subscribe to ExchangeVssItemCheckBoxStateChanged
                    // and join the observed list; other children are shown but not tracked.
                    if (subItem.IsBackupable)
                    {
                        subItem.CheckBoxStateChanged += this.ExchangeVssItemCheckBoxStateChanged;
                        this.IncludeVssItemToObserveList(subItem);
                    }
                }
            }
        }

        /// <summary>
        /// Updates highlight of checkbox based on parents.
        /// </summary>
        /// <param name="selectedNode">Treeview selected node.</param>
        private void UpdateExchangeVssTreeNode(TreeNode selectedNode)
        {
            // A null argument means the node currently selected in folderView.
            if (selectedNode == null)
            {
                selectedNode = this.folderView.SelectedNode;
            }

            int selectedItems = 0;
            int totalItems = 0;
            bool updateState = false;
            var item = selectedNode.Tag as ExchangeVssItem;

            // Child items take priority: when an item has children, its mailbox metadata is not
            // consulted.
            if (item != null && item.Children.Count > 0)
            {
                foreach (ExchangeVssItem vssItem in item.Children)
                {
                    if (vssItem.CheckBoxState == Common.CheckBoxStates.Checked)
                    {
                        selectedItems++;
                    }
                }

                totalItems = item.Children.Count;
                updateState = true;
            }

            // A childless item with store metadata counts its selected mailboxes instead.
            if (!updateState && item != null && item.Metadata != null && item.Metadata.Mailboxes.Count > 0)
            {
                foreach (ExchangeStoreMetadataItem mailBox in item.Metadata.Mailboxes)
                {
                    if (mailBox.Selected)
                    {
                        selectedItems++;
                    }
                }

                totalItems = item.Metadata.Mailboxes.Count;
                updateState = true;
            }

            // Zero selected gives Unchecked, all selected gives Checked, and anything between
            // gives Indeterminate; for example 2 of 5 gives Indeterminate. An item with neither
            // children nor mailboxes keeps its state and triggers no propagation.
            if (updateState)
            {
                Common.CheckBoxStates state = Common.CheckBoxStates.Checked;
                if (selectedItems == 0)
                {
                    state = Common.CheckBoxStates.Unchecked;
                }
                else if (selectedItems != totalItems)
                {
                    state = Common.CheckBoxStates.Indeterminate;
                }

                // The item is updated before the tree node, so the downward and upward passes
                // below read the new value.
                item.CheckBoxState = state;

                this.SetTreeNodeState(selectedNode, state, false);
                this.UpdateExchangeVssTreeNodes(selectedNode);
            }
        }

        /// <summary>
        /// Invokes the child and parent update.
        /// </summary>
        /// <param name="selectedNode">Treeview selected node.</param>
        private void UpdateExchangeVssTreeNodes(TreeNode selectedNode)
        {
            // Children are refreshed before ancestors are recomputed from the sibling states.
            this.UpdateChildrenExchangeVssTreeNode(selectedNode);
            this.UpdateParentExchangeVssTreeNode(selectedNode);
        }

        /// <summary>
        /// Updates the parent node check box state from the states of its children.
        /// </summary>
        /// <param name="selectedNode">Current Treeview node.</param>
        private void UpdateParentExchangeVssTreeNode(TreeNode selectedNode)
        {
            if (selectedNode != null && selectedNode.Parent != null)
            {
                var currentItem = selectedNode.Tag as ExchangeVssItem;
                var parentItem = selectedNode.Parent.Tag as ExchangeVssItem;

                if (currentItem != null && parentItem != null)
                {
                    Common.CheckBoxStates state = currentItem.CheckBoxState;

                    // An Indeterminate child makes every ancestor Indeterminate without counting.
                    // Otherwise the parent is recomputed from all its children: 3 of 3 Checked
                    // gives Checked, and 0 gives Unchecked.
                    if (state != Common.CheckBoxStates.Indeterminate)
                    {
                        int selectedItems = 0;
                        foreach (ExchangeVssItem vssItem in parentItem.Children)
                        {
                            if (vssItem.CheckBoxState == Common.CheckBoxStates.Unknown)
                            {
                                // Siblings still in the Unknown state are resolved from the saved
                                // stores and written back, so they are counted correctly now and
                                // not recomputed next time.
                                vssItem.CheckBoxState = this.GetExchangeVssCheckBoxState(vssItem);
                            }

                            if (vssItem.CheckBoxState == Common.CheckBoxStates.Checked)
                            {
                                selectedItems++;
                            }
                        }

                        if (selectedItems == 0)
                        {
                            state = Common.CheckBoxStates.Unchecked;
                        }
                        else if (selectedItems == parentItem.Children.Count)
                        {
                            state = Common.CheckBoxStates.Checked;
                        }
                        else
                        {
                            state = Common.CheckBoxStates.Indeterminate;
                        }
                    }

                    parentItem.CheckBoxState = state;
                    this.SetTreeNodeState(selectedNode.Parent, parentItem.CheckBoxState, false);
                    // Recursion moves upward until a node has no parent or its parent's Tag is not
                    // an ExchangeVssItem.
                    this.UpdateParentExchangeVssTreeNode(selectedNode.Parent);
                }
            }
        }

        /// <summary>
        /// Updates the child nodes to the check box state of their items.
        /// </summary>
        /// <param name="selectedNode">Treeview current node.</param>
        private void UpdateChildrenExchangeVssTreeNode(TreeNode selectedNode)
        {
            if (selectedNode != null)
            {
                // Recursion moves down the whole subtree. Placeholder nodes have a null Tag, so
                // the 'as' cast yields null and they are skipped.
                foreach (TreeNode tnode in selectedNode.Nodes)
                {
                    var item = tnode.Tag as ExchangeVssItem;
                    if (item != null)
                    {
                        this.SetTreeNodeState(tnode, item.CheckBoxState, false);
                        this.UpdateChildrenExchangeVssTreeNode(tnode);
                    }
                }
            }
        }

        /// <summary>
        /// Rerder the current list of treenodes and performs state and image updation.
        /// </summary>
        /// <param name="parent">Treeview parent node.</param>
        private void DisplayExchangeVssNodes(TreeNode parent)
        {
            // Loading happens first. If the item is not marked Loaded afterwards, the existing
            // tree children are left as they are.
            this.LoadExchangeVssItems(parent, false);

            var parentExchangeStoreItem = parent.Tag as ExchangeVssItem;
            if (parentExchangeStoreItem != null && parentExchangeStoreItem.Loaded)
            {
                // Existing children, including the expand placeholder, are replaced by fresh nodes
                // built from the loaded items.
                parent.Nodes.Clear();
                foreach (ExchangeVssItem item in parentExchangeStoreItem.Children)
                {
                    var exchangeItemType = item.Type;

                    // An item without metadata always gets a node. An item with metadata gets one
                    // only if it is a mailbox store or a storage group, so other metadata-bearing
                    // items stay out of the tree.
                    if (item.Metadata == null || exchangeItemType == PluginBackupItemType.Mapi_MailboxStore || (item.Metadata != null && exchangeItemType == PluginBackupItemType.ExchangeStorageGroup))
                    {
                        TreeNode newNode;

                        newNode = new TreeNode(item.Text);
                        parent.Nodes.Add(newNode);
                        newNode.Tag = item;
                        // The empty child gives the node an expand glyph so expansion can trigger
                        // loading later. Its null Tag keeps it out of the state updates.
                        newNode.Nodes.Add(new TreeNode());
                        this.SetExchangeImage(newNode);
                        this.SetExchnageVssTreeNodeState(newNode, item);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the tree node state for an item.
        /// </summary>
        /// <param name="newNode">Newly created node.</param>
        /// <param name="item">Exchagne metadata item.</param>
        private void SetExchnageVssTreeNodeState(TreeNode newNode, ExchangeVssItem item)
        {
            // An Unknown state is resolved for display only; unlike in
            // UpdateParentExchangeVssTreeNode, the result is not stored back on the item.
            Common.CheckBoxStates uncheckedState = item.CheckBoxState == Common.CheckBoxStates.Unknown ? this.GetExchangeVssCheckBoxState(item) : item.CheckBoxState;
            this.SetTreeNodeState(newNode, uncheckedState, false);
        }

        /// <summary>
        /// Gets the check box state for Exchange Metadata.
        /// </summary>
        /// <param name="item">Exchange metadata item.</param>
        /// <returns>CheckState of the checkbox.</returns>
        private Common.CheckBoxStates GetExchangeVssCheckBoxState(ExchangeVssItem item)
        {
            var checkedState = Common.CheckBoxStates.Unchecked;

            // Types whose enum value is at or below ExchangeIS default to PartialOff. They become
            // Indeterminate if any saved store lies under the item's path and still exists on the
            // backend, and they never become Checked.
            if ((int)item.Type <= (int)PluginBackupItemType.ExchangeIS)
            {
                checkedState = Common.CheckBoxStates.PartialOff;
                if (this.ExchangeVssStores.Count > 0)
                {
                    // no need to loop once found.
                    foreach (ExchangeStoreMetadata storeItem in this.ExchangeVssStores)
                    {
                        if (storeItem.LogicalPath.StartsWith(item.FullPath) && GarneVio.Business.Common.PluginConstants.ExchangeVssBackend.IsStoreExist(storeItem.Name))
                        {
                            checkedState = Common.CheckBoxStates.Indeterminate;
                            break;
                        }
                    }
                }
            }
            else if (item.Type == PluginBackupItemType.ExchangeStorageGroup)
            {
                // Need to make sure if the logical path of all the stores are populated under this SG.
                foreach (ExchangeStoreMetadata storeItem in this.ExchangeVssStores)
                {
                    // A storage group becomes Indeterminate at its first matching, still-existing
                    // store. It is raised to Checked only when the number of saved stores that
                    // still exist equals the backend's Stores.Count, counted over all saved stores
                    // and not just those under this group. For example, 3 existing out of 4
                    // backend stores stays Indeterminate.
                    if (item.FullPath != null && storeItem.LogicalPath.StartsWith(item.FullPath) && GarneVio.Business.Common.PluginConstants.ExchangeVssBackend.IsStoreExist(storeItem.Name))
                    {
                        checkedState = Common.CheckBoxStates.Indeterminate;

                        // check if the number of stores selected is equal to the stores in the SG.
                        var storeCount = this.ExchangeVssStores.FindAll(storeItem2 => GarneVio.Business.Common.PluginConstants.ExchangeVssBackend.IsStoreExist(storeItem2.Name));
                        if (storeCount.Count != GarneVio.Business.Common.PluginConstants.ExchangeVssBackend.Stores.Count)
                        {
                            // this is a partial SG backup
                            break;
                        }

                        checkedState = Common.CheckBoxStates.Checked;
                        break;
                    }
                }
            }
            else if (item.Type == PluginBackupItemType.Mapi_MailboxStore || (PluginBackupItemType.Mapi_Mailbox == item.Type && new ExchangeVersionHelper().InstalledExchangeVersion >= ExchangeVersion.Exchange2000))
            {
                // This applies to mailbox stores, and to mailboxes when the installed Exchange
                // version is at least Exchange2000. Without metadata, or with no mailboxes, the
                // result stays Unchecked.
                if (item.Metadata != null && item.Metadata.Mailboxes.Count > 0)
                {
                    int mailboxCount = 0;
                    foreach (ExchangeStoreMetadataItem mailbox in item.Metadata.Mailboxes)
                    {
                        if (mailbox.Selected)
                        {
                            mailboxCount++;
                        }
                        else
                        {
                            // An unselected mailbox is matched case-insensitively by name against
                            // every saved store's mailbox list. A selected match marks the item's
                            // own metadata as Selected and counts it.
                            foreach (ExchangeStoreMetadata storeItem in this.ExchangeVssStores)
                            {
                                var mailboxItem = storeItem.Mailboxes;
                                var exchangeStoreMetadataItem = mailboxItem.Find(item2 => item2.Name.Equals(mailbox.Name, StringComparison.OrdinalIgnoreCase));
                                if (exchangeStoreMetadataItem != null && exchangeStoreMetadataItem.Selected)
                                {
                                    mailbox.Selected = true;
                                    mailboxCount++;
                                }
                            }
                        }
                    }

                    // The count then decides the state: none selected gives Unchecked, all
                    // selected gives Checked, and a mix gives Indeterminate.
                    if (mailboxCount == 0)
                    {
                        // All mailboxes in this store are in un-selected state
                        checkedState = Common.CheckBoxStates.Unchecked;

                        // if the current item is un-selected and if the parent is selected Display on state.
                        if (item.CheckBoxState == Common.CheckBoxStates.Unknown && item.Parent.CheckBoxState == Common.CheckBoxStates.Checked)
                        {
                            // An item still in the Unknown state whose parent is Checked inherits
                            // Checked even though none of its mailboxes are selected.
                            checkedState = Common.CheckBoxStates.Checked;
                        }
                    }
                    else if (mailboxCount == item.Metadata.Mailboxes.Count)
                    {
                        // All of the mailboxes in this store are selected
                        checkedState = Common.CheckBoxStates.Checked;
                    }
                    else
                    {
                        // Some (but not all) mailboxes in the store are selected
                        checkedState = Common.CheckBoxStates.Indeterminate;
                    }
                }
            }

            return checkedState;
        }

        /// <summary>
        /// Gets the image index of the given item based on the type.
        /// </summary>
        /// <param name="itemType">Type of the item.</param>
        /// <returns>Image index.</returns>
        private int GetExchangeVssImageIndex(PluginBackupItemType itemType)
        {
            // Any type not listed below keeps image index 0.
            int imageIndex = 0;
            switch (itemType)
            {
                case PluginBackupItemType.ExchangeServer:
                    imageIndex = GarneVio.Business.Common.PluginConstants.ExchImgIndexes[(int)ExchangeImageIndex.ServerNoStores];
                    break;

                case PluginBackupItemType.ExchangeStorageGroup:
                    imageIndex = GarneVio.Business.Common.PluginConstants.ExchImgIndexes[(int)ExchangeImageIndex.StorageGroup];
                    break;

                case PluginBackupItemType.ExchangeIS:
                    imageIndex = GarneVio.Business.Common.PluginConstants.ExchImgIndexes[(int)ExchangeImageIndex.PrivateStore];
                    break;

                // Mailbox stores share the PrivateStore image with information stores.
                case PluginBackupItemType.Mapi_MailboxStore:
                    imageIndex = GarneVio.Business.Common.PluginConstants.ExchImgIndexes[(int)ExchangeImageIndex.PrivateStore];
                    break;

                case PluginBackupItemType.Mapi_Mailbox:
                    imageIndex = GarneVio.Business.Common.PluginConstants.ExchImgIndexes[(int)ExchangeImageIndex.Mailbox];
                    break;

                case PluginBackupItemType.ExchangeToken:
                    imageIndex = GarneVio.Business.Common.PluginConstants.ExchImgIndexes[(int)ExchangeImageIndex.StoreService];
                    break;
            }

            return imageIndex;
        }

        /// <summary>
        /// Gets the check box state based on the check box state.
        /// </summary>
        /// <param name="fullPath">the full path of the item.</param>
        /// <returns>Check box state of the item.</returns>
        private Common.CheckBoxStates GetExchangeCheckBoxState(string fullPath)
        {
            // The first saved store whose path starts with fullPath decides the result, and the
            // loop stops there, so a later exact match is never seen.
            var uncheckedState = Common.CheckBoxStates.Unchecked;
            foreach (ExchangeStoreMetadata storeItem in this.ExchangeVssStores)
            {
                // The store's path is LogicalPath, with a backslash and the store name appended
                // unless LogicalPath already ends with that name. Example: LogicalPath "SG1" and
                // Name "DB1" give "SG1\DB1", which yields Indeterminate for "SG1" and Checked for
                // "SG1\DB1".
                var path = storeItem.LogicalPath.EndsWith(storeItem.Name) ? storeItem.LogicalPath : storeItem.LogicalPath + @"\" + storeItem.Name;
                // StartsWith here uses the default culture-sensitive comparison, while the
                // equality test below is ordinal.
                if (path.StartsWith(fullPath))
                {
                    uncheckedState = Common.CheckBoxStates.Indeterminate;
                    if (path == fullPath)
                    {
                        uncheckedState = Common.CheckBoxStates.Checked;
                    }

                    break;
                }
            }

            return uncheckedState;
        }

        /// <summary>
        /// Gets the check box state based on the check box state.
        /// </summary>
        /// <param name="item">the exchange vss item.</param>
        /// <returns>Check box state of the item.</returns>
        private Common.CheckBoxStates GetExchangeCheckBoxState(ExchangeVssItem item)
        {
            // Unlike the string overload, the path used is the bare LogicalPath, and Checked also
            // requires the store's Name to equal the item's metadata Name. A null FullPath always
            // gives Unchecked.
            var uncheckedState = Common.CheckBoxStates.Unchecked;
            foreach (ExchangeStoreMetadata storeItem in this.ExchangeVssStores)
            {
                if (item.FullPath != null && storeItem.LogicalPath.StartsWith(item.FullPath))
                {
                    uncheckedState = Common.CheckBoxStates.Indeterminate;
                    if (storeItem.LogicalPath == item.FullPath && item.Metadata != null && storeItem.Name == item.Metadata.Name)
                    {
                        uncheckedState = Common.CheckBoxStates.Checked;
                    }

                    // The first store whose path matches stops the search, whether it yielded
                    // Checked or Indeterminate.
                    break;
                }
            }

            return uncheckedState;
        }
        #endregion
    }
}
