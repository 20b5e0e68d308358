/*
 * Handles the MAPI side of the explorer: checkbox states in the mailbox tree, saved resources
 * mapped back onto that tree, and the list view columns and rows, plus removal of SQL Server
 * database entries from the schedule. A click goes through ToggleMapiTreeNodeState into
 * SetMapiNodeState, which adjusts the requested state to the node's IsBackupable flag, writes it,
 * and then spreads it through UpdateSiblingMapiNodes, UpdateParentMapiNode and
 * UpdateChildMapiNodes. Those methods call SetMapiNodeState again with flags that limit which way
 * the change travels. MapMapiResourcesToNodes matches saved elements to nodes by ID path and
 * reuses the same state logic. Shared state includes sqlServerResources, mapiResources,
 * TaskModified, currentListView and previousNodeType.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using GarneVio.Business.Common;
using GarneVio.Business.ResourceModel;
using GarneVio.Client.Shared.Common;
using GarneVio.KnownObjects;
using GarneVio.Logging;
using SQLServerDatabase = GarneVio.Plugins.SQLServer.SQLServerDatabase;
using GarneVio.Client.Explorer.Entities;
using GarneVio.Client.Explorer.Enums;
using GarneVio.Plugins.Enums;
using GarneVio.Plugins.MAPI;

namespace GarneVio.Client.Explorer
{
    public partial class DataExplorer : UserControl
    {
        /// <summary>
        /// A null parentNode means resource is a whole server, so every entry under it is dropped.
        /// Otherwise the server's other databases decide the outcome, and non-backupable ones never
        /// count. If all of them are checked, the server's entries are replaced by one entry per
        /// remaining database and the server shows Indeterminate. If none are checked, or there are
        /// no other backupable databases, the server's entries go and it shows Unchecked. In a
        /// mixed case only resource itself is removed. Example: A, B and C are checked and B is
        /// unchecked, so the entries become A and C and the server shows Indeterminate.
        /// </summary>
        private void RemoveSqlResourceToSchedule(TreeNode parentNode, string resource)
        {
            #region If the node marked as not selected is a SQL Server, remove all resources related to it. 

            if (parentNode == null)
            {
                DeleteAllSqlResourcesRelatedToSqlServer(resource);

                TaskModified = true;

                return;
            }

            #endregion

            #region If all instances are unselected, remove resources related to its parent and set checkbox to unchecked. Otherwise, only remove the specific resource 

            bool isSelected = true;
            bool isUnselected = true;

            // Tag must be a SqlDbServer; any other tag type makes this cast throw.
            ArrayList instances = ((SqlDbServer) parentNode.Tag).DbServer.Databases;

            for (int i = 0, count = instances.Count; i < count; i++)
            {
                SQLServerDatabase instance = (SQLServerDatabase)instances[i];

                if (instance.FullPath != resource)
                {
                    // isSelected stays true only while every other backupable database is Checked,
                    // and isUnselected only while every one is Unchecked.
                    isSelected =   isSelected   && ( !instance.IsBackupable || instance.CheckBoxState == CheckBoxStates.Checked );
                    isUnselected = isUnselected && ( !instance.IsBackupable || instance.CheckBoxState == CheckBoxStates.Unchecked );

                    // Once both flags are false the mix is known, and no later database can change
                    // the outcome.
                    if (!isSelected && !isUnselected)
                        break;
                }
            }

            // Both flags stay true when resource is the only backupable database, so that case
            // falls through to the isUnselected branch.
            if (isSelected && !isUnselected)
            {
                DeleteAllSqlResourcesRelatedToSqlServer(resource);

                // The server's entries were all removed just above, so each database that is still
                // selected has to be added back on its own.
                foreach (SQLServerDatabase instance in instances)
                    if (instance.IsBackupable && instance.FullPath != resource)
                        sqlServerResources.Add(instance.FullPath);

                TaskModified = true;

                folderView.BeginUpdate();
                // The false argument is passed with the state. BeginUpdate and EndUpdate batch the
                // tree redraw.
                SetSqlNodeState(parentNode, CheckBoxStates.Indeterminate, false);
                folderView.EndUpdate();
            }
            else if (isUnselected)
            {
                DeleteAllSqlResourcesRelatedToSqlServer(resource);

                TaskModified = true;

                folderView.BeginUpdate();
                SetSqlNodeState(parentNode, CheckBoxStates.Unchecked, false);
                folderView.EndUpdate();
            }
            else
            {
                sqlServerResources.Remove(resource);

                TaskModified = true;
            }

            #endregion
        }
        
        /// <summary>
        /// Cuts the path down to its first three backslash-separated segments and removes every
        /// sqlServerResources entry that IsSameOrBelow matches against that prefix. Example:
        /// "a\b\c\d" becomes "a\b\c". A path with fewer than three segments makes the indexing
        /// throw.
        /// </summary>
        private void DeleteAllSqlResourcesRelatedToSqlServer(string resource)
        {
            string[] cleanPath = resource.Split('\\');
            string cleanResource = cleanPath[0] + "\\"+ cleanPath[1] + "\\" + cleanPath[2];

            // Walking backwards keeps RemoveAt from shifting entries that have not been checked
            // yet.
            for (int i = sqlServerResources.Count - 1; i >= 0; i--)
                if (IsSameOrBelow(sqlServerResources[i].ToString(), cleanResource))
                    sqlServerResources.RemoveAt(i);
        }

        /// <summary>
        /// Creates the count columns as left-aligned, 100-pixel headers with no text set here.
        /// BuildListViewHeaders adds these fields to filesView, so they must exist before it runs.
        /// </summary>
        private void CreateMapiColumnHeaders()
        {
           
                columnItemsTotalCount = new ColumnHeader
                {
                    TextAlign = HorizontalAlignment.Left,
                    Width = 100
                };

                columnStoresCount = new ColumnHeader
                {
                    TextAlign = HorizontalAlignment.Left,
                    Width = 100
                };

                columnMailboxesCount = new ColumnHeader
                {
                    TextAlign = HorizontalAlignment.Left,
                    Width = 100
                };

                columnPublicFoldersCount = new ColumnHeader
                {
                    TextAlign = HorizontalAlignment.Left,
                    Width = 100
                };

                columnFoldersCount = new ColumnHeader
                {
                    TextAlign = HorizontalAlignment.Left,
                    Width = 100
                };

                columnSubfoldersCount = new ColumnHeader
                {
                    TextAlign = HorizontalAlignment.Left,
                    Width = 100
                };

                columnMessagesCount = new ColumnHeader
                {
                    TextAlign = HorizontalAlignment.Left,
                    Width = 100
                };

                columnAttachmtensCount = new ColumnHeader
                {
                    TextAlign = HorizontalAlignment.Left,
                    Width = 100
                };
        }

        #region Set Tree Nodes Images & States


        /// <summary>
        /// Sets icons depth-first over TreeNode.Nodes only. Children held only in a model
        /// ChildCollection are not visited here.
        /// </summary>
        private void SetMapiImages(TreeNode node)
        {
            SetMapiNodeImage(node);

            foreach (TreeNode childNode in node.Nodes)
                SetMapiImages(childNode);
        }

        /// <summary>
        /// Looks the node's ImageIndex up in PluginConstants.MAPIImgIndexes to get the tree image
        /// index. Mapi_Root keeps whatever image it already has, and any type not listed throws.
        /// </summary>
        private void SetMapiNodeImage(TreeNode node)
        {
            MAPIBaseNode mbn = (MAPIBaseNode) node.Tag;

            switch (mbn.Type)
            {
                case PluginBackupItemType.ExchangeServer:
                case PluginBackupItemType.Mapi_Server:
                case PluginBackupItemType.Mapi_MailboxStore:
                case PluginBackupItemType.Mapi_Mailbox:
                case PluginBackupItemType.Mapi_PublicFolderStore:
                case PluginBackupItemType.Mapi_PublicFolder:
                case PluginBackupItemType.Mapi_Folder:
                case PluginBackupItemType.Mapi_Message:
                case PluginBackupItemType.Mapi_Attachment:

                    node.ImageIndex = PluginConstants.MAPIImgIndexes[mbn.ImageIndex];

                    break;
                case PluginBackupItemType.Mapi_Root:
                    break;
                default:
                    throw new Exception($"Unhandled MAPIBaseNode.Type: {mbn.Type}");
            }

            // Copying the index means a node keeps the same icon when it is selected.
            node.SelectedImageIndex = node.ImageIndex;
        }

        /// <summary>
        /// Adjusts state to the node first: non-backupable nodes only hold the dirty states, and
        /// backupable nodes only hold the plain ones. The node is redrawn, and its siblings and
        /// parent are updated, only when the adjusted state differs from the stored one, which
        /// stops repeated propagation. Children are updated even when nothing changed, so setting
        /// the same state again still pushes it downward. The include flags let callers block the
        /// direction a change came from.
        /// </summary>
        private void SetMapiNodeState(TreeNode node, CheckBoxStates state, bool includeParent = true, bool includeChildren = true, bool includeSiblings = true)
        {
            MAPIBaseNode mbn = (MAPIBaseNode)node.Tag;

            TreeNode selected;

            // Checked and Indeterminate both become SelectedDirty, and Unchecked becomes
            // UnselectedDirty. Unav reaches the default branch and throws for a non-backupable
            // node.
            if (!mbn.IsBackupable)
            {
                switch (state)
                {
                    case CheckBoxStates.SelectedDirty:
                    case CheckBoxStates.UnselectedDirty:
                        break;
                    case CheckBoxStates.Checked:
                    case CheckBoxStates.Indeterminate:
                        state = CheckBoxStates.SelectedDirty;
                        break;
                    case CheckBoxStates.Unchecked:
                        state = CheckBoxStates.UnselectedDirty;
                        break;
                    default:
                        throw new Exception($"Unhandled PluginBackupItem.CheckBoxState: {state}");
                }
            }
            else
            switch (state)
            {
                case CheckBoxStates.SelectedDirty:
                    state = CheckBoxStates.Checked;
                    break;
                case CheckBoxStates.UnselectedDirty:
                    state = CheckBoxStates.Unchecked;
                    break;
                case CheckBoxStates.Unchecked:
                case CheckBoxStates.Checked:
                case CheckBoxStates.Indeterminate:
                case CheckBoxStates.Unav:
                    break;
                default:
                    throw new Exception($"Unhandled PluginBackupItem.CheckBoxState: {state}");
            }

            if (mbn.CheckBoxState != state)
            {
                SetTreeNodeState(node, state, false);
                
                // The state is stored before siblings and parent are updated because
                // UpdateSiblingMapiNodes and UpdateParentMapiNode read mbn.CheckBoxState to decide
                // what to do.
                mbn.CheckBoxState = state;

                if (includeSiblings)
                    UpdateSiblingMapiNodes(node);
                
                if (includeParent)
                    UpdateParentMapiNode(node);
            }

            if (includeChildren)
                UpdateChildMapiNodes(node);

            // The list view rows are refreshed only when the changed node's TreeParent is the node
            // currently selected in folderView.
            if (folderView.SelectedNode != null)
            {
                selected = mbn.TreeParent;

                if (selected == folderView.SelectedNode)
                    UpdateMapiListViewItemsState();
            }
        }

        /// <summary>
        /// Unchecked and Unav flip to Checked, while Checked, SelectedDirty and Indeterminate flip
        /// to Unchecked. UnselectedDirty reaches the default branch and throws. The whole cascade
        /// runs between BeginUpdate and EndUpdate so the tree redraws once, and then Refresh
        /// repaints it.
        /// </summary>
        private void ToggleMapiTreeNodeState(TreeNode node)
        {
            folderView.BeginUpdate();

            MAPIBaseNode mbn = (MAPIBaseNode)node.Tag;

            CheckBoxStates newState;

            switch (mbn.CheckBoxState)
            {
                case CheckBoxStates.Unchecked:
                case CheckBoxStates.Unav:
                    newState = CheckBoxStates.Checked;
                    break;
                case CheckBoxStates.Checked:
                case CheckBoxStates.SelectedDirty:
                case CheckBoxStates.Indeterminate:
                    newState = CheckBoxStates.Unchecked;
                    break;
                default:
                    throw new Exception($"Unhandled PluginBackupItem.CheckBoxState: {mbn.CheckBoxState}");
            }

            SetMapiNodeState(node, newState);
            
            folderView.EndUpdate();
            folderView.Refresh();
        }

        /// <summary>
        /// Returns true when any sibling still counts as selected. A backupable sibling counts when
        /// it is anything other than Unchecked, and a non-backupable one counts when it is anything
        /// other than UnselectedDirty. An empty collection gives false. TreeParent must not be
        /// null; UpdateParentMapiNode checks for that before calling.
        /// </summary>
        private bool HasDirtySiblings(TreeNode node)
        {
            bool result = false;
            try
            {
                MAPIBaseNode mbn;

                TreeNode parentNode = ((MAPIBaseNode)node.Tag).TreeParent;
                IEnumerable childCollection;

                // Under a mailbox the model's ChildCollection is used instead of the tree's Nodes,
                // so its items may not be attached to folderView.
                if (parentNode.Tag.GetType() == typeof(MAPIMailboxNode))
                {
                    childCollection = ((MAPIBaseNode)parentNode.Tag).ChildCollection;
                }
                else
                {
                    childCollection = parentNode.Nodes;
                }

                foreach (TreeNode childNode in childCollection)
                {
                    mbn = (MAPIBaseNode)childNode.Tag;

                    // The node itself is skipped by comparing handles, and only for items attached
                    // to a TreeView. A detached item is never skipped.
                    if (childNode.TreeView != null && childNode.Handle == node.Handle)
                        continue;

                    if (mbn.IsBackupable)
                    {
                        if (mbn.CheckBoxState != CheckBoxStates.Unchecked)
                        {
                            result = true;
                            break;
                        }
                    }
                    else
                    {
                        if (mbn.CheckBoxState == CheckBoxStates.UnselectedDirty)
                            continue;

                        result = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Runs only when node has become Checked or Indeterminate. Each backupable sibling still
        /// in Unav is then set to Unchecked, which turns an undecided state into an explicit one.
        /// The call returns early when there is no parent or when either child collection of the
        /// parent holds exactly one item.
        /// </summary>
        private void UpdateSiblingMapiNodes(TreeNode node)
        {
            try
            {
                TreeNode parentNode = ((MAPIBaseNode) node.Tag).TreeParent;

                if (parentNode == null)
                    return;

                if (parentNode.Nodes.Count == 1 || ((MAPIBaseNode)parentNode.Tag).ChildCollection.Count == 1)
                    return;

                MAPIBaseNode mapiNode = (MAPIBaseNode) node.Tag;
                CheckBoxStates newState;

                switch (mapiNode.CheckBoxState)
                {
                    case CheckBoxStates.Checked:
                    case CheckBoxStates.Indeterminate:
                        newState = CheckBoxStates.Unchecked;
                        break;
                    case CheckBoxStates.Unchecked:
                    case CheckBoxStates.UnselectedDirty:
                    case CheckBoxStates.SelectedDirty:
                    case CheckBoxStates.Unav:
                        return;
                    default:
                        throw new Exception($"Unhandled PluginBackupItem.CheckBoxState: {mapiNode.CheckBoxState}");
                }

                IEnumerable childCollection;

                if (parentNode.Tag.GetType() == typeof(MAPIMailboxNode))
                {
                    childCollection = ((MAPIBaseNode)parentNode.Tag).ChildCollection;
                }
                else
                {
                    childCollection = parentNode.Nodes;
                }

                foreach (TreeNode childNode in childCollection)
                {
                    MAPIBaseNode childMapiNode = (MAPIBaseNode)childNode.Tag;
                   
                    if ( childNode.TreeView != null && childNode.Handle == node.Handle)
                        continue;

                    if (childMapiNode.IsBackupable && childMapiNode.CheckBoxState == CheckBoxStates.Unav)
                        SetMapiNodeState(childNode, newState, true, false, false);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Pushes node's stored state down to every child except null items and MAPIDummyNode
        /// placeholders. Each child recurses further down, with parent and sibling updates off so
        /// the change cannot bounce back up. Each child adjusts the state itself: for example, a
        /// Checked node makes backupable children Checked and non-backupable children
        /// SelectedDirty.
        /// </summary>
        private void UpdateChildMapiNodes(TreeNode node)
        {
            try
            {
                // Returns only when both the tree Nodes and the model ChildCollection are empty. A
                // non-mailbox node with tree children but an empty ChildCollection still goes on
                // to use Nodes.
                if (node.Nodes.Count == 0 && ((MAPIBaseNode)node.Tag).ChildCollection.Count == 0 )
                    return;

                MAPIBaseNode mbn = (MAPIBaseNode) node.Tag;
                CheckBoxStates state = mbn.CheckBoxState;
                
                IEnumerable childCollection;

                if (node.Tag.GetType() == typeof(MAPIMailboxNode))
                {
                    childCollection = ((MAPIBaseNode) node.Tag).ChildCollection;
                }
                else
                {
                    childCollection = node.Nodes;
                }

                foreach (TreeNode childNode in childCollection)
                   
                    if (childNode != null && childNode.Tag.GetType() != typeof(MAPIDummyNode)) SetMapiNodeState(childNode, state, false, true, false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        
        /// <summary>
        /// Recomputes the parent from this node's stored state and climbs to the root, because each
        /// parent call keeps includeParent true. A selected child makes a backupable parent
        /// Indeterminate and a non-backupable one SelectedDirty. An unchecked child clears the
        /// parent only when HasDirtySiblings finds nothing selected. A child in Unav reaches the
        /// default branch and throws.
        /// </summary>
        private void UpdateParentMapiNode(TreeNode node)
        {
            try
            {
                MAPIBaseNode mbn = (MAPIBaseNode) node.Tag;
                
                if (mbn.TreeParent == null)
                    return;

                MAPIBaseNode parentMbi = (MAPIBaseNode)mbn.TreeParent.Tag;
                
                switch (mbn.CheckBoxState)
                {
                    case CheckBoxStates.Checked:
                    case CheckBoxStates.SelectedDirty:
                    case CheckBoxStates.Indeterminate:
                        CheckBoxStates state = Helper.IIf(parentMbi.IsBackupable, CheckBoxStates.Indeterminate, CheckBoxStates.SelectedDirty);

                        if (parentMbi.CheckBoxState != state)
                        {
                            // A parent that was fully Checked is removed from MAPIResources before
                            // it becomes partial.
                            if (parentMbi.CheckBoxState == CheckBoxStates.Checked)
                                MAPIResources.Remove(mbn.TreeParent);

                            // Siblings are updated only for Indeterminate, so checking a folder
                            // also turns the parent's Unav siblings Unchecked.
                            bool includeSiblings = (state == CheckBoxStates.Indeterminate);

                            SetMapiNodeState(mbn.TreeParent, state, true, false, includeSiblings);
                        }
                        break;
                    case CheckBoxStates.Unchecked:
                    case CheckBoxStates.UnselectedDirty:
                        // For example, when a parent is Checked and its other children are still
                        // Checked, unchecking one child leaves the parent unchanged.
                        if (HasDirtySiblings(node) == false)
                            SetMapiNodeState(mbn.TreeParent, CheckBoxStates.Unchecked, true, false, false);
                        break;
                    default:
                        throw new Exception($"Unhandled PluginBackupItem.CheckBoxState: {mbn.CheckBoxState}");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region Find MAPI Resources & Map Them To Nodes

        /// <summary>
        /// Matches an element to a node by ID alone, with no path comparison.
        /// </summary>
        private bool IsResourceNode(MAPIBaseNode mbn, ELEMENT element)
        {
            return element.ID == mbn.ID;
        }

        
        private void MapMapiResourcesToNodes()
        {            
            // Starts the walk at the MAPI root with missing-resource warnings turned on.
            MapMapiResourcesToNodes(MapiRoot, true);
        }
        
        /// <summary>
        /// Does nothing and returns false when mapiResources is empty or the root node holds an
        /// Error. Every element is walked from node. One that matches nowhere is logged as a
        /// scanning warning, but only when addWarning is set. The result is true if at least one
        /// element matched.
        /// </summary>
        private bool MapMapiResourcesToNodes (TreeNode node, bool addWarning)
        {
            bool result = false;

            if (mapiResources.Count != 0 && ((MAPIRootNode)MapiRoot.Tag).Error == null )
            {
                foreach (ELEMENT element in mapiResources)
                {
                    if (MapMapiResourcePathToNode(node, element) == false)
                    {
                        if (addWarning)
                        {
                            ClientMAPIResource resource = new ClientMAPIResource(element);

                            EventLogWriter.Write(string.Format("Resource could not be found type: '{0}'; path: '{1}'; ", resource.DisplayType, resource.DisplayPath), null, LogAction.ContentExplorer, LogType.Warning, LogStep.Scanning, LogResult.Failed);
                        }
                    }
                    else
                    {
                        result = true;
                    }
                }
            }

            return result;
        }
                
        /// <summary>
        /// ID equality is tested first, so it wins over the prefix tests. Parent means the
        /// element's IDPath starts with this node's FullIDPath, so the node is an ancestor of the
        /// resource. Child means the node's FullIDPath starts with the element's IDPath, so the
        /// node lies inside the resource. Both are plain string-prefix checks using IndexOf, which
        /// is culture-sensitive.
        /// </summary>
        private RelationType GetRelationType(MAPIBaseNode mbn, ELEMENT element)
        {
            RelationType relation = RelationType.None;

            if (element.ID == mbn.ID)
                relation = RelationType.Resource;
            else if (element.IDPath.IndexOf(mbn.FullIDPath) == 0)
                relation = RelationType.Parent;
            else if (mbn.FullIDPath.IndexOf(element.IDPath) == 0)
                relation = RelationType.Child;

            return relation;
        }

        /// <summary>
        /// Descends only along nodes related to the element, and a None relation stops the walk for
        /// that branch. Ancestors become Indeterminate, and the resource and everything under it
        /// become Checked. Example: for a saved folder, the root, server, store and mailbox turn
        /// Indeterminate, the folder turns Checked, and its contents turn Checked.
        /// </summary>
        private bool MapMapiResourcePathToNode(TreeNode node, ELEMENT element)
        {
            bool result = false;
            CheckBoxStates stateToSet = 0;

            if (node != null && node.Tag.GetType() != typeof(MAPIDummyNode))
            {
                MAPIBaseNode mbn = (MAPIBaseNode) node.Tag;
                RelationType relation = GetRelationType(mbn, element);
                
                switch (relation)
                {
                    case RelationType.Resource:
                        stateToSet = CheckBoxStates.Checked;
                        break;
                    case RelationType.Parent:
                        stateToSet = CheckBoxStates.Indeterminate;
                        break;
                    case RelationType.Child:
                        stateToSet = CheckBoxStates.Checked;
                        break;
                    case RelationType.None:
                        break;
                    default:
                        throw new Exception($"Unhandled RelationType: {relation}");
                }

                if (relation != RelationType.None)
                {
                    // For a Child node the ancestors were already set on the way down, so parent
                    // propagation is skipped there.
                    bool includeParent = (relation != RelationType.Child);

                    // Children are not updated through SetMapiNodeState here because the loop
                    // below visits them with the element itself. The return values from that loop
                    // are ignored.
                    SetMapiNodeState(node, stateToSet, includeParent, false);

                    IEnumerable childCollection;

                    if (node.Tag.GetType() == typeof(MAPIMailboxNode))
                    {
                        childCollection = ((MAPIBaseNode)node.Tag).ChildCollection;
                    }
                    else
                    {
                        childCollection = node.Nodes;
                    }

                    foreach (TreeNode childNode in childCollection)
                    {
                        MapMapiResourcePathToNode(childNode, element);                        
                    }

                    result = true;
                }
            }

            return result;
        }

        #endregion

        #region ListView Add Item

        /// <summary>
        /// Slots 0 and 1 are left for the caller to fill with the name and the type, and props
        /// start at index 2. A null prop leaves its slot null. Example: (null, null, 7) gives five
        /// slots, with "7" at index 4.
        /// </summary>
        private string[] MakeListViewItemStringArray(params object[] props)
        {
            string[] result = new string[2 + props.Length];
            int i = 2;
           
            foreach (object t in props)
            {
                if (t != null) result[i] = t.ToString();
                i++;
            }

            return result;
        }
        
        /// <summary>
        /// Builds row values by node type so that each position lines up with the columns
        /// BuildListViewHeaders adds. For example, a public folder store's five values fall under
        /// Size, items total, mailboxes (left blank), public folders and messages, which are the
        /// columns added for a Mapi_Server node. Unmounted stores and non-backupable mailboxes get
        /// only a name and a type. ExchangeServer and unknown types throw.
        /// </summary>
        private void AddMapiListViewItem(TreeNode node, CheckBoxStates state)
        {
            string[] values;
            
            MAPIBaseNode mbn = (MAPIBaseNode) node.Tag;

            switch (mbn.Type)
            {
                case PluginBackupItemType.ExchangeServer:
                    throw new Exception($"Unexpected MAPIBaseNode.Type: {mbn.Type}");
                case PluginBackupItemType.Mapi_Server:
                    MAPIServerNode serverNode = (MAPIServerNode) mbn;
                    values = MakeListViewItemStringArray(serverNode.StoresCount);
                    break;
                case PluginBackupItemType.Mapi_MailboxStore:
                    MAPIMailboxStoreNode mailboxStoreNode = (MAPIMailboxStoreNode)mbn;

                    if (mailboxStoreNode.IsMounted)
                        values = MakeListViewItemStringArray(null, null, mailboxStoreNode.MailboxesCount);
                    else
                        values = MakeListViewItemStringArray();
                    break;
                case PluginBackupItemType.Mapi_Mailbox:
                    MAPIMailboxNode mailboxNode = (MAPIMailboxNode) mbn;
                    
                    if (mailboxNode.IsBackupable)
                        values = MakeListViewItemStringArray(mailboxNode.FormattedSize, mailboxNode.TotalItemsCount, mailboxNode.FoldersCount, mailboxNode.MessagesCount);
                    else
                        values = MakeListViewItemStringArray();
                    break;
                case PluginBackupItemType.Mapi_PublicFolderStore:
                    MAPIPublicFolderStoreNode publicFolderStoreNode = (MAPIPublicFolderStoreNode) mbn;

                    if (publicFolderStoreNode.IsMounted)
                        values = MakeListViewItemStringArray(publicFolderStoreNode.FormattedSize, publicFolderStoreNode.TotalItemsCount, null, publicFolderStoreNode.PublicFoldersCount, publicFolderStoreNode.MessagesCount);
                    else
                        values = MakeListViewItemStringArray();
                    break;
                case PluginBackupItemType.Mapi_PublicFolder:
                    MAPIPublicFolderNode publicFolderNode = (MAPIPublicFolderNode) mbn;
                    values = MakeListViewItemStringArray(publicFolderNode.FormattedSize, publicFolderNode.TotalItemsCount, publicFolderNode.SubfoldersCount, publicFolderNode.MessagesCount);
                    break;
                case PluginBackupItemType.Mapi_Folder:
                    MAPIFolderNode folderNode = (MAPIFolderNode) mbn;
                    values = MakeListViewItemStringArray(folderNode.FormattedSize, folderNode.TotalItemsCount, folderNode.SubfoldersCount, folderNode.MessagesCount);
                    break;
                case PluginBackupItemType.Mapi_Message:
                    MAPIMessageNode messageNode = (MAPIMessageNode) mbn;
                    values = MakeListViewItemStringArray(messageNode.FormattedSize, null, null, null, messageNode.AttachmentsCount);
                    break;
                case PluginBackupItemType.Mapi_Attachment:
                    MAPIAttachmentNode attachmentNode = (MAPIAttachmentNode) mbn;
                    values = MakeListViewItemStringArray(attachmentNode.FormattedSize);
                    break;
                default:
                    throw new Exception($"Unhandled MAPIBaseNode.Type: {mbn.Type}");
            }

            // These two writes fill the slots that MakeListViewItemStringArray reserved.
            values[0] = node.Text;
            values[1] = mbn.DisplayType;

            // UseItemStyleForSubItems is false so the first cell can take the tree node's
            // ForeColor without colouring the rest of the row. Tag links the row back to its tree
            // node.
            ListViewItem item = new ListViewItem(values)
            {
                UseItemStyleForSubItems = false,
                ImageIndex = node.ImageIndex,
                Tag = node
            };

            filesView.Items.Add(item);

            item.SubItems[0].ForeColor = node.ForeColor;

            // The state is written straight to the model, without the adjustment or propagation
            // done in SetMapiNodeState.
            SetMapiListViewItemState(item, state);
            mbn.CheckBoxState = state;
        }

        #endregion

        #region ListView Add Header

        private void AddColumnHeader(ColumnHeader column)
        {
            filesView.Columns.Add(column);
        }

        /// <summary>
        /// When the list is already in MAPI mode and the node type matches previousNodeType, the
        /// call returns at once and keeps the current rows and columns. Otherwise it clears the
        /// rows, removes every column except the first, adds the type column, and then adds columns
        /// for the node type. An attachment or unknown type throws before previousNodeType is
        /// updated.
        /// </summary>
        private void BuildListViewHeaders(TreeNode node)
        {
            MAPIBaseNode mbn = (MAPIBaseNode) node.Tag;

            if (currentListView == ListViews.Mapi)
            {
                if (previousNodeType == mbn.Type)
                    return;
            }
            else
            {
                currentListView = ListViews.Mapi;
            }

            filesView.FullRowSelect = true;
            filesView.Items.Clear();

            // Removing from the end keeps indexes valid, and the loop stops before index 0 so the
            // first column is kept.
            for (int i = filesView.Columns.Count - 1; i > 0; --i)
                filesView.Columns.RemoveAt(i);

            AddColumnHeader(ColumnHeaderType);

            switch (mbn.Type)
            {
                case PluginBackupItemType.Mapi_Attachment:
                    throw new Exception($"Unexpected MAPIBaseNode.Type: {mbn.Type}");
                case PluginBackupItemType.ExchangeServer:
                    AddColumnHeader(columnStoresCount);
                    break;
                case PluginBackupItemType.Mapi_Server:
                    AddColumnHeader(ColumnHeaderSize);
                    AddColumnHeader(columnItemsTotalCount);
                    AddColumnHeader(columnMailboxesCount);
                    AddColumnHeader(columnPublicFoldersCount);
                    AddColumnHeader(columnMessagesCount);
                    break;
                case PluginBackupItemType.Mapi_MailboxStore:
                    AddColumnHeader(ColumnHeaderSize); 
                    AddColumnHeader(columnItemsTotalCount);
                    AddColumnHeader(columnFoldersCount);
                    AddColumnHeader(columnMessagesCount);
                    break;
                case PluginBackupItemType.Mapi_Mailbox:
                case PluginBackupItemType.Mapi_PublicFolderStore:
                case PluginBackupItemType.Mapi_PublicFolder:
                    AddColumnHeader(ColumnHeaderSize);
                    AddColumnHeader(columnItemsTotalCount);
                    AddColumnHeader(columnSubfoldersCount);
                    AddColumnHeader(columnMessagesCount);
                    break;
                case PluginBackupItemType.Mapi_Folder:
                    AddColumnHeader(ColumnHeaderSize);
                    AddColumnHeader(columnItemsTotalCount);
                    AddColumnHeader(columnSubfoldersCount);
                    AddColumnHeader(columnMessagesCount);
                    AddColumnHeader(columnAttachmtensCount);
                    break;
                case PluginBackupItemType.Mapi_Message:
                    AddColumnHeader(ColumnHeaderSize);
                    break;
                default:
                    throw new Exception($"Unhandled MAPIBaseNode.Type: {mbn.Type}");
            }

            // Recording the type here lets the next call with the same type skip the rebuild.
            previousNodeType = mbn.Type;

        }

        #endregion
    }
}
