/*
 * Manages the folder-tree side of the DataExplorer control. It fills a TreeView with shell items
 * and plugin backup nodes, refreshes and navigates that tree, keeps a path history, and draws
 * check-box images that show which resources are scheduled. Shell folders are added with a " : "
 * placeholder child so they show an expand button, and the recursive check-box code skips that
 * placeholder. A toggle flows down through the subtree into the two SetTreeNodeState overloads,
 * which store the state on each CShItem and push a state image with TVM_SETITEM.
 * SetParentTreeNodeStateRecursively then recomputes every ancestor from its children. All of this
 * shares folderView, filesView, the scheduled resources list and the CheckBoxState held by each
 * CShItem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Windows.Forms;
using GarneVio.Business;
using GarneVio.Business.Common;
using GarneVio.Business.Scheduler;
using GarneVio.Client.Explorer.Entities;
using GarneVio.Client.Forms.Facade;
using GarneVio.Client.Shared.Common;
using GarneVio.Client.Shared.IO;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Client.Shared.SystemCore.Enums;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Diagnostics;
using GarneVio.Entities.Settings;
using GarneVio.KnownObjects.Framework;
using GarneVio.Logging;
using GarneVio.Plugins;
using GarneVio.Plugins.Common.Implementation;
using GarneVio.Plugins.Common.Interfaces;
using GarneVio.Plugins.ExchangeServer;
using GarneVio.Plugins.ExchangeVss;
using GarneVio.Plugins.HyperV;
using GarneVio.Plugins.MAPI;
using GarneVio.Plugins.SystemState;
using GarneVio.Resources;

namespace GarneVio.Client.Explorer
{
    /// <summary>
    /// Displays optionally Files and Folders and Plugins Backup Data.
    /// </summary>
	public partial class DataExplorer : UserControl
	{		
        /// <summary>
        /// TVIF_STATE | TVIF_HANDLE
        /// </summary>
        private const int TreeViewItemStateAndHandleMask = 0x0018;

        /// <summary>
        /// TVM_SETITEM message
        /// </summary>
        private const int TreeViewSetItemMessage = 0x110D;

        /// <summary>
        /// Refreshes the current Selected Node
        /// </summary>
        public void RefreshSelected()
        {
            // The wait cursor is set before the try so that the finally block puts it back on
            // every exit, including the early returns below.
            Controller.MainForm.Cursor = Cursors.WaitCursor;
            try
            {
                // With nothing selected there is nothing to refresh, and the return still passes
                // through the finally block.
                if (folderView.SelectedNode == null)
                {
                    return;
                }

                object oSelectedNodeTag = folderView.SelectedNode.Tag;

                // Dispatch below compares exact runtime types rather than using is, so a subclass
                // only matches where its BaseType is tested explicitly.
                Type oSelectedNodeTagType = oSelectedNodeTag.GetType();

                // System state backend nodes are left untouched by a refresh.
                if (oSelectedNodeTagType.Equals(typeof (SystemStateBackend)))
                {
                    return;
                }

                // Matches MAPIBaseNode itself or a direct subclass, one level of inheritance only;
                // clearing IsContentsLoaded makes the node's contents load again.
                if (oSelectedNodeTagType.Equals(typeof (MAPIBaseNode)) ||
                    (oSelectedNodeTagType.BaseType != null && oSelectedNodeTagType.BaseType.Equals(typeof (MAPIBaseNode))))
                {
                    ((MAPIBaseNode) oSelectedNodeTag).IsContentsLoaded = false;
                }
                
                else if (oSelectedNodeTagType.Equals(typeof (ESEBackupNodeTree)) ||
                         oSelectedNodeTagType.Equals(typeof (ExchStorageGroup)))
                {
                    // Selection moves to the Exchange ESE root, so the clearing below acts on that
                    // root, while oSelectedNodeTagType still holds the original type and selects
                    // the Exchange branch at the rebuild step.
                    folderView.SelectedNode = exchangeEseRoot;
                }

                else if (oSelectedNodeTagType.Equals(typeof (SqlDbServer)))
                {
                    ((SqlDbServer) oSelectedNodeTag).DbServer.GetDatabases(true);
                }
                
                else if (oSelectedNodeTagType.Equals(typeof (CShItem)))
                {
                    ((CShItem)oSelectedNodeTag).GetDirectories(true, isHomeProfile);
                    ((CShItem)oSelectedNodeTag).GetItems(true, isHomeProfile);
                }
                // Clearing the child nodes collapses the node, so the expanded state is captured
                // here and restored at the end.
                bool expanded = folderView.SelectedNode.IsExpanded;
               
                // Redraw is suspended while the children are rebuilt, then resumed by EndUpdate
                // after the block.
                folderView.BeginUpdate();                        
                {	
                    // Clears the children of the node that is selected now, which for Exchange ESE
                    // items is already the ESE root.
                    folderView.SelectedNode.Nodes.Clear();

                    if (oSelectedNodeTagType.Equals(typeof (ESEBackupNodeTree)) ||
                        oSelectedNodeTagType.Equals(typeof(ExchStorageGroup)))
                    {
                        // Items are reloaded into exchangeEseRoot by ref only when the backend
                        // refresh succeeds. The state passed is Unchecked when
                        // exchangeStoreResources is empty and AccessDenied when it holds any
                        // entries.
                        if (PluginConstants.ExchServBackend.Refresh())
                        {
                            PluginConstants.ExchServBackend.GetBackupItems(ref exchangeEseRoot);
                            SetExchangeImages(exchangeEseRoot);
                            SetExchangeNodeState(exchangeEseRoot,
                                exchangeStoreResources.Count == 0 ? CheckBoxStates.Unchecked : CheckBoxStates.AccessDenied,
                                ForceResourcesRefresh, true, false);
                        }
                    }
                    else if (oSelectedNodeTagType.Equals(typeof (MAPIBaseNode)) ||
                             (oSelectedNodeTagType.BaseType != null && 
                              oSelectedNodeTagType.BaseType.Equals(typeof (MAPIBaseNode))))
                    {
                        // A mailbox node resets its own child collection, while every other MAPI
                        // node gets a MAPIDummyNode added under the selected tree node.
                        if (oSelectedNodeTagType.Equals(typeof (MAPIMailboxNode)))
                        {
                            ((MAPIBaseNode) oSelectedNodeTag).ResetChildCollection();
                        }
                        else
                        {
                            MAPIDummyNode oMAPIDummyNode = new MAPIDummyNode();
                            oMAPIDummyNode.AddNode(folderView.SelectedNode, true);
                        }
                    }

                    else if (oSelectedNodeTagType == typeof (RootPluginNode))
                    {               
                        // The as-cast guards BuildTreeNode against a null node even though the
                        // exact type has already been checked.
                        RootPluginNode node = oSelectedNodeTag as RootPluginNode;
                        if (node != null)
                        {
                            BuildTreeNode(folderView.SelectedNode,
                                          oSelectedNodeTag as RootPluginNode, true);
                        }
                    }
                    else if(oSelectedNodeTagType == typeof(ExchangeVssItem))
                    {
                        // Rebuilds the Exchange VSS subtree under the selected node and records
                        // that node as ExchangeVssRoot.
                        this.BuildExchangeVssNode(folderView.SelectedNode);
                        this.ExchangeVssRoot = folderView.SelectedNode;
                    }
                    else if (oSelectedNodeTagType == typeof(CShItem))
                    {
                        // Shell folders get the same " : " placeholder that MakeNode adds, so the
                        // node keeps its expand button after the clear; its directories and items
                        // were already refreshed above.
                        folderView.SelectedNode.Nodes.Add(new TreeNode(" : "));
                    }                    
                }
                folderView.EndUpdate();

                // The file list is emptied so that it holds no entries from before the refresh.
                filesView.BeginUpdate();
                {					
                    filesView.Items.Clear();					
                }
                filesView.EndUpdate();

                // Setting SelectedNode to the node it already holds raises no selection change, so
                // the node is cleared and then set again to make the selection handling run for
                // the refreshed node.
                TreeNode oTreeNode = folderView.SelectedNode;
                folderView.SelectedNode = null;
                folderView.SelectedNode = oTreeNode;

                // Expands the node again if it was open before its children were cleared.
                if (expanded)
                {
                    folderView.SelectedNode.Expand();
                }
            }
            finally
            {
                // Runs on every path out of the try block, including the early returns.
                Controller.MainForm.Cursor = Cursors.Default;
            }	
        }


        #region Localization
        
        /// <summary>
        /// Localize the screen according to the language circumstances
        /// </summary>
        protected void Localize()
        {
            // The header label and the file-view columns take their text from the resource
            // strings.
            lblSelectFilesAndFolders.Text = ResourceStrings.GetString("SELECT_PLUGIN_FOR_BACKUP");

            ColumnHeaderName.Text = ResourceStrings.GetString("FILEVIEW_NAME_COLUMN");
            ColumnHeaderSize.Text = ResourceStrings.GetString("FILEVIEW_SIZE_COLUMN");
            ColumnHeaderType.Text = ResourceStrings.GetString("FILEVIEW_TYPE_COLUMN");
            ColumnHeaderModifyDate.Text = ResourceStrings.GetString("FILEVIEW_MODIFICATION_DATE_COLUMN");
            ColumnHeaderCreationDate.Text = ResourceStrings.GetString("FILEVIEW_CREATION_DATE_COLUMN");

            // Stored so other code can label the files-and-folders plugin in the current language.
            FilesAndFoldersPluginName = ResourceStrings.GetString("FILES_AND_FOLDERS");

            // The statistics column captions are set as fixed English text rather than being
            // looked up in the resources.
            this.columnItemsTotalCount.Text = "Total Items";
            this.columnStoresCount.Text = "Stores";
            this.columnMailboxesCount.Text = "Mailboxes";
            this.columnPublicFoldersCount.Text = "Public Folders";
            this.columnFoldersCount.Text = "Folders";
            this.columnSubfoldersCount.Text = "Subfolders";
            this.columnMessagesCount.Text = "Messages";
            this.columnAttachmtensCount.Text = "Attachments";
        }

        #endregion

        #region Go To File & Folder

        /// <summary>
        /// Searches for and selects a file based on its name.
        /// </summary>
        /// <param name="fileName"></param>
        private void GoToFile(string fileName)
        {
            // Update is suspended while the list is scanned and resumed at the end.
            filesView.BeginUpdate();

            for (int index = 0; index < filesView.Items.Count; index++)
            {
                ListViewItem item = filesView.Items[index];
                // Uses an exact, case-sensitive text comparison; only the first matching item is
                // scrolled into view and selected.
                if (item.Text == fileName)
                {
                    item.EnsureVisible();
                    item.Selected = true;
                    break;
                }
            }

            // Focus moves to the file list even when no item matched.
            filesView.Focus();
            filesView.EndUpdate();
        }

        #endregion

        /// <summary>
        /// Updates the list of history elements.
        /// </summary>
        /// <param name="folderPath">Path to folder of folderView selected node.</param>
        private void AddPathToHistory(string folderPath)
        {
            // An empty path changes no history; the combo box text just shows the current
            // selection's path from GetSelectedPath.
            if (string.IsNullOrEmpty(folderPath))
            {
                Url.Text = GetSelectedPath();
                return;
            }

            //Remove the old path if it is exist to remove duplicates.
            foreach (var path in Url.Items)
            {
                // Only the first entry that IsSamePath judges equal is removed. The break is
                // required, because removing from Url.Items and then continuing the foreach would
                // make the enumerator throw.
                if (Win32Helper.IsSamePath(path.ToString(), folderPath))
                {
                    Url.Items.Remove(path);
                    break;
                }
            }

            // When moving through the history, browseHistory is left as it is and only the combo
            // list is reordered.
            if (!browsingThroughHistory)
            {
                browseHistory.Insert(0, folderPath);
                BrowseHistoryIndex = 0;

                // Newest entries are kept at index 0 and the list is capped at 20. For example,
                // the 21st insert leaves 21 entries, and RemoveAt(20) drops the oldest one.
                if (browseHistory.Count > 20)
                    browseHistory.RemoveAt(20);
            }

            //Insert the path at the top of list.
            Url.Items.Insert(0, folderPath);
            // Selecting index 0 shows the path that was just inserted in the combo box.
            Url.SelectedIndex = 0;
        }

        /// <summary>		
        /// Drill down to a specific folder. 
        /// Path must be given in fully qualified form
        /// </summary>
        private void DrillToFolder(string folderPath)
        {
            // Controller.BeginUpdate is paired with Controller.EndUpdate in the outer finally
            // block, so the pairing holds even if the drill throws.
            Controller.BeginUpdate();
            bool folderFound = false;
            try
            {
                // This flag is raised for the whole drill and cleared in the outer finally block,
                // so code that reads it can tell a programmatic navigation from a user one.
                processingDrillToFolder = true;

                folderView.BeginUpdate();
                filesView.BeginUpdate();

                if (updateCursors)
                {
                    Controller.MainForm.Cursor = Cursors.WaitCursor;
                }
                try
                {
                    // A trailing backslash is trimmed only when the path is longer than 3
                    // characters. "C:\Data\" becomes "C:\Data", while a drive root such as "C:\"
                    // keeps its backslash; the path is then upper-cased for DrillTree, which
                    // compares against upper-cased node paths, and the search starts from the
                    // children of the currently selected node.
                    if (folderPath.Length > 3 && folderPath.LastIndexOf(@"\") == folderPath.Length - 1)
                    {
                        folderPath = folderPath.Substring(0,folderPath.Length - 1);
                    }

                    // Now drill down to this folder
                    DrillTree(folderView.SelectedNode.Nodes, folderPath.ToUpper(), ref folderFound);
                }
                finally
                {
                    folderView.EndUpdate();
                    filesView.EndUpdate();
                    if (updateCursors)
                    {
                        Controller.MainForm.Cursor = Cursors.Default;
                    }
                }

                // If no node matched, the selection falls back to the Root node.
                if (!folderFound)
                    folderView.SelectedNode = this.Root;
            }
            finally
            {
                processingDrillToFolder = false;

                Controller.EndUpdate();

                // Focus is returned to the tree after every drill, whether or not the folder was
                // found.
                folderView.Focus();
            }
        }

        /// <summary>
        /// Drills the tree recursively until the specified node is found.
        /// </summary>
        /// <param name="treeNodes"></param>
        /// <param name="path"></param>
        /// <param name="folderFound"></param>
        private void DrillTree(TreeNodeCollection treeNodes, string path, ref bool folderFound)
        {
            // Descends depth first, following only one branch per level, and stops at the first
            // sibling that matches exactly or partially; siblings after a partial match are never
            // searched.
            foreach (TreeNode treeNode in treeNodes)
            {
                if (folderFound)
                {
                    return;
                }
                // Every child in the collections searched here must carry a CShItem tag, or this
                // cast throws.
                CShItem item = (CShItem)treeNode.Tag;

                // Start concatenating, as we go down the tree
                string match = item.Path.ToUpper();

                // See if we found the directory we are looking for
                if (path == match)
                {
                    // An exact match selects the node, scrolls it into view and sets the flag that
                    // stops every level of the recursion.
                    this.folderView.SelectedNode = treeNode;
                    treeNode.EnsureVisible();
                    folderFound = true;
                    return;
                }
                // Normalization happens only after the exact comparison, so it affects only the
                // partial match below.
                match = FileSystemHelper.NormalizePath(match);

                // See of this directory matches some part of the path we are looking for
                if (path.IndexOf(match) > -1 || match.StartsWith(@":"))
                {
                    // A partial match occurs when the normalized node path appears anywhere in the
                    // target, or when the node is a virtual shell item whose path starts with ":".
                    // For "C:\DATA\LOGS", the "C:\" node is expanded first, then "C:\DATA", and
                    // then "C:\DATA\LOGS" matches exactly.
                    treeNode.Expand();
                    DrillTree(treeNode.Nodes, path, ref folderFound);
                    return;
                }
            }
        }

        /// <summary>
        /// Clears the tree.
        /// </summary>
        private void ClearTree()
        {
            // All root references are reset together with the nodes, so code that checks them for
            // null sees a fresh tree.
            folderView.Nodes.Clear();
            Root = null;
            exchangeEseRoot = null;
            SqlServersRoot = null;
            SystemStateRoot = null;
            MapiRoot = null;
            ExchangeVssRoot = null;
            ClearObserveList();            
        }

        /// <summary>
        /// Builds the tree.
        /// </summary>
        /// <param name="list"></param>
        /// <param name="baseNode"></param>
        private void BuildTree(ArrayList list, TreeNode baseNode)
        {
            // Sorts the caller's list in place, using the items' own IComparable ordering.
            list.Sort();

            foreach (CShItem cShItem in list)
            {
                // Hidden items are skipped unless ShowHiddenFolders is set, and HideThisFolder
                // then applies the hide list and the ignored-folder filter.
                if (cShItem.IsHidden && !ShowHiddenFolders)
                {
                    
                    continue;
                }
                if (HideThisFolder(cShItem))
                {
                    continue;
                }
                
                // Each node comes with a " : " placeholder child, so its real children can be
                // added later.
                TreeNode newNode = MakeNode(cShItem);
                
                baseNode.Nodes.Add(newNode);

                // If we have hidden "My Computer", which normally is the case, fall one more level
                if (cShItem.DisplayName == CShItem.strMyComputer && cShItem.Path.StartsWith(@":"))
                {
                    // Since My Computer is hidden, we can safely expand this node by one more level
                    newNode.Nodes.Clear();
                    // For the virtual My Computer entry, the placeholder is removed and its
                    // directories are added at once, one level deep, so the drives are visible
                    // without expanding it.
                    BuildTree(cShItem.GetDirectories(false, isHomeProfile), newNode);
                }
            }
        }

        /// <summary>
        /// Checks the specified file system item should be hidden.
        /// </summary>
        /// <param name="cShItem"><see cref="CShItem"/>instance to check.</param>
        /// <returns>True - if the file system is a folder and it should be hidden, or it is a file and it is hidden but it is not
        /// hidding hidden items.</returns>
        private bool HideThisItem(CShItem cShItem)
        {
            // Folders go through HideThisFolder and its ShowHiddenFolders flag. Files are hidden
            // only when they are marked hidden and the client setting ShowHiddenFiles is off.
            return (cShItem.IsFolder && HideThisFolder(cShItem))
                   || (!cShItem.IsFolder && cShItem.IsHidden 
                       && !Singleton<ClientSettingsEngine>.Instance.Settings.ShowHiddenFiles);
        }

        /// <summary>
        /// Check drill down node
        /// </summary>
        /// <param name="cShItem">The ShItem node being checked</param>
        /// <returns>True - this node should not be shown; False - the node should be shown</returns>
        private bool HideThisFolder(CShItem cShItem)
        {
            // A folder is hidden when any of three checks holds: its exact path is a key in
            // foldersToHide, it is hidden while ShowHiddenFolders is off, or it matches an ignored
            // element.
            var hideThis = false;

            // The count test skips the key lookup when the hide list is empty.
            if (foldersToHide.Count > 0)
            {
                if (foldersToHide.IndexOfKey( cShItem.Path ) != -1)
                {
                    hideThis = true;
                }
            }

            if (!ShowHiddenFolders && !hideThis)
            {
                hideThis = cShItem.IsHidden;
            }

            #region filter some folders

            hideThis = hideThis || this.IsIgnoredFolder(cShItem);
            #endregion
            return hideThis;
        }

        /// <summary>
        /// Makes the node.
        /// </summary>
        /// <param name="cShItem"></param>
        /// <returns></returns>
        private TreeNode MakeNode(CShItem cShItem)
        {
            // The first icon index is for the normal state and the second for the selected state,
            // both from the system image list. The " : " child gives the node an expand button
            // before its real children are loaded.
            return new TreeNode(cShItem.DisplayName)
            {
                Tag = cShItem,
                ImageIndex = SystemImageListManager.Instance.GetIconIndex(ref cShItem, false, false, false),
                SelectedImageIndex = SystemImageListManager.Instance.GetIconIndex(ref cShItem, true, false, false),
                Nodes = { new TreeNode(" : ") }
            };
        }

        /// <summary>
        /// Adds the special folders.
        /// </summary>
        /// <param name="baseNode"></param>
        private void AddSpecialFolders(TreeNode baseNode)
        {
            // Favorites is added with its shell display name, and only when its path exists.
            string path = Win32Helper.GetFavorites();
            if (FileSystemHelper.IsPathExist(path))
            {
                this.AddSpecialFolder(baseNode, path, String.Empty);
            }
            
            // The Outlook entry gets a fixed caption and the Outlook icon from the plugin image
            // table, again only when its folder exists.
            if (Win32Helper.MSOutlookExist())
            {
                path = Win32Helper.GetMSOutlookFolder();
                if (FileSystemHelper.IsPathExist(path))
                {
                    this.AddSpecialFolder(baseNode, PluginConstants.OutlookImgIndexes[(int)OutlookImgIndex.Outlook], path, "Microsoft Outlook");
                }
            }
            // On a system reported as Win8, Windows Mail is offered; on any other version, Outlook
            // Express is offered instead. Both use the same image slot.
            if (Win32Helper.GetOSVersion() == OSVersion.Win8)
            {
                if (Win32Helper.MSWindowsMailExist())
                {
                    path = Win32Helper.GetMSWindowsMailFolder();
                    if (FileSystemHelper.IsPathExist(path))
                    {
                        this.AddSpecialFolder(baseNode, PluginConstants.OutlookImgIndexes[(int)OutlookImgIndex.OutlooExpress], path, "Windows Mail");
                    }
                }
            }
            else
            {
                if (Win32Helper.MSOutlookExpressExist())
                {
                    path = Win32Helper.GetMSOutlookExpressFolder();
                    if (FileSystemHelper.IsPathExist(path))
                    {
                        this.AddSpecialFolder(baseNode, PluginConstants.OutlookImgIndexes[(int)OutlookImgIndex.OutlooExpress], path, "Outlook Express");
                    }
                }
            }
        }

        /// <summary>
        /// Adds the special folder.
        /// </summary>
        /// <param name="baseNode"></param>
        /// <param name="path"></param>
        /// <param name="displayName"></param>
        private void AddSpecialFolder(TreeNode baseNode, string path, string displayName)
        {
            // An empty displayName keeps the DisplayName that MakeNode used; otherwise the caption
            // is replaced.
            CShItem cShItem = new CShItem(path);
            TreeNode newNode = MakeNode(cShItem);
            if (!String.IsNullOrEmpty(displayName))
            {
                newNode.Text = displayName;
            }
            baseNode.Nodes.Add(newNode);
        }

        /// <summary>
        /// Adds the special folder.
        /// </summary>
        /// <param name="baseNode"></param>
        /// <param name="iconIndex"></param>
        /// <param name="path"></param>
        /// <param name="displayName"></param>
        private void AddSpecialFolder(TreeNode baseNode, int iconIndex, string path, string displayName)
        {
            // The caption is always replaced here. An iconIndex of -1 or less keeps the system
            // icons, and any other value replaces both the normal and the selected image.
            CShItem cShItem = new CShItem(path);
            TreeNode newNode = MakeNode(cShItem);
            newNode.Text = displayName;

            if (iconIndex > -1)
            {
                newNode.ImageIndex = iconIndex;
                newNode.SelectedImageIndex = iconIndex;
            }
            baseNode.Nodes.Add(newNode);
        }

        /// <summary>
        /// Determines whether [is resource scheduled] [the specified resource].
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <returns>
        /// 	<c>true</c> if [is resource scheduled] [the specified resource]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsResourceScheduled(string resource)
        {
            // Walks from the resource up through its ancestors with Path.GetDirectoryName until it
            // gets null or empty. It returns true if the path or any ancestor exactly equals a
            // scheduled item name; for example, "C:\A\B" checks "C:\A\B", then "C:\A", then "C:\".
            bool retValue = false;
            string path = resource;

            while (!string.IsNullOrEmpty(path))
            {
                foreach (ResourceItem item in resources)
                {
                    // There is no break here, so scanning continues up to the root, and a match
                    // found earlier stays true.
                    if (path == item.Name)
                    {
                        retValue = true;
                    }
                }

                try
                {
                    // If GetDirectoryName throws, for instance on characters that are invalid in a
                    // path, the result is forced to false even if a match was already found.
                    path = Path.GetDirectoryName(path);
                }
                catch (Exception)
                {
                    retValue = false;
                    break;
                }
            }

            return retValue;
        }

        /// <summary>
        /// Determines whether the resource is a child of a scheduled resource
        /// </summary>
        /// <param name="resource">Resource to check for.</param>
        /// <returns>Whether the resource is a child</returns>
        private bool IsResourceChildScheduled(string resource)
        {
            // The separator is appended so that "C:\Data" does not match "C:\Database"; the result
            // is true only when a scheduled item lies strictly below the resource.
            if (!resource.EndsWith("/") && !resource.EndsWith("\\"))
            {
                resource += Path.DirectorySeparatorChar;
            }

            foreach (ResourceItem item in resources)
            {
                if (item.Name.StartsWith(resource))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether [is resource processible] [the specified item].
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>
        /// 	<c>true</c> if [is resource processible] [the specified item]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsResourceProcessible(CShItem item)
        {
            // Only real file system paths qualify: a drive path containing ":\", a path containing
            // "\\", or one starting with "/". Virtual shell paths that start with ":" are
            // excluded. The item must also exist as a file or as a path.
            string path = item.Path;
            bool retValue = false;

            try
            {
                if (!string.IsNullOrEmpty(path))
                {
                    if (path.IndexOf(@":\") > -1 || path.IndexOf(@"\\") > -1 || path.StartsWith("/"))
                    {
                        retValue = !path.StartsWith(@":") &&
                                   (File.Exists(path) || FileSystemHelper.IsPathExist(path));
                    }
                }
            }
            catch
            {
            }

            // An empty path, or any exception during the checks, gives false.
            return retValue;
        }

        /// <summary>
        /// Sets the state of the tree node.
        /// </summary>
        /// <param name="treeNode">The tree node.</param>
        /// <param name="eCheckBoxState">State of the e check box.</param>
        /// <param name="recursive">if set to <c>true</c> [recursive].</param>
        /// <param name="forceUpdate">if set to <c>true</c> [force update].</param>
        private void SetTreeNodeState(TreeNode treeNode, CheckBoxStates eCheckBoxState, bool recursive, bool forceUpdate)
        {
            // The tag must be a CShItem, or the cast below throws; a missing node or tag makes the
            // call do nothing.
            if (treeNode == null || treeNode.Tag == null)
            {
                return;
            }
            CShItem cShItem = (CShItem)treeNode.Tag;

            CheckBoxStates newState;

            // Passing Unknown means the state should be derived: the stored state is reused,
            // unless it is itself Unknown or forceUpdate is set, in which case the schedule
            // decides it.
            if (eCheckBoxState != CheckBoxStates.Unknown)
            {
                newState = eCheckBoxState;
            }
            else
            {
                if (cShItem.CheckBoxState == CheckBoxStates.Unknown || forceUpdate)
                {
                    newState = GetScheduledCheckBoxState(cShItem);
                }
                else
                {
                    newState = cShItem.CheckBoxState;
                }
            }

            // Applies the state to this node alone through the three-argument overload before any
            // children are visited.
            SetTreeNodeState(treeNode, newState, forceUpdate);

            // Checked and Implicit_Checked pass down to every loaded descendant. Any other state
            // makes the children Unknown, so each one derives its own state. For example, a parent
            // set to Unchecked leaves each child with its stored state or its scheduled state.
            if (recursive)
            {
                foreach (TreeNode childNode in treeNode.Nodes)
                {
                    if (newState == CheckBoxStates.Checked || newState == CheckBoxStates.Implicit_Checked)
                    {
                        SetTreeNodeState(childNode, newState, true, forceUpdate);
                    }
                    else
                    {
                        SetTreeNodeState(childNode, CheckBoxStates.Unknown, true, forceUpdate);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the state of the tree node.
        /// </summary>
        /// <param name="treeNode">The tree node.</param>
        /// <param name="eCheckBoxState">State of the e check box.</param>
        /// <param name="forceUpdate">if set to <c>true</c> [force update].</param>
        private void SetTreeNodeState(TreeNode treeNode, CheckBoxStates eCheckBoxState, bool forceUpdate)
        {
            if (treeNode == null || treeNode.Tag == null)
            {
                return;
            }

            bool processible = true;
            // Dispatch uses the full type name, so only these exact types match by name;
            // ExchangeVssItem is tested with is instead.
            string itemType = treeNode.Tag.GetType().ToString();
            // A tag of plain System.Object marks the dummy "..." node, which gets no check image.
            if (itemType == "System.Object") //Checks for DUMMY node "..."
            {
                return;
            }
            
            CShItem cShItem = null;
            
            if (itemType == "GarneVio.Client.Explorer.CShItem")
            {
                cShItem = (CShItem)treeNode.Tag;

                //No need to refresh the SAME state
                if (!forceUpdate && cShItem.CheckBoxState == eCheckBoxState)
                {
                    return;
                }
                // Shell items can be ticked only when IsResourceProcessible accepts their path.
                processible = this.IsResourceProcessible(cShItem);
            }
            else if (itemType == "GarneVio.Plugins.ExchangeServer.ESEBackupNodeTree")
            {
                ESEBackupNodeTree node = (ESEBackupNodeTree)treeNode.Tag;
                // An ESE node can be ticked only when it has no Child.
                if (node.Child != null)
                {
                    processible = false;
                }
                else
                {
                    processible = true;
                }

            }
            else if (treeNode.Tag is ExchangeVssItem)
            {
                // Exchange VSS items take processibility from IsBackupable; any other tag type
                // keeps the default of true.
                processible = ((PluginBackupItem)treeNode.Tag).IsBackupable;
            }

            // The image stays -1 for any state that the switch does not list.
            int image = -1;

            // Maps the requested state to an image, and stores it on CShItem tags only. If an item
            // cannot be processed, Checked becomes Unchecked with a white box, while
            // Implicit_Checked and Indeterminate become AccessDenied with a grey box.
            switch (eCheckBoxState)
            {
                case CheckBoxStates.Unproc_Unchecked:
                    if (cShItem != null)
                    {
                        cShItem.CheckBoxState = CheckBoxStates.Unproc_Unchecked;
                    }
                    image = (int)CBCheckBoxImageIndexes.Disabled;
                    break;
                case CheckBoxStates.Unknown:
                    if (cShItem != null)
                    {
                        cShItem.CheckBoxState = CheckBoxStates.Unknown;
                    }
                    image = (int)CBCheckBoxImageIndexes.None;
                    break;
                case CheckBoxStates.Checked:
                    if (processible)
                    {
                        if (cShItem != null)
                        {
                            cShItem.CheckBoxState = CheckBoxStates.Checked;
                        }
                        image = (int)CBCheckBoxImageIndexes.CheckedBlack;
                    }
                    else
                    {
                        if (cShItem != null)
                        {
                            cShItem.CheckBoxState = CheckBoxStates.Unchecked;
                        }
                        image = (int)CBCheckBoxImageIndexes.UncheckedWhite;
                    }
                    break;
                case CheckBoxStates.Implicit_Checked:
                    if (processible)
                    {
                        if (cShItem != null)
                        {
                            cShItem.CheckBoxState = CheckBoxStates.Implicit_Checked;
                        }
                        image = (int)CBCheckBoxImageIndexes.CheckedGrey;
                    }
                    else
                    {
                        if (cShItem != null)
                        {
                            cShItem.CheckBoxState = CheckBoxStates.AccessDenied;
                        }
                        image = (int)CBCheckBoxImageIndexes.UncheckedGrey;
                    }
                    break;
                case CheckBoxStates.Unchecked:
                    if (cShItem != null)
                    {
                        cShItem.CheckBoxState = CheckBoxStates.Unchecked;
                    }
                    image = (int)CBCheckBoxImageIndexes.UncheckedWhite;
                    break;
                case CheckBoxStates.AccessDenied:
                    if (cShItem != null)
                    {
                        cShItem.CheckBoxState = CheckBoxStates.AccessDenied;
                    }
                    image = (int)CBCheckBoxImageIndexes.UncheckedGrey;
                    break;
                case CheckBoxStates.Indeterminate:
                    if (processible)
                    {
                        if (cShItem != null)
                        {
                            cShItem.CheckBoxState = CheckBoxStates.Indeterminate;
                        }
                        image = (int)CBCheckBoxImageIndexes.Partial;
                    }
                    else
                    {
                        if (cShItem != null)
                        {
                            cShItem.CheckBoxState = CheckBoxStates.AccessDenied;
                        }
                        image = (int)CBCheckBoxImageIndexes.UncheckedGrey;
                    }
                    break;
            }
            // Pushes the chosen image to the native tree item.
            SetTreeViewItem(treeNode, image);
        }

        /// <summary>
        /// The optional converter remaps the image index before it is shifted into the state bits.
        /// </summary>
        private void SetTreeViewItem(TreeNode treeNode, int imageIndex, Func<int, int> converter = null)
        {
            TreeViewItem treeViewItem = new TreeViewItem();
            // A node that is not attached to a TreeView has no native item, so no message is sent.
            if (treeNode.TreeView != null)
            {
                treeViewItem.mask = TreeViewItemStateAndHandleMask;
                treeViewItem.hItem = treeNode.Handle;
                treeViewItem.stateMask = TreeViewItemState.TVIS_STATEIMAGEMASK;
                // The state image index lives in bits 12-15 (TVIS_STATEIMAGEMASK), so multiplying
                // by 4096 shifts it left by 12. For example, index 2 gives 0x2000, and indexes
                // must stay within 0-15 to fit the mask.
                treeViewItem.state = (converter != null ? converter(imageIndex) : imageIndex) * 4096;
                // The message goes to folderView's window, with the mask telling it to use only
                // hItem and the state bits.
                ShellDll.SendMessage(folderView.Handle, TreeViewSetItemMessage, 0, ref treeViewItem);
            }
        }

        /// <summary>
        /// Get the desktop node for the ShellTreeView object
        /// </summary>
        /// <returns></returns>
        private TreeNode GetDesktopNode()
        {
            // Only top-level nodes are searched, for one whose CShItem path equals the desktop
            // path; null is returned if there is none.
            string path = CShItem.GetDeskTop().Path;
            int itemCount = folderView.Nodes.Count;
            for (int index = 0; index < itemCount; index++)
            {
                CShItem cShItem = folderView.Nodes[index].Tag as CShItem;
                if (cShItem != null && cShItem.Path == path)
                {
                    return folderView.Nodes[index];
                }
            }
            return null;
        }

        /// <summary>
        /// Get the My Computer folder node
        /// </summary>
        /// <returns></returns>
        private TreeNode GetMyComputerNode()
        {
            // Requires the desktop node to exist, since deskTop is used without a null check. Its
            // direct children are matched by display name against strMyComputer.
            TreeNode deskTop = GetDesktopNode();
            int itemCount = deskTop.Nodes.Count;
            for (int index = 0; index < itemCount; index++)
            {
                CShItem cShItem = deskTop.Nodes[index].Tag as CShItem;
                if (cShItem != null && cShItem.DisplayName == CShItem.strMyComputer)
                {
                    return deskTop.Nodes[index];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the list of all shortcut folders
        /// </summary>
        /// <returns>A list of shortcut folders</returns>
        private ArrayList GetAllShortcutNodes()
        {
            // An empty list is returned when there is no desktop node.
            var shortcutNodes = new ArrayList();
            TreeNode oDeskTopTreeNode = GetDesktopNode();
            if (oDeskTopTreeNode == null)
            {
                return shortcutNodes;
            }
            int iDeskTopTreeNodesCount = oDeskTopTreeNode.Nodes.Count;
            for (int index = 0; index < iDeskTopTreeNodesCount; index++)
            {
                // Every desktop child must carry a CShItem tag; virtual entries starting with ":"
                // and the My Computer entry are left out.
                CShItem cShItem = (CShItem)oDeskTopTreeNode.Nodes[index].Tag;
                // Just ignore the others, as they are not really needed

                if (cShItem.Path.StartsWith(@":") || cShItem.Path == CShItem.strMyComputer)
                {
                    continue;
                }

                shortcutNodes.Add(oDeskTopTreeNode.Nodes[index]);
            }
            return shortcutNodes;
        }

        /// <summary>
        /// Returns a list of all shortcut folders containing the resource
        /// </summary>
        /// <param name="resource"></param>
        /// <returns>A list of shortcut folders</returns>
        private ArrayList GetResourceShortcutNodes(string resource)
        {
            // An empty or null resource yields an empty list.
            var shortcutNodes = new ArrayList();
            if (string.IsNullOrEmpty(resource))
            {
                return shortcutNodes;
            }

            // Both paths get a trailing backslash, so matches fall only on folder boundaries.
            string resourceFixed = resource;
            if (!resourceFixed.EndsWith("\\"))
            {
                resourceFixed += "\\";
            }
            ArrayList nodes = GetAllShortcutNodes();
            int nodesCount = nodes.Count;
            for (int index = 0; index < nodesCount; index++)
            {
                var cShItem = ((TreeNode)nodes[index]).Tag as CShItem;
                if (cShItem != null)
                {
                    string cShItemPath = cShItem.Path;
                    if (!cShItemPath.EndsWith("\\"))
                    {
                        cShItemPath += "\\";
                    }
                    // Matches when the shortcut equals the resource or when either one is an
                    // ancestor of the other. For resource "D:\Work", both "D:\" and "D:\Work\Src"
                    // match, but "D:\Workshop" does not.
                    if(resourceFixed == cShItemPath || resourceFixed.StartsWith(cShItemPath) || cShItemPath.StartsWith(resourceFixed))
                    {
                        shortcutNodes.Add(nodes[index]);
                    }
                }
            }
            return shortcutNodes;
        }

        /// <summary>
        /// Determines whether the node contains the shortcut directory.
        /// </summary>
        /// <param name="treeNode">The node.</param>
        /// <returns>
        /// 	<c>true</c> if the node contains the specified shortcut; otherwise, <c>false</c>.
        /// </returns>
        private bool IsShortcutNode(TreeNode treeNode)
        {
            if (treeNode == null)
            {
                return false;
            }

            // The node and its ancestors must carry CShItem tags.
            CShItem cShItem = (CShItem)treeNode.Tag;

            string path = cShItem.Path;

            // Virtual shell paths and the desktop itself are never shortcuts.
            if (path.StartsWith(@":"))
            {
                return false;
            }
            string desktop = CShItem.GetDeskTop().Path;

            if (path == desktop)
            {
                return false;
            }
            // Climbs the tree until it reaches the node whose parent is the desktop, then decides
            // on that node.
            if (((CShItem)treeNode.Parent.Tag).Path != desktop)
            {
                return IsShortcutNode(treeNode.Parent);
            }

            // Split always returns at least one element, so a non-virtual direct child of the
            // desktop gives true.
            return path.Split(@"\".ToCharArray()).Length > 0;
        }

        /// <summary>
        /// Toggles the state of the tree node between selected and incremental selection.
        /// A partially selected node becomes selected.
        /// </summary>
        /// <param name="treeNode">The tree node.</param>
        private void ToggleTreeNodeState(TreeNode treeNode)
        {
            // Checked becomes Implicit_Checked, and Implicit_Checked or Indeterminate become
            // Checked; any other state leaves the tree unchanged.
            CShItem cItem = (CShItem)treeNode.Tag;

            CheckBoxStates checkBoxState = cItem.CheckBoxState;

            folderView.BeginUpdate();

            switch (checkBoxState)
            {
                case CheckBoxStates.Checked:
                    // The new state is pushed through the subtree first, and then every ancestor
                    // is recomputed, with the My Computer exception turned on.
                    SetTreeNodeAndChildrenStateRecursively(cItem, treeNode, CheckBoxStates.Implicit_Checked);
                    SetParentTreeNodeStateRecursively(treeNode.Parent, true);
                    break;
                case CheckBoxStates.Implicit_Checked:
                    SetTreeNodeAndChildrenStateRecursively(cItem, treeNode, CheckBoxStates.Checked);
                    SetParentTreeNodeStateRecursively(treeNode.Parent, true);
                    break;
                case CheckBoxStates.Indeterminate:
                    SetTreeNodeAndChildrenStateRecursively(cItem, treeNode, CheckBoxStates.Checked);
                    SetParentTreeNodeStateRecursively(treeNode.Parent, true);
                    break;
                default:
                    break;
            }
            folderView.EndUpdate();
            // Refresh forces a repaint after EndUpdate so the new state images appear.
            folderView.Refresh();
        }

        /// <summary>
        /// Sets the state of the tree node and all it's children recursively.
        /// </summary>
        /// <param name="cShItem">The item to handle.</param>
        /// <param name="treeNode">The tree node.</param>		
        /// <param name="checkBoxState">State of the check box.</param>
        private void SetTreeNodeAndChildrenStateRecursively(CShItem cShItem, TreeNode treeNode,
                                                            CheckBoxStates checkBoxState)
        {
            if (treeNode == null)
            {
                return;
            }

            // Sets only this node; forceUpdate is false, so a node already in the requested state
            // is left alone.
            SetTreeNodeState(treeNode, checkBoxState, false, false);

            foreach (TreeNode childNode in treeNode.Nodes)
            {
                // The " : " placeholder has no CShItem tag and is skipped; unloaded folders are
                // not visited as tree nodes.
                if (childNode.Text != " : ")
                {
                    SetTreeNodeAndChildrenStateRecursively((CShItem)childNode.Tag, childNode, checkBoxState);
                }
            }

            // The folder's files have no tree nodes, so their CShItem states are set directly.
            ArrayList childTreeNodes = cShItem.GetItems(false, this.isHomeProfile);
            for (int index = 0; index < childTreeNodes.Count; index++)
            {
                ((CShItem) childTreeNodes[index]).CheckBoxState = checkBoxState;
            }
            
            // Requires folderView to have a selected node. When this folder is the one shown, the
            // file list is updated to match.
            CShItem selCShItem = folderView.SelectedNode.Tag as CShItem;
            if (selCShItem != null && selCShItem.Path == cShItem.Path)
            {
                UpdateChildItemsState();
            }
        }

        private bool IsIgnoredFolder(CShItem item)
        {
            var result = false;
            // A folder is ignored when its path contains any of the excluded elements as a
            // substring; the first hit ends the scan.
            foreach (string element in this.excludeElementsUids)
            {
                if (item.Path.Contains(element))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Sets the state of the parent tree node based on the state of all it's children recursively.
        /// </summary>
        /// <param name="parentTreeNode">Parent nodeTree</param>
        /// <param name="checkForMyComputer">if set to <c>true</c> [check for my computer].</param>
        private void SetParentTreeNodeStateRecursively(TreeNode parentTreeNode, bool checkForMyComputer)
        {
            if (parentTreeNode == null)
            {
                return;
            }
            CShItem parentCShItem = (CShItem)parentTreeNode.Tag;
          
            bool allChildNodesChecked = true;
            bool someChildNodesChecked = true;

            if(parentCShItem == null)
            {
                return;
            }
            // Children are read from the CShItem rather than from the tree nodes, so folders and
            // files that are not loaded in the tree also count.
            var childTreeNodes = new ArrayList();
            childTreeNodes.AddRange(parentCShItem.GetDirectories(false, this.isHomeProfile));
            childTreeNodes.AddRange(parentCShItem.GetItems(false, isHomeProfile));

            // Requires the desktop and My Computer nodes to exist, since the result is used
            // without null checks.
            CShItem cShMyComputerItem = (CShItem)GetMyComputerNode().Tag;
            int childTreeNodesCount = childTreeNodes.Count;
            for (int index = 0; index < childTreeNodesCount; ++index)
            {
                // Children that HideThisItem would hide have no say in the parent's state.
                if (HideThisItem((CShItem) childTreeNodes[index]))
                {
                    continue;
                }
                CheckBoxStates childNodeState = ((CShItem) childTreeNodes[index]).CheckBoxState;

                if (childNodeState == CheckBoxStates.Unknown)
                {
                    // A child that has never been set takes its state from the schedule.
                    childNodeState = GetScheduledCheckBoxState((CShItem) childTreeNodes[index]);
                }

                // Unchecked and AccessDenied children are ignored, except the My Computer item
                // when checkForMyComputer is set. If no child is considered, both flags stay true
                // and the parent becomes Implicit_Checked.
                if ((childNodeState != CheckBoxStates.AccessDenied && childNodeState != CheckBoxStates.Unchecked) ||
                    (checkForMyComputer && ((CShItem) childTreeNodes[index]).Path == cShMyComputerItem.Path))
                {
                    // allChildNodesChecked stays true only while every considered child is
                    // Implicit_Checked. someChildNodesChecked stays true only while each one is
                    // Checked or Unchecked. For children that are Implicit_Checked and then
                    // Checked, both flags are false after the second child, so the parent becomes
                    // Indeterminate.
                    allChildNodesChecked = allChildNodesChecked && (childNodeState == CheckBoxStates.Implicit_Checked);
                    someChildNodesChecked = someChildNodesChecked && (childNodeState == CheckBoxStates.Checked || childNodeState == CheckBoxStates.Unchecked);
                    if (!allChildNodesChecked && !someChildNodesChecked)
                    {
                        break;//no need to check each item  - we know that partial or nothing
                    }
                }
            }
            if (allChildNodesChecked) //If all the child nodes are checked the parent node will be too
            {
                SetTreeNodeState(parentTreeNode, CheckBoxStates.Implicit_Checked, false, false);
            }
            else if (someChildNodesChecked)
            {
                SetTreeNodeState(parentTreeNode, CheckBoxStates.Checked, false, false);
            }
            else //If only some of the child nodes are checked the parent node will only be partially checked
            {
                SetTreeNodeState(parentTreeNode, CheckBoxStates.Indeterminate, false, false);
            }

            if (parentTreeNode.Parent != null)
            {
                // Ancestors are recomputed up to the top of the tree before the file-list check
                // below.
                SetParentTreeNodeStateRecursively(parentTreeNode.Parent, checkForMyComputer);
            }

            // Requires folderView to have a selected node. When this parent is the folder on
            // display, the file list is updated.
            CShItem selCShItem = folderView.SelectedNode.Tag as CShItem;
            if (selCShItem != null && selCShItem.Path == parentCShItem.Path)
            {
                UpdateChildItemsState();
            }
        }
	}
}
