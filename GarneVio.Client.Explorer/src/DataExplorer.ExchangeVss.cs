/*
 * Keeps the explorer's Exchange backup selection in step with what the user sees, through two
 * separate models. VSS items are drawn in the list from ExchangeVssItem children or mailbox
 * metadata. Their check-state changes arrive through the CheckBoxStateChanged event and add or
 * remove ExchangeStoreMetadata entries in ExchangeVssStores. Tree-node items (ESE servers, storage
 * groups, stores) have their check states saved as backslash-separated path strings in
 * exchangeStoreResources. Ticking or unticking a node pushes its state down to the children,
 * re-derives the parents and redraws filesView for the node selected in folderView. Every schedule
 * change sets TaskModified, and each handler subscribed to a VSS item is recorded in
 * observedVssItems so that ClearObserveList and Dispose can detach it.
 */
namespace GarneVio.Client.Explorer
{
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using GarneVio.Business.Common;
    using GarneVio.Client.Explorer.Entities;
    using GarneVio.Client.Shared;
    using GarneVio.Plugins;
    using GarneVio.Plugins.Enums;
    using GarneVio.Plugins.ExchangeServer;
    using GarneVio.Plugins.ExchangeVss;
    using GarneVio.Resources;

    #endregion

    public partial class DataExplorer : UserControl
    {
        /// <summary>
        /// Fills filesView with the contents of the VSS node selected in folderView. A node that
        /// has children shows those children. A childless mailbox node, or a childless storage
        /// group when Exchange 2010 or later is installed, shows its metadata mailboxes instead.
        /// </summary>
        private void DisplayExchangeVssItems()
        {
            UpdateListView(Explorer.Enums.ListViews.Exchange);

            // Redraw is suspended while the list is cleared and refilled, so a large mailbox list
            // is painted once rather than once for each item.
            filesView.BeginUpdate();
            filesView.Items.Clear();

            // The finally block makes sure EndUpdate runs even if loading or listing throws;
            // otherwise the list would stay frozen.
            try
            {
                // The children are loaded before they are read below, so a node that has never
                // been expanded still shows its contents.
                this.LoadExchangeVssItems(folderView.SelectedNode, true);

                // A tag that is not an ExchangeVssItem leaves the list empty, because it was
                // cleared above.
                ExchangeVssItem exchNode = folderView.SelectedNode.Tag as ExchangeVssItem;

                if (exchNode != null)
                {
                    if (exchNode.Children.Count > 0)
                    {
                        foreach (ExchangeVssItem item in exchNode.Children)
                        {
                            // The image comes from the child's own type, so storage groups,
                            // mailboxes and archives each get their own icon.
                            ListViewItem lvItem = new ListViewItem(item.Text, this.GetExchangeVssImageIndex(item.Type));
                            lvItem.Tag = item;

                            filesView.Items.Add(lvItem);
                            // The state image is set after the item is added. That call may also
                            // work out the child's check state and cache it on the child.
                            SetExchangeVssLvItemState(lvItem, item);
                        }
                    }
                    else
                    {
                        // Only leaf nodes reach this branch. On Exchange 2010 and later a
                        // storage-group node holds mailboxes directly, so it is treated like a
                        // mailbox node.
                        if (exchNode.Type == PluginBackupItemType.ExchangeVssMailbox ||
                            (
                                new ExchangeVssHelper.ExchangeVersionHelper().InstalledExchangeVersion >= ExchangeVssHelper.ExchangeVersion.Exchange2010 
                                && exchNode.Type == PluginBackupItemType.ExchangeVssStorageGroup
                            ))
                        {
                            foreach (var item in exchNode.Metadata.Mailboxes)
                            {
                                // Every mailbox is drawn with the local-content icon, whatever its
                                // real kind. The tag holds the metadata mailbox item rather than
                                // an ExchangeVssItem as in the branch above.
                                ListViewItem lvItem = new ListViewItem(item.Name, this.GetExchangeVssImageIndex(PluginBackupItemType.ExVssMailboxLocalContent));
                                lvItem.Tag = item;

                                filesView.Items.Add(lvItem);
                                SetExchangeVssLvItemState(lvItem, item);
                            }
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
        /// Picks the list check image for a VSS item: 1 unchecked, 2 checked, 3 partly checked when
        /// backupable; 4 unchecked, 5 checked or partly checked when not. For example, a backupable
        /// item in the ChildrenChecked state gets image 3.
        /// </summary>
        private void SetExchangeVssLvItemState(ListViewItem lvItem, ExchangeVssItem exchangeVssItem)
        {
            // The default of 4 is used only when no item is passed.
            int stateImageIndex = 4;

            if (exchangeVssItem != null)
            {
                Client.Shared.Common.CheckBoxStates exCheckState = exchangeVssItem.CheckBoxState;

                // An Unknown state is worked out on demand here, so items loaded without a saved
                // state still show the right box.
                if(exCheckState == Client.Shared.Common.CheckBoxStates.Unknown)
                {
                    exCheckState = this.GetExchangeVssCheckBoxState(exchangeVssItem);
                }

                // In the backupable case, Unknown and Unchecked both fall to the default and show
                // the empty box.
                if (exchangeVssItem.IsBackupable)
                {
                    switch (exCheckState)
                    {
                        case Client.Shared.Common.CheckBoxStates.Checked:
                            {
                                lvItem.StateImageIndex = 2;

                                break;
                            }
                        case Client.Shared.Common.CheckBoxStates.ChildrenChecked:
                            {
                                lvItem.StateImageIndex = 3;

                                break;
                            }
                        default:
                            {
                                lvItem.StateImageIndex = 1;

                                break;
                            }
                    }
                }
                else
                {
                    // A non-backupable item can still be checked or partly checked through its
                    // parent, so it gets its own image 5 instead of the disabled image 4.
                    if (exCheckState == Client.Shared.Common.CheckBoxStates.Checked
                        || exCheckState == Client.Shared.Common.CheckBoxStates.ChildrenChecked)
                    {
                        lvItem.StateImageIndex = 5;
                    }
                    else
                    {
                        lvItem.StateImageIndex = 4;
                    }
                }

                // The worked-out state is written back only if the item had none, so the lookup
                // above happens once per item. A state that is already set is never overwritten
                // here.
                if (exchangeVssItem.CheckBoxState == Client.Shared.Common.CheckBoxStates.Unknown)
                {
                    exchangeVssItem.CheckBoxState = exCheckState;
                }
            }
            else
            {
                lvItem.StateImageIndex = stateImageIndex;
            }            
        }

        /// <summary>
        /// Mailbox metadata items have only a Selected flag, so they show either checked (2) or
        /// unchecked (1). A null item shows 4.
        /// </summary>
        private void SetExchangeVssLvItemState(ListViewItem lvItem, ExchangeVssHelper.ExchangeStoreMetadataItem item)
        {
            int stateImageIndex = 4;

            if (item != null)
            {
                stateImageIndex = (item.Selected) ? 2 : 1;
            }

            lvItem.StateImageIndex = stateImageIndex;
        }

        /// <summary>
        /// Handles a check-state change on a VSS item. Items that carry store metadata update
        /// ExchangeVssStores directly. A storage group without metadata loads its children once,
        /// subscribes to them, and applies the change to each child's metadata.
        /// </summary>
        private void ExchangeVssItemCheckBoxStateChanged(ExchangeVssItem item)
        {
            if (item != null
                && item.Metadata != null)
            {                    
                // A partly checked store is still added, because some of its mailboxes are
                // selected.
                if (item.CheckBoxState == Client.Shared.Common.CheckBoxStates.Checked
                    || item.CheckBoxState == Client.Shared.Common.CheckBoxStates.ChildrenChecked)
                {
                    this.AddExchangeVssItemToResources(item.Metadata);
                }
                else if (item.CheckBoxState == Client.Shared.Common.CheckBoxStates.Unchecked)
                {
                    this.RemoveExchangeVssItemToResources(item.Metadata);
                }

                // Only a definite Checked or Unchecked overwrites every mailbox's Selected flag.
                // ChildrenChecked keeps the user's choice for each mailbox.
                if (item.CheckBoxState == Client.Shared.Common.CheckBoxStates.Checked
                    || item.CheckBoxState == Client.Shared.Common.CheckBoxStates.Unchecked)
                {                    
                    foreach (var mailbox in item.Metadata.Mailboxes)
                    {
                        mailbox.Selected = item.CheckBoxState == Client.Shared.Common.CheckBoxStates.Checked;
                    }
                }
            }
            else if (item != null && item.Type == PluginBackupItemType.ExchangeVssStorageGroup && item.Metadata == null)
            {
                // Children are loaded and subscribed only the first time. After that, Loaded stops
                // later state changes from adding the same handler twice.
                if (!item.Loaded)
                {
                    PluginConstants.ExchangeVssBackend.LoadNodes(item);

                    foreach (ExchangeVssItem vssItem in item.Children)
                    {
                        // Only backupable children are subscribed and observed, so only their own
                        // state changes come back into this handler.
                        if (vssItem.IsBackupable)
                        {
                            vssItem.CheckBoxStateChanged += new ExchangeVssItem.ExchangeVssItemChangeEventHandler(this.ExchangeVssItemCheckBoxStateChanged);
                            this.IncludeVssItemToObserveList(vssItem);
                        }
                    }
                }

                // A ChildrenChecked or Unknown group state changes nothing here, because the
                // children's own events carry those changes.
                if (item.CheckBoxState == Client.Shared.Common.CheckBoxStates.Checked)
                {
                    foreach (var child in item.Children)
                    {
                        foreach (var childItem in child.Metadata.Mailboxes)
                        {
                            // This expression is always true inside this branch, so every mailbox
                            // of every child store is selected before that store is added.
                            childItem.Selected = item.CheckBoxState == Client.Shared.Common.CheckBoxStates.Checked;
                        }

                        this.AddExchangeVssItemToResources(child.Metadata);
                    }
                }
                else if (item.CheckBoxState == Client.Shared.Common.CheckBoxStates.Unchecked)
                {
                    foreach (var child in item.Children)
                    {
                        foreach (var childItem in child.Metadata.Mailboxes)
                        {
                            // This is always false here, so every mailbox is deselected before its
                            // store is removed from ExchangeVssStores.
                            childItem.Selected = item.CheckBoxState == Client.Shared.Common.CheckBoxStates.Checked;
                        }

                        this.RemoveExchangeVssItemToResources(child.Metadata);
                    }
                }
            }
        }
        
        /// <summary>
        /// Adds a store's metadata to ExchangeVssStores, or refreshes the entries already there.
        /// Null metadata is ignored, and TaskModified is set whenever metadata is given.
        /// </summary>
        private void AddExchangeVssItemToResources(ExchangeVssHelper.ExchangeStoreMetadata metadata)
        {
            if (metadata != null)
            {
                // Matching uses the == operator on the metadata type, so duplicates are found by
                // that comparison and not by store name.
                List<ExchangeVssHelper.ExchangeStoreMetadata> existingStores = this.ExchangeVssStores.FindAll(item => item == metadata);
                
                if (existingStores.Count == 0)
                {
                    this.ExchangeVssStores.Add(metadata);

                    TaskModified = true;
                }
                else if (existingStores.Count > 0)
                {
                    // For each matching entry, each mailbox takes the Selected flag of the mailbox
                    // with the same name in the incoming metadata. Mailboxes with no namesake keep
                    // their flag.
                    foreach (var existingStore in this.ExchangeVssStores.FindAll(item => item == metadata))
                    {
                        foreach (var mailbox in existingStore.Mailboxes)
                        {
                            if (metadata.Mailboxes.Find(item => item.Name == mailbox.Name) != null)
                            {
                                mailbox.Selected = metadata.Mailboxes.Find(item => item.Name == mailbox.Name).Selected;
                            }
                        }
                    }

                    TaskModified = true;
                }
            }                               
        }

        private void RemoveExchangeVssItemToResources(ExchangeVssHelper.ExchangeStoreMetadata metadata)
        {
            // Every entry equal to the metadata is removed. Null metadata matches only null
            // entries.
            int removed = this.ExchangeVssStores.RemoveAll(item => item == metadata);
            // TaskModified is only ever raised here, never cleared, so an earlier change is not
            // lost when nothing is removed.
            TaskModified = TaskModified || removed > 0;
        }

        /// <summary>
        /// Keeps observedVssItems free of duplicates, so ClearObserveList detaches each handler
        /// once per item.
        /// </summary>
        private void IncludeVssItemToObserveList(ExchangeVssItem item)
        {
            if (!this.observedVssItems.Contains(item))
            {
                this.observedVssItems.Add(item);
            }
        }

        private void ExcludeVssItemFromObserveList(ExchangeVssItem item)
        {
            // Only removes the item from the list; any handler it has stays attached.
            if (this.observedVssItems.Contains(item))
            {
                this.observedVssItems.Remove(item);
            }
        }

        private void ClearObserveList()
        {
            // Detaching with a newly built delegate works because delegates compare equal when
            // they share the same target and method.
            this.observedVssItems.ForEach(item => item.CheckBoxStateChanged -= new ExchangeVssItem.ExchangeVssItemChangeEventHandler(this.ExchangeVssItemCheckBoxStateChanged));
            this.observedVssItems.Clear();
        }

        /// <summary>
        /// find index of item in array list named exchangeStoreResources if item contains same text as parameter.
        /// when sibling node is indeterminate, this method is used to remove sibling node from exchangeStoreResources.
        /// </summary>
        /// <param name="fullPath">index of this string item will be found in exchangeStoreResources</param>
        /// <returns>-1 is returned if item is not found in exchangeStoreResources</returns>
        private int FindScheduledExchangeItem(string fullPath, bool findChild)
        {
            // The loop never breaks, so the index returned is the last match, not the first.
            int itemIndex = -1;
            for (int i = 0; i < exchangeStoreResources.Count; i++)
            {
                if (findChild)
                {
                    // Child matching needs a separator after the path. For example, "S\\SG1" finds
                    // "S\\SG1\\DB1" but not "S\\SG10".
                    if (exchangeStoreResources[i].ToString().StartsWith(fullPath + "\\"))
                    {
                        itemIndex = i;
                    }
                }
                else
                {
                    if (exchangeStoreResources[i].ToString() == fullPath)
                    {
                        itemIndex = i;
                    }
                }
            }
            return itemIndex;
        }

        /// <summary>
        /// this method is called when exchangeTreeView is created first time because
        /// we save exchange tag items to backup plan in name of "exchangeStoreResources"
        /// when exchangeTreeVew is created(meaning exchange backup plan has created or
        /// edited), check exchangeStoreResources and add item in it to parameter item
        /// where "exchangeStoreResources" is declared.
        /// "exchangeStoreResources" is declared in DataExplorer.
        /// </summary>
        /// <param name="fullPath">text fiels of item</param>
        /// <returns>returns true if item is added otherwise false.</returns>
        private bool IsExchangeResourceScheduled(string fullPath)
        {
            // True only for an exact string match, so an entry for a parent path does not count.
            return FindScheduledExchangeItem(fullPath, false) >= 0;
        }

        /// <summary>
        /// this method is called when exchangeTreeView is created first time because
        /// we save exchange tag items to backup plan in name of "exchangeStoreResources"
        /// when exchangeTreeVew is created(meaning exchange backup plan has created or
        /// edited), check exchangeStoreResources and add item in it to parameter item
        /// where "exchangeStoreResources" is declared.
        /// "exchangeStoreResources" is declared in DataExplorer.
        /// </summary>
        /// <param name="fullPath">text fiels of item</param>
        /// <returns>returns true if item is added otherwise false.</returns>
        private bool IsExchangeResourceChildScheduled(string fullPath)
        {
            // True when any scheduled entry lies strictly below the path, which marks the node as
            // partly checked.
            return FindScheduledExchangeItem(fullPath, true) >= 0;
        }

        /// <summary>
        /// called when exchangeTreeView is loaded.
        /// Select correct images for exchangeTreeView and exchangelistView.
        /// </summary>
        /// <param name="baseExchNode"></param>
        private void SetExchangeImages(TreeNode baseExchNode)
        {
            // Each node's own image is set before its children are walked. For a storage group,
            // that call moves the children into the tag and clears Nodes, so this loop then finds
            // nothing to visit.
            SetExchangeImage(baseExchNode);
            foreach (TreeNode node in baseExchNode.Nodes)
            {
                SetExchangeImages(node);
            }
        }

        /// <summary>
        /// called when exchangeTreeView is loaded.
        /// Select correct image for exchangeTreeView and exchangelistView item.
        /// </summary>
        /// <param name="exchNode"></param>
        private void SetExchangeImage(TreeNode exchNode)
        {
            // get base item in exchNode and check it's enum and do action on it
            // because ESE database, strage groups and companies all inherit plugin backup item.
            PluginBackupItem exItem = exchNode.Tag as PluginBackupItem;
            // Types with no case here keep their current ImageIndex, which is then also copied to
            // the selected image.
            switch (exItem.Type)
            {
                case PluginBackupItemType.ExchangeServerNode:
                    {
                        // A server node with no child tree gets image 1 and one with a child gets
                        // image 0.
                        ESEBackupNodeTree eseTree = (ESEBackupNodeTree)exchNode.Tag;
                        if (eseTree.Child == null)
                        {
                            exchNode.ImageIndex = PluginConstants.ExchImgIndexes[1];
                        }
                        else
                        {
                            exchNode.ImageIndex = PluginConstants.ExchImgIndexes[0];
                        }
                        break;
                    }
                case PluginBackupItemType.ExchangeStorageGroup:
                    {
                        exchNode.ImageIndex = PluginConstants.ExchImgIndexes[2];
                        // The path is read before the tag is replaced below, because the new
                        // ExchStorageGroup tag is built from it.
                        string key = ((ESEBackupInfo)exchNode.Tag).FullPath;
                        ESEBackupInfo sg = (ESEBackupInfo)exchNode.Tag;
                        // The clone carries copies of the child nodes. Their images are set on the
                        // copies, and those copies become the group's ChildNodes.
                        TreeNode cloneNode = (TreeNode)exchNode.Clone();
                        foreach (TreeNode childNode in cloneNode.Nodes)
                        {
                            SetExchangeImage(childNode);
                        }
                        // After this the group node has no tree children, and its children live
                        // only in ExchStorageGroup.ChildNodes. That is why the state, display and
                        // schedule methods check for this type before reading children.
                        exchNode.Tag = new ExchStorageGroup(cloneNode.Nodes, key);
                        exchNode.Nodes.Clear();
                        break;
                    }
                case PluginBackupItemType.ExchangeStore:
                    {
                        ESEDatabaseBackupInfo db = (ESEDatabaseBackupInfo)exchNode.Tag;
                        // A store whose IconIndex is 2 gets image 4, and any other store gets
                        // image 3.
                        if (db.IconIndex == 2)
                        {
                            exchNode.ImageIndex = PluginConstants.ExchImgIndexes[4];
                        }
                        else
                        {
                            exchNode.ImageIndex = PluginConstants.ExchImgIndexes[3];
                        }
                        break;
                    }
                case PluginBackupItemType.ExchangeVssStore:
                        exchNode.ImageIndex = PluginConstants.ExchImgIndexes[0];
                        break;
                case PluginBackupItemType.ExVssMailboxStoreCollection:
                    // Exchange 2007 SP1
                    exchNode.ImageIndex = PluginConstants.ExchImgIndexes[2];
                    break;
                case PluginBackupItemType.ExchangeVssStorageGroup:
                    // Exchange 2003
                    exchNode.ImageIndex = PluginConstants.ExchImgIndexes[1];
                    break;

                case PluginBackupItemType.ExchangeVssMailbox:
                    // Exchange 2007 SP1
                    exchNode.ImageIndex = PluginConstants.ExchImgIndexes[2];
                    break;

                case PluginBackupItemType.ExVssMailboxLocalContent:
                    exchNode.ImageIndex = PluginConstants.ExchImgIndexes[4];
                    break;

                case PluginBackupItemType.ExVssMailboxArchive:
                    exchNode.ImageIndex = PluginConstants.ExchImgIndexes[3];
                    break;
            }
            // The selected image is copied from the normal image, so the icon does not change when
            // the node is selected.
            exchNode.SelectedImageIndex = exchNode.ImageIndex;
        }        

        /// <summary>
        /// change state of node to Checked or UnChecked.
        /// call this method recursively to select or unselect all child nodes.
        /// Call SetExchangeParentTreeNodeStateRecursively to select or unselect all parent nodes.
        /// </summary>
        /// <param name="node">node that will be changed</param>
        ///<param name="eCheckBoxState">CheckBoxStates enum</param>
        /// <param name="forceUpdate">this value is used when exchange tag is created.</param>
        /// <param name="recursively">call this method recursively to change all child nodes.</param>
        /// <param name="updateParent">call method "SetExchangeParentTreeNodeStateRecursively" to change all parent nodes.</param>
        private void SetExchangeNodeState(TreeNode node, GarneVio.Client.Shared.Common.CheckBoxStates eCheckBoxState, bool forceUpdate, bool recursively, bool updateParent)
        {
            // Unchecked is the default. A non-backupable node given Unknown ends up Unchecked.
            GarneVio.Client.Shared.Common.CheckBoxStates checkStateValue = Client.Shared.Common.CheckBoxStates.Unchecked;

            // Unknown means the state must be rebuilt from the saved schedule: an exact path entry
            // means Checked, an entry below it means ChildrenChecked, and no entry means
            // Unchecked.
            if (eCheckBoxState == Client.Shared.Common.CheckBoxStates.Unknown)
            {
                if (((PluginBackupItem)node.Tag).IsBackupable)
                {
                    string fullPath = ((PluginBackupItem)node.Tag).FullPath;
                    if (this.IsExchangeResourceScheduled(fullPath))
                    {
                        checkStateValue = Client.Shared.Common.CheckBoxStates.Checked;
                    }
                    else
                    {
                        if (this.IsExchangeResourceChildScheduled(fullPath))
                        {
                            checkStateValue = Client.Shared.Common.CheckBoxStates.ChildrenChecked;
                        }
                        else
                        {
                            checkStateValue = Client.Shared.Common.CheckBoxStates.Unchecked;
                        }
                    }
                }
            }
            else
            {
                checkStateValue = eCheckBoxState;
            }
            
            // The tree check box and the tag's CheckBoxState are set together, because later
            // parent and list calculations read only the tag.
            SetTreeNodeState(node, checkStateValue, forceUpdate);
            ((PluginBackupItem)node.Tag).CheckBoxState = checkStateValue;
            if (recursively)
            {
                GarneVio.Client.Shared.Common.CheckBoxStates checkState;
                string fullPath;
                foreach (TreeNode childNode in node.Nodes)
                {
                    // A definite state is forced onto every child. updateParent is false so that
                    // children do not each re-derive this node, which was just set.
                    if (checkStateValue == Client.Shared.Common.CheckBoxStates.Checked || checkStateValue == Client.Shared.Common.CheckBoxStates.Unchecked)
                    {
                        this.SetExchangeNodeState(childNode, checkStateValue, forceUpdate, true, false);
                    }
                    else
                    {
                        // A partly checked node keeps each child's own state. That state is
                        // re-read from the schedule only when it is Unknown or forceUpdate is set.
                        checkState = ((PluginBackupItem)childNode.Tag).CheckBoxState;
                        if (checkState == Client.Shared.Common.CheckBoxStates.Unknown || forceUpdate)
                        {
                            fullPath = ((PluginBackupItem)childNode.Tag).FullPath;
                            if (this.IsExchangeResourceScheduled(fullPath))
                            {
                                checkState = Client.Shared.Common.CheckBoxStates.Checked;
                            }
                            else
                            {
                                if (this.IsExchangeResourceChildScheduled(fullPath))
                                {
                                    checkState = Client.Shared.Common.CheckBoxStates.ChildrenChecked;
                                }
                                else
                                {
                                    checkState = Client.Shared.Common.CheckBoxStates.Unchecked;
                                }
                            }
                            ((PluginBackupItem)childNode.Tag).CheckBoxState = checkState;
                        }
                        this.SetExchangeNodeState(childNode, checkState, forceUpdate, true, false);
                    }

                    // If a child that changed is the one shown in folderView, the list is redrawn
                    // so its check images match.
                    if (folderView.SelectedNode == childNode)
                    {
                        this.DisplayExchangeItems();
                    }
                }
            }

            if (updateParent)
            {
                // Parents are re-derived only after the whole subtree is settled, because they are
                // worked out from the children's stored states.
                this.SetExchangeParentTreeNodeStateRecursively(node.Parent);
            }
        }

        /// <summary>
        /// used by SetExchangeNodeState method to select or unselect all parent nodes.
        /// </summary>
        /// <param name="parentTreeNode">parent node to select or diselect</param>
        private void SetExchangeParentTreeNodeStateRecursively(TreeNode parentTreeNode)
        {
            // The climb stops at the root, whose Parent is null, or at a node whose tag is null.
            if (parentTreeNode == null)
            {
                return;
            }
            bool allChildNodeChecked = true;
            bool allChildNodeUnchecked = true;
            PluginBackupItem treeNodeParent = (PluginBackupItem)parentTreeNode.Tag;
            if (treeNodeParent == null)
            {
                return;
            }
            
            Type type = parentTreeNode.Tag.GetType();
            // Storage groups keep their children in ExchStorageGroup.ChildNodes, because their
            // tree Nodes were cleared when images were set.
            if (type.Equals(typeof(ExchStorageGroup)))
            {
                ExchStorageGroup exParent = (ExchStorageGroup)parentTreeNode.Tag;
                TreeNodeCollection Nodes = exParent.ChildNodes;
                int size = Nodes.Count;
                for (int count = 0; count < size; count++)
                {
                    GarneVio.Client.Shared.Common.CheckBoxStates tem_bln = ((PluginBackupItem)Nodes[count].Tag).CheckBoxState;
                    allChildNodeChecked = allChildNodeChecked && (tem_bln == Client.Shared.Common.CheckBoxStates.Checked);
                    allChildNodeUnchecked = allChildNodeUnchecked && (tem_bln == Client.Shared.Common.CheckBoxStates.Unchecked);
                    // Once both flags are false the result is ChildrenChecked, so the scan stops.
                    // For example, children [Checked, Unchecked] give false/true and then
                    // false/false, and the loop breaks. A parent with no children comes out
                    // Checked.
                    if (!allChildNodeChecked && !allChildNodeUnchecked)
                    {
                        break;
                    }
                }
            }
            else
            {
                TreeNodeCollection Nodes = parentTreeNode.Nodes;
                int size = Nodes.Count;
                for (int count = 0; count < size; count++)
                {
                    GarneVio.Client.Shared.Common.CheckBoxStates tem_bln = ((PluginBackupItem)Nodes[count].Tag).CheckBoxState;
                    allChildNodeChecked = allChildNodeChecked && (tem_bln == Client.Shared.Common.CheckBoxStates.Checked);
                    allChildNodeUnchecked = allChildNodeUnchecked && (tem_bln == Client.Shared.Common.CheckBoxStates.Unchecked);
                    if (!allChildNodeChecked && !allChildNodeUnchecked)
                    {
                        break;
                    }
                }
            }

            //when you check all sibling nodes, parent checkbox automatically sets it's state to indeterminite.
            //You should call RemoveResourceToSchedule to remove sibling nodes.
            //because parent node can backup before you remove sibling node.
            if (allChildNodeChecked)
            {
                // Not recursing down keeps the children's states as they are. updateParent true
                // carries the change on to the next ancestor.
                SetExchangeNodeState(parentTreeNode, Client.Shared.Common.CheckBoxStates.Checked, false, false, true);
            }
            else if (allChildNodeUnchecked)
            {
                SetExchangeNodeState(parentTreeNode, Client.Shared.Common.CheckBoxStates.Unchecked, false, false, true);
            }
            else
            {
                SetExchangeNodeState(parentTreeNode, Client.Shared.Common.CheckBoxStates.ChildrenChecked, false, false, true);
            }
            if (parentTreeNode.Parent != null)
            {
                SetExchangeParentTreeNodeStateRecursively(parentTreeNode.Parent);
            }

            // If the re-derived parent is the node shown in folderView, the list is redrawn so it
            // matches.
            PluginBackupItem selectedNode = folderView.SelectedNode.Tag as PluginBackupItem;
            if (selectedNode != null && selectedNode.FullPath == treeNodeParent.FullPath)
            {
                this.DisplayExchangeItems();
            }
        }

        /// <summary>
        /// call this method when item on exchangeTreeView is clicked.
        /// </summary>
        /// <param name="objTreeNode">node that will change it's state(checked or unchecked).</param>
        private void ToggleExchangeTreeNodeState(TreeNode objTreeNode)
        {
            // A click toggles: Unchecked becomes Checked, while Checked and ChildrenChecked both
            // become Unchecked. Unknown is left unchanged.
            PluginBackupItem NodeTag = (PluginBackupItem)objTreeNode.Tag;
            GarneVio.Client.Shared.Common.CheckBoxStates exCheckStateCurrent = NodeTag.CheckBoxState;
            // Redraw is suspended while the whole subtree and its ancestors change. Refresh
            // repaints once after EndUpdate.
            folderView.BeginUpdate();
            switch (exCheckStateCurrent)
            {
                case Client.Shared.Common.CheckBoxStates.Unchecked:
                    this.SetExchangeNodeState(objTreeNode, Client.Shared.Common.CheckBoxStates.Checked, false, true, true);
                    break;
                case Client.Shared.Common.CheckBoxStates.Checked:
                case Client.Shared.Common.CheckBoxStates.ChildrenChecked:
                    this.SetExchangeNodeState(objTreeNode, Client.Shared.Common.CheckBoxStates.Unchecked, false, true, true);
                    break;
            }
            folderView.EndUpdate();
            folderView.Refresh();
        }

        /// <summary>
        /// This method is used by AddExchangefilesView 
        /// when added new item in exchangeSelectedListView,the node state(checkbox)
        /// is taken from its parent level.
        /// </summary>
        /// <param name="node">new created node</param>
        /// <param name="parentState">parent state(CheckBoxState)</param>
        private void AddExchangeListViewItem(TreeNode node, GarneVio.Client.Shared.Common.CheckBoxStates parentState)
        {
            // The list item takes the tree node's text and image. Its Tag is the TreeNode itself,
            // not the backup item, unlike the VSS list items.
            ListViewItem item = new ListViewItem(node.Text);
            item.ImageIndex = node.ImageIndex;
            item.Tag = node;

            filesView.Items.Add(item);
            if (node != null)
            {
                PluginBackupItem PlginBckItem = node.Tag as PluginBackupItem;
                // The check state comes from the parent's state where that is definite, otherwise
                // from the saved schedule.
                this.SetExchangeLvItemState(item, PlginBckItem, parentState);
            }
        }

        /// <summary>
        /// this method is called by AddExchangefilesView method when
        /// adding new item in exchangeSelectedListView.
        /// </summary>
        /// <param name="lvItem">item in exchangeSelectedListView to add.</param>
        /// <param name="item">item associated with lvItem.</param>
        /// <param name="parentState">sets lvItem checkbox state by parent node state(checkbox state).</param>
        private void SetExchangeLvItemState(ListViewItem lvItem, PluginBackupItem item, GarneVio.Client.Shared.Common.CheckBoxStates parentState)
        {
            // Works out the item's check state, shows it as a state image (1 unchecked, 2 checked,
            // 3 partly checked, 4 not backupable) and writes it back to the item.
            GarneVio.Client.Shared.Common.CheckBoxStates checkStateValue = Client.Shared.Common.CheckBoxStates.Unchecked;
            if (item != null && item.IsBackupable)
            {
                //if parent not exists, widely backup all.
                if (parentState == Client.Shared.Common.CheckBoxStates.Checked || parentState == Client.Shared.Common.CheckBoxStates.Unchecked)
                {
                    // A definite parent state is inherited as it is. For example, a checked
                    // storage group shows every store as checked without any schedule lookup.
                    checkStateValue = parentState;
                }
                else
                {
                    // Under a partly checked or Unknown parent, the item's own state is rebuilt
                    // from exchangeStoreResources.
                    if (this.IsExchangeResourceScheduled(item.FullPath))
                    {
                        checkStateValue = Client.Shared.Common.CheckBoxStates.Checked;
                    }
                    else
                    {
                        if (this.IsExchangeResourceChildScheduled(item.FullPath))
                        {
                            checkStateValue = Client.Shared.Common.CheckBoxStates.ChildrenChecked;
                        }
                        else
                        {
                            checkStateValue = Client.Shared.Common.CheckBoxStates.Unchecked;
                        }
                    }
                }

                switch (checkStateValue)
                {
                    case Client.Shared.Common.CheckBoxStates.Checked:
                        {
                            lvItem.StateImageIndex = 2;
                            break;
                        }
                    case Client.Shared.Common.CheckBoxStates.Unchecked:
                        {
                            lvItem.StateImageIndex = 1;
                            break;
                        }
                    case Client.Shared.Common.CheckBoxStates.ChildrenChecked:
                        {
                            lvItem.StateImageIndex = 3;
                            break;
                        }
                    default:
                        {
                            lvItem.StateImageIndex = -1;
                            break;
                        }
                }
            }
            else
            {
                checkStateValue = Client.Shared.Common.CheckBoxStates.Unchecked;
                // Non-backupable items always show image 4 and are stored as Unchecked.
                lvItem.StateImageIndex = 4;
            }

            // The state is saved on the backup item, so the tree and the parent calculations see
            // the same value the list shows.
            item.CheckBoxState = checkStateValue;
        }

        /// <summary>
        /// current exchange selected node's all child nodes are added to exchangeSelectedListView
        /// </summary>
        private void DisplayExchangeItems()
        {
            // Lists the children of the non-VSS node selected in folderView, each using the
            // selected node's state as its parent state.
            this.UpdateListView(Explorer.Enums.ListViews.Exchange);

            filesView.BeginUpdate();
            filesView.Items.Clear();
            try
            {
                Type type = folderView.SelectedNode.Tag.GetType();
                // A storage group's children are read from its ExchStorageGroup tag, because its
                // tree Nodes were moved there when images were set.
                if (type.Equals(typeof(ExchStorageGroup)))
                {
                    ExchStorageGroup exSelectedExplorer = (ExchStorageGroup)folderView.SelectedNode.Tag;
                    foreach (TreeNode node in exSelectedExplorer.ChildNodes)
                    {
                        this.AddExchangeListViewItem(node, ((PluginBackupItem)folderView.SelectedNode.Tag).CheckBoxState);
                    }
                }
                else
                {
                    foreach (TreeNode node in folderView.SelectedNode.Nodes)
                    {
                        this.AddExchangeListViewItem(node, ((PluginBackupItem)folderView.SelectedNode.Tag).CheckBoxState);
                    }
                }
            }
            finally
            {
                filesView.EndUpdate();
            }
        }

        /// <summary>
        /// remove child node in exchangeStoreResources and ad parent node if all sibling nodes are selected.
        /// This method is used recursively.
        /// </summary>
        /// <param name="parentNode">after adding parentNode to exchangeStoreResources, call this method with parentNode's parent.</param>
        /// <param name="resource">parentNode fullpath.</param>
        private void AddExchangeResourceToSchedule(TreeNode parentNode, string resource)
        {
            // Adds a checked node's path to exchangeStoreResources. When all its siblings are now
            // checked, it saves the parent's path instead of the children's, climbing as far as
            // this holds.
            if (parentNode == null)
            {
                return;
            }
            // Non-backupable siblings count as checked, so they never stop a parent from being
            // collapsed.
            bool allChildNodesChecked = true;
            Type type = parentNode.Tag.GetType();
            TreeNodeCollection Nodes;
            if (type.Equals(typeof(ExchStorageGroup)))
            {
                ExchStorageGroup exParent = (ExchStorageGroup)parentNode.Tag;
                Nodes = exParent.ChildNodes;
            }
            else
            {
                Nodes = parentNode.Nodes;
            }
            int size = Nodes.Count;
            for (int i = 0; i < size; i++)
            {
                PluginBackupItem tmpBackupItem = (PluginBackupItem)Nodes[i].Tag;
                // The node being added is skipped, because its own stored state may not be Checked
                // yet.
                if (tmpBackupItem.FullPath != resource)
                {
                    allChildNodesChecked = allChildNodesChecked && (!tmpBackupItem.IsBackupable || tmpBackupItem.CheckBoxState == Client.Shared.Common.CheckBoxStates.Checked);

                    if (!allChildNodesChecked)
                    {
                        break;
                    }
                }
            }
            // The root node (Parent null) is never collapsed, so its children's paths are stored
            // rather than the root's own path.
            if (allChildNodesChecked && parentNode.Parent != null)
            {
                size = this.exchangeStoreResources.Count;
                string fullPath = ((PluginBackupItem)parentNode.Tag).FullPath;
                // Entries are removed from the end backwards, so RemoveAt does not shift indexes
                // that are still to be checked.
                for (int i = size - 1; i > -1; i--)
                {
                    if (IsSameOrBelow((string)this.exchangeStoreResources[i], fullPath))
                    {
                        this.exchangeStoreResources.RemoveAt(i);
                        this.TaskModified = true;
                    }
                }

                // Example: DB2 is already checked and the user checks DB1 under S\\SG1. All
                // children are checked, so every entry at or below "S\\SG1" is removed, and the
                // call repeats with S and "S\\SG1".
                AddExchangeResourceToSchedule(parentNode.Parent, fullPath);
            }
            else
            {
                // Nothing checks for duplicates before adding, so the same path can be appended
                // more than once.
                this.exchangeStoreResources.Add(resource);
                this.TaskModified = true;
            }
        }

        /// <summary>
        /// remove parent nodes that contains exchange node when exchangeTreeView item is unselected.
        /// This method is used recursively.
        /// </summary>
        /// <param name="parentNode">parentNode is selected destination node when wait to be unselected but some of its parent contains it too, this node and its parent node will be removed from exchangeStoreResources list then all sibling node will be added to exchangeStoreResources</param>
        /// <param name="resource">
        /// wait to be unselected resource name.
        /// destination nodes and all its parent nodes will be removed, 
        /// and sibling node will be added rather than total parent node added.
        /// </param>
        private void RemoveExchangeResourceToSchedule(TreeNode parentNode, string resource)
        {
            // Removes an unchecked node from exchangeStoreResources. If only an ancestor is
            // scheduled, that ancestor is removed and the siblings at each level are scheduled one
            // by one.
            if (parentNode == null)
            {
                return;
            }

            // Matches are collected first and removed afterwards, so the list is not changed while
            // it is being scanned.
            ArrayList resourceList = new ArrayList();
            int i;
            for (i = 0; i < exchangeStoreResources.Count; i++)
            {
                if (IsSameOrBelow((string)exchangeStoreResources[i], resource))
                {
                    resourceList.Add(exchangeStoreResources[i]);
                }
            }
            // If the node or anything below it was scheduled, removing those entries is enough,
            // and no ancestor is touched.
            if (resourceList.Count > 0)
            {
                for (i = 0; i < resourceList.Count; i++)
                {
                    exchangeStoreResources.Remove(resourceList[i]);
                }
                this.TaskModified = true;
            }
            else
            {
                // Otherwise the node is covered by an ancestor entry. That entry is removed first,
                // higher up, before the siblings are added here. Example: with "S\\SG1" scheduled,
                // unchecking "S\\SG1\\DB1" removes "S\\SG1" and adds "S\\SG1\\DB2".
                RemoveExchangeResourceToSchedule(parentNode.Parent, ((PluginBackupItem)parentNode.Tag).FullPath);

                // add sibling nodes of the resource node to exchangeStoreResources
                Type type = parentNode.Tag.GetType();
                TreeNodeCollection Nodes;
                if (type.Equals(typeof(ExchStorageGroup)))
                {
                    ExchStorageGroup exParent = (ExchStorageGroup)parentNode.Tag;
                    Nodes = exParent.ChildNodes;
                }
                else
                {
                    Nodes = parentNode.Nodes;
                }
                int size = Nodes.Count;
                for (int j = 0; j < size; j++)
                {
                    string childNodefullPath = ((PluginBackupItem)Nodes[j].Tag).FullPath;
                    // Every sibling is added whatever its state, because all of them were covered
                    // by the removed ancestor entry.
                    if (childNodefullPath != resource)
                    {
                        this.exchangeStoreResources.Add(childNodefullPath);
                    }
                }
                this.TaskModified = true;
            }
        }

        /// <summary>
        /// True when path is parentPath itself or lies below it (starts with parentPath and a backslash).
        /// </summary>
        private static bool IsSameOrBelow(string path, string parentPath)
        {
            // Example: "S\\SG1\\DB1" is below "S\\SG1", and "S\\SG1" equals it, but "S\\SG10" is
            // neither, because the backslash is required.
            return path.StartsWith(parentPath + "\\") || path == parentPath;
        }

        /// <summary>
        /// Disposes the designer components when disposing and then detaches this control's handler
        /// from every observed VSS item.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // This runs for both values of disposing, so items that outlive the control no longer
            // call back into it.
            this.ClearObserveList();
        }
    }
}
