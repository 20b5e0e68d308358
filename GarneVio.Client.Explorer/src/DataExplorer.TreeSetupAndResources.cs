/*
 * Builds and maintains the backup-selection explorer: a folder tree (folderView) filled from shell
 * items and plugin backends, a detail list (filesView) of the selected node's children, and the
 * resources list that the check boxes reflect. StartUpDirectoryChanged rebuilds the tree and the
 * plugin list from scratch. DisplayItemChildren fills the list, and SetListViewItemState gives
 * each row a check state taken from its folder's state or from the resources list. Checking a row
 * goes through AddListItemFromSchedule into AddResourceToSchedule, and unchecking goes through
 * RemoveResourceToSchedule; both edit resources, set TaskModified, then push the new state into
 * tree nodes and their shortcut copies through UpdateTreeNodeState. DisplayItemChildren and
 * DoLoadLv share loadSyncEvent: DoLoadLv signals it after the icon pass, and DisplayItemChildren
 * waits on it before clearing the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using GarneVio.Business.Common;
using GarneVio.Business.Scheduler;
using GarneVio.Client.Explorer.Entities;
using GarneVio.Client.Explorer.Enums;
using GarneVio.Client.Forms;
using GarneVio.Client.Forms.Common;
using GarneVio.Client.Shared;
using GarneVio.Client.Shared.Common;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Client.WpfForms.SimpleControls;
using GarneVio.KnownObjects;
using GarneVio.Logging;
using GarneVio.Plugins;
using GarneVio.Plugins.Common.Interfaces;
using GarneVio.Plugins.HyperV;
using GarneVio.Plugins.MAPI;
using GarneVio.Plugins.SQLServer;
using GarneVio.Plugins.Systemstate;
using Microsoft.VisualBasic;
using GarneVio.Entities;
using GarneVio.Client.Shared.IO;
using GarneVio.Plugins.ExchangeVss;
using GarneVio.ExchangeVssHelper;
using GarneVio.GarneVioWebService;
using GarneVio.GarneVioWebService.GarneVioServiceReference;

namespace GarneVio.Client.Explorer
{
    public partial class DataExplorer
    {
        #region Tree View initialization


        /// <summary>
        /// Rebuilds the whole folder tree and the plugin list. The file-system root comes first.
        /// Exchange VSS, SQL Server and MAPI roots follow when they are enabled and the profile is
        /// not the home profile. Extra plugin nodes come next, and the plugin combo box is rebound
        /// last. All tree edits happen between BeginUpdate and EndUpdate, and updateCursors stays
        /// false until the end.
        /// </summary>
        void StartUpDirectoryChanged()
        {
            // Clearing first keeps entries from the previous tree out of the rebuilt plugin list.
            BackupPlugins.Clear();
            updateCursors = false;
            // On the home profile, every server plugin root below is skipped: Exchange VSS, SQL
            // and MAPI.
            isHomeProfile = Settings.UserProfile ==
                UserProfileTypes.Home;

            folderView.BeginUpdate();

            ClearTree();
            // The shell item for startupFolder becomes the root node's Tag, which later code casts
            // back to CShItem to read paths and states.
            CShItem tCshRoot = CShItem.GetCShItem((ShellDll.CSIDL)Conversion.Val(startupFolder), isHomeProfile);

            Root = new TreeNode(tCshRoot.DisplayName);
            Root.ImageIndex = SystemImageListManager.Instance.GetIconIndex(ref tCshRoot, false, false, false);
            Root.SelectedImageIndex = Root.ImageIndex;
            Root.Tag = tCshRoot;

            // ForceResourcesRefresh is passed to this enumeration and to the state pass below, and
            // it is reset to false near the end, so it forces only one rebuild.
            ArrayList tCshChilds = tCshRoot.GetDirectories(ForceResourcesRefresh, isHomeProfile);
            ArrayList tmpChilds = new ArrayList();
            foreach (CShItem tmpCsh in tCshChilds)
            {
                if (!HideThisFolder(tmpCsh))
                    tmpChilds.Add(tmpCsh);
            }
            // Only folders that HideThisFolder lets through become children of the root.
            BuildTree(tmpChilds, Root);

            // Special folders are added only when the tree starts at My Computer.
            if (startupFolder == StartupFolder.MyComputer)
            {
                AddSpecialFolders(Root);
            }

            // The file-system plugin entry is registered whatever other plugins are enabled.
            BackupPlugins.Add(new BackupPlugin(FilesAndFoldersPluginName, Root, PluginTaskResourceType.File));

            folderView.Nodes.Add(Root);
            Root.Expand();
            // Check-box states are computed only after the root is attached to the tree and
            // expanded.
            SetTreeNodeState(Root, CheckBoxStates.Unknown, true, ForceResourcesRefresh);

            var osVersion = Win32Helper.GetOSVersion();
            ExchangeVersionHelper exchversion = new ExchangeVersionHelper();


            // The Exchange VSS root is added only when the backend exists and returns a root; the
            // new node is tagged with that root and prepared by BuildExchangeVssNode.
            if (!isHomeProfile && Settings.ActivateExchange && PluginConstants.ExchangeVssBackend != null)
            {
                var exchTreeNode = PluginConstants.ExchangeVssBackend.GetRoot();
                if (exchTreeNode != null)
                {
                    TreeNode tNode = new TreeNode(exchTreeNode.Text);
                    tNode.Tag = exchTreeNode;
                    folderView.Nodes.Add(tNode);
                    BackupPlugins.Add(new BackupPlugin(ExchangePluginName, tNode, PluginTaskResourceType.ExchangeVss));
                    BuildExchangeVssNode(tNode);
                    ExchangeVssRoot = tNode;
                }

            }

            // The SQL group node is tagged with a fresh SqlServerPlugin. Each active server's item
            // tree is attached beneath it and also added to the top level of folderView; the group
            // node itself is not added to folderView.
            if (!isHomeProfile && Settings.ActivateSQL)
            {
                TreeNode tNode = new TreeNode(SqlPluginName);
                tNode.Tag = new SqlServerPlugin();
                bool bSuccessfullyFilled = false;
                foreach (SqlServerPlugin sqlPlugin in PluginConstants.SqlServerPluginList.Values)
                {
                    if (sqlPlugin.SqlServerConfig.Active)
                    {
                        TreeNode tempNode = sqlPlugin.SqlServerBackend.GetBackupItems();
                        if (tempNode != null)
                        {
                            // Setting Name to the node text lets the node be found by key in node
                            // collections.
                            tempNode.Name = tempNode.Text;
                            tNode.Nodes.Add(tempNode);
                            folderView.Nodes.Add(tempNode);
                            SetSqlImages(tempNode);
                            SetSqlNodeState(tempNode, CheckBoxStates.Unknown, ForceResourcesRefresh);
                            bSuccessfullyFilled = true;
                        }
                    }
                }
                // The group is registered and kept as SqlServersRoot only when at least one active
                // server returned a tree; otherwise no SQL entry appears in the plugin list.
                if (bSuccessfullyFilled)
                {
                    BackupPlugins.Add(new BackupPlugin(SqlPluginName, tNode, PluginTaskResourceType.Sql));
                    SqlServersRoot = tNode;
                    SqlServersRoot.Expand();

                }
            }
            if (!isHomeProfile && Settings.ActivateMAPI)
            {
                TreeNode treeNode = PluginConstants.MapiBackend.GetBackupItems();

                // The MAPI root's Tag is cast to MAPIRootNode to read any retrieval error. A
                // failure is logged, but the root is still registered and shown.
                Exception exc = ((MAPIRootNode) treeNode.Tag).Error;
                if (exc != null)
                {
                    EventLogWriter.Write("GetBackupItems for MS Exchange folder level failed",
                        exc, LogAction.BackupTask, LogType.Error, LogStep.Retreiving, LogResult.Failed);
                }
                BackupPlugins.Add(new BackupPlugin(MapiPluginName, treeNode, PluginTaskResourceType.Mapi));

                folderView.Nodes.Add(treeNode);
                SetMapiImages(treeNode);
                MapiRoot = treeNode;
                MapiRoot.Expand();
                MapMapiResourcesToNodes();
            }
            
            // Nodes from Plugins are built straight onto the tree's top level, after the built-in
            // roots.
            BuildTree(Plugins, folderView);

            // The combo box is unbound while Sort runs and then bound to BackupPlugins again, so
            // it builds its items from the list as it stands after sorting.
            cbPlugins.ItemsSource = null;
            Sort();
            cbPlugins.ItemsSource = BackupPlugins;
            SetPluginComboboxState();

            ForceResourcesRefresh = false;
            // Root was added to folderView above, so the node count is at least one here and
            // TopNode is the node that gets selected.
            folderView.SelectedNode = folderView.Nodes.Count > 0 ? folderView.TopNode : Root;
            folderView.EndUpdate();

            updateCursors = true;
        }

        /// <summary>
        /// Resets an Exchange VSS node to a collapsed form with one empty child, which gives the
        /// tree an expand glyph without loading any stores. State image 3 with Indeterminate means
        /// at least one entry of ExchangeVssStores still exists on the backend. Image 4 with
        /// Unproc_Unchecked covers an empty store list or a list whose stores are all gone. These
        /// indices are the same ones SetListViewItemState uses for the same states.
        /// </summary>
        private void BuildExchangeVssNode(TreeNode exchangeVss)
        {
            exchangeVss.Nodes.Clear();
            exchangeVss.Nodes.Add(new TreeNode());
            exchangeVss.ImageIndex = PluginConstants.ExchImgIndexes[0];
            bool GotExchangeVss = false;
            // The loop stops at the first store the backend still reports, so one surviving store
            // is enough for the selected look.
            foreach (var st in ExchangeVssStores)
            {
                if (PluginConstants.ExchangeVssBackend.IsStoreExist(st.Name))
                {
                    GotExchangeVss = true;
                    break;
                }
            }
            if (ExchangeVssStores.Count > 0 && GotExchangeVss != false)
            {
                exchangeVss.StateImageIndex = 3;
                SetTreeNodeState(exchangeVss, CheckBoxStates.Indeterminate, false);
            }
            else
            {
                exchangeVss.StateImageIndex = 4;
                SetTreeNodeState(exchangeVss, CheckBoxStates.Unproc_Unchecked, false);
            }
            exchangeVss.Collapse();
        }

        /// <summary>
        /// Assigns system-image icons to the list rows after they have been added. Rows with no
        /// shell item, or whose item has no parent, are skipped. loadSyncEvent is signalled at the
        /// end, which allows the next DisplayItemChildren call to clear and refill the list.
        /// </summary>
        private void DoLoadLv()
        {
            for (int i = 0; i < filesView.Items.Count; i++)
            {
                ListViewItem lvi = filesView.Items[i];
                if (lvi != null)
                {
                    CShItem csh = (CShItem)lvi.Tag;
                    if ((csh != null) && (csh.Parent != null))
                    {
                        lvi.ImageIndex = SystemImageListManager.Instance.GetIconIndex(ref csh, false, false, false);
                    }
                }
            }

            loadSyncEvent.Set();
        }

        /// <summary>
        /// Works out a check state from the resources list alone. A file-system item whose path
        /// does not start with ':' is Checked when it is scheduled itself. Otherwise it is
        /// Indeterminate when something below it is scheduled. For a virtual item the check goes
        /// two levels down: each file-system child is tested directly, and each virtual child that
        /// is neither under the network place nor hidden has its own file-system children tested.
        /// </summary>
        private CheckBoxStates GetScheduledCheckBoxState(CShItem cItem)
        {
            CheckBoxStates state = CheckBoxStates.Unchecked;
            string cItemPath = cItem.Path;
            // Paths starting with ':' are shell namespace paths, such as the desktop GUID path
            // built further down, and are never matched as scheduled themselves.
            if (cItem.IsFileSystem && !cItemPath.StartsWith(":"))
            {
                if (IsResourceScheduled(cItemPath))
                {
                    state = CheckBoxStates.Checked;
                }
            }
            if (state == CheckBoxStates.Unchecked)
            {
                if( cItem.IsFileSystem)
                {
                    if (IsResourceChildScheduled(cItemPath))
                    {
                        state =CheckBoxStates.Indeterminate;
                    }
                }
                else
                {
                    foreach (CShItem tCsh in cItem.GetDirectories(false, isHomeProfile))
                    {
                        if( tCsh.IsFileSystem) 
                        {
                            if (IsResourceChildScheduled(tCsh.Path))
                            {
                                state = CheckBoxStates.Indeterminate;
                                break;
                            }
                        }
                        else
                        {
                            if (!tCsh.clsPidl.StartsWith(networkPlace.clsPidl) && !HideThisItem(tCsh))
                            {
                                foreach (CShItem tempCsh in tCsh.GetDirectories(false, isHomeProfile))
                                {
                                    if (tempCsh.IsFileSystem && IsResourceChildScheduled(tempCsh.Path))
                                    {
                                        state = CheckBoxStates.Indeterminate;
                                        // This break leaves only the inner loop. The outer loop
                                        // goes on through the remaining children, but the state
                                        // cannot change back from Indeterminate.
                                        break;
                                    }
                                }
                            }
                            
                        }
                    }
                }
            }
            
            return state;
        }

        /// <summary>
        /// Sets a list row's check state and image from its folder's state. When the folder is
        /// fully Checked or Unchecked, that state passes straight to the row. Any other folder
        /// state makes the row look itself up with GetScheduledCheckBoxState. Items that
        /// IsResourceProcessible rejects get the unprocessible images 4 and 5. Example: a row
        /// worked out as Indeterminate for an unprocessible item becomes Unproc_Checked with image
        /// 5, the same as a checked one.
        /// </summary>
        private void SetListViewItemState(CheckBoxStates treeItemState, ListViewItem listItem)
        {
            CShItem cItemInListItem = (CShItem)listItem.Tag;
            CheckBoxStates listItemState;
            if (treeItemState == CheckBoxStates.Unchecked || treeItemState == CheckBoxStates.Checked)
            {
                listItemState = treeItemState;
            }
            else
            {
                listItemState = GetScheduledCheckBoxState(cItemInListItem);
            }

            bool isObjectProcessible = IsResourceProcessible(cItemInListItem);
            // States outside the three handled cases keep image index 0 and are stored unchanged.
            int stateIndex = 0;
            switch (listItemState)
            {
                case CheckBoxStates.Unchecked:
                    if (isObjectProcessible)
                        stateIndex = 1;
                    else
                    {
                        listItemState = CheckBoxStates.Unproc_Unchecked;
                        stateIndex = 4;
                    }
                    break;
                case CheckBoxStates.Checked:
                    if (isObjectProcessible)
                        stateIndex = 2;
                    else
                    {
                        listItemState = CheckBoxStates.Unproc_Checked;
                        stateIndex = 5;
                    }
                    break;
                case CheckBoxStates.Indeterminate:
                    if (isObjectProcessible)
                        stateIndex = 3;
                    else
                    {
                        listItemState = CheckBoxStates.Unproc_Checked;
                        stateIndex = 5;
                    }
                    break;
            }
 
            cItemInListItem.CheckBoxState = listItemState;
            listItem.StateImageIndex = stateIndex;
        }

        /// <summary>
        /// Works out every list row again from the selected tree node's current state, such as
        /// after that node was toggled. Nothing happens when no node is selected.
        /// </summary>
        private void UpdateChildItemsState()
        {
            if (folderView.SelectedNode == null)
                return;
            filesView.BeginUpdate();
            try
            {
                int fileNum = filesView.Items.Count;
                CheckBoxStates treeItemState = ((CShItem)folderView.SelectedNode.Tag).CheckBoxState;
                for (int i = 0; i < fileNum; i++)
                {
                    SetListViewItemState(treeItemState, filesView.Items[i]);
                }
            }
            finally
            {
                filesView.EndUpdate();
            }
        }
        


        /// <summary>
        /// Fills the list with the item's non-folder items followed by its folders, both filtered
        /// by HideThisFolder and then sorted. Each row is also checked against HideThisItem before
        /// it is shown. The Explorer column layout is switched in first, even when item is null; in
        /// that case the list is left as UpdateListView left it.
        /// </summary>
        private void DisplayItemChildren(CShItem item)
        {
            UpdateListView(ListViews.Explorer);

            if (item == null)
                return;

            filesView.BeginUpdate();
            try
            {
                ArrayList childsArray = new ArrayList();
                ArrayList directories = item.GetItems(false, isHomeProfile);
                foreach (CShItem tmpCsh in directories)
                {
                    if (!HideThisFolder(tmpCsh))
                        childsArray.Add(tmpCsh);
                }
                // Add the directories to displayed list
                directories = item.GetDirectories(false, isHomeProfile);
                foreach (CShItem tmpCsh in directories)
                {
                    if (!HideThisFolder(tmpCsh))
                        childsArray.Add(tmpCsh);
                }
                // Sort the items
                if (filesView.View == View.Details)
                    childsArray.Sort(new ItemComparer(sortCriteria, sortDirection));
                else
                    childsArray.Sort(new ItemComparer(SortCriteria.Name, SortDirection.Ascending));

                // Waits on loadSyncEvent before the list is cleared. DoLoadLv signals it at the
                // end of each fill, after the icon pass.
                loadSyncEvent.WaitOne();

                //clear item list
                filesView.Items.Clear();
                ListViewItem lvi;
                foreach (CShItem child in childsArray)
                {
                    if (!HideThisItem(child))
                    {
                        lvi = new ListViewItem(child.DisplayName);



                        // Add subitems
                        if (child.IsFolder)
                            lvi.SubItems.Add(string.Empty);
                        else
                        {
                            // Sizes above 1024 bytes are divided by 1024 and shown in KB. Exactly
                            // 1024 bytes keeps the byte format, because the test is strictly
                            // greater.
                            if (child.Length > 1024)
                                lvi.SubItems.Add(Strings.Format(child.Length / 1024, "#,### KB"));
                            else
                                lvi.SubItems.Add(Strings.Format(child.Length, "##0 Bytes"));
                    }
                
                        lvi.SubItems.Add(child.TypeName);
                        // Disk rows get empty date cells; other rows carry their creation and
                        // last-write times. The cells follow the Explorer columns: name, size,
                        // type, created, modified.
                        lvi.SubItems.Add(child.IsDisk ? string.Empty : child.CreationTime.ToString());
                        lvi.SubItems.Add(child.IsDisk ? string.Empty : child.LastWriteTime.ToString());
                        // Add a pointer to the data structure
                        lvi.Tag = child;

                        // The row state is taken from the folder's state, so the folder item's
                        // CheckBoxState must already be current here.
                        SetListViewItemState(item.CheckBoxState, lvi);
                        filesView.Items.Add(lvi);
                    }
                }
                DoLoadLv();
            }
            finally
            {
                filesView.EndUpdate();
            }
        }

        /// <summary>
        /// Switches the list to the column layout of newView, keeping column 0 and adding the
        /// others again. It returns at once when the view is unchanged, so items are cleared only
        /// on an actual switch.
        /// </summary>
        private void UpdateListView(ListViews newView)
        {
            if (currentListView == newView)
                return;

            // Update the current list
            currentListView = newView;

            filesView.Items.Clear();
            int i;
            // Columns are removed from the end down to index 1, so the indices stay valid during
            // removal and the first column stays in place.
            for (i = filesView.Columns.Count - 1; i > 0; i = i - 1)
            {
                filesView.Columns.RemoveAt(i);
            }

            switch (newView)
            {
                case ListViews.Explorer:
                    filesView.Columns.Add(ColumnHeaderSize);
                    filesView.Columns.Add(ColumnHeaderType);
                    filesView.Columns.Add(ColumnHeaderCreationDate);
                    filesView.Columns.Add(ColumnHeaderModifyDate);
                    break;
                case ListViews.SqlServer:
                    filesView.Columns.Add(ColumnHeaderSize);
                    break;
                case ListViews.Exchange:
                case ListViews.SystemState:
                    break;
                // An unknown view still becomes currentListView but is left with only the first
                // column.
                default:
                    return;
            }
        }

        #endregion

        #region Resource add/remove

        /// <summary>
        /// Removes every resource entry for which Win32Helper.IsSubPath holds, given the entry name
        /// and resource, and reports whether any were removed; TaskModified is set only then. The
        /// loop runs from the last index down, so RemoveAt never shifts an entry that has yet to be
        /// visited.
        /// </summary>
        private bool DirectRemoveFromResources(string resource)
        {
            bool removed = false;
            int resourcesNum = resources.Count;
            for (int i = resourcesNum - 1; i > -1; i--)
            {
                if (Win32Helper.IsSubPath(resources[i].Name, resource))
                {
                    resources.RemoveAt(i);
                    TaskModified = true;
                    removed = true;
                }
            }
            return removed;
        }

        /// <summary>
        /// Tests whether any scheduled entry's name occurs anywhere in resource as plain text,
        /// stopping at the first hit. For example, 'C:\Data\a.txt' is matched by the entry
        /// 'C:\Data'. An empty resources list gives false.
        /// </summary>
        private bool IsResourceChildOfSomeTopLevelResource(string resource)
        {
            bool isChild = false;
            foreach (ResourceItem item in resources)
            {
                isChild = resource.IndexOf(item.Name) >= 0;
                if (isChild)
                    break;
            }
            return isChild;
        }

        /// <summary>
        /// Accepts parentCondidate when it occurs in resource and each of its path segments has the
        /// same length as the segment in the same position of resource. Segments are split on
        /// either kind of slash, with empty parts dropped. Example: 'C:\Data' against 'C:\Data\x'
        /// compares 'C:' with 'C:' and 'Data' with 'Data', so it returns true. Against 'C:\Data2\x'
        /// the second pair differs in length (4 against 5), so it returns false.
        /// </summary>
        private bool IsRealParent(string parentCondidate, string resource) 
        {
            bool isParent = false;
            if (resource.IndexOf(parentCondidate) >= 0 ) 
            {
                char[] slaches = { '\\', '/' };
                string[] mask = parentCondidate.Split(slaches, StringSplitOptions.RemoveEmptyEntries);
                string[] subMask = resource.Split(slaches, StringSplitOptions.RemoveEmptyEntries);
                bool maskIsNotEqual = false;
                for( int i = 0; i < mask.Length; i++ ) 
                {	
                    if(mask[i].Length != subMask[i].Length) 
                    {
                        maskIsNotEqual = true;
                        break;		
                    }
                }
                isParent = !maskIsNotEqual;
            }
            return isParent;
        }

        /// <summary>
        /// Returns the shortest scheduled entry name that both occurs in resource and passes
        /// IsRealParent, or an empty string when none does. On equal lengths the first entry found
        /// is kept. Example: with the entries 'C:\A' and 'C:\A\B', the resource 'C:\A\B\c.txt'
        /// gives 'C:\A'.
        /// </summary>
        private string GetParentResourceForCurrentResourse(string resource) 
        {
            string parentResource = string.Empty;
            int length = int.MaxValue;
            foreach (ResourceItem item in resources) 
            {
                if (resource.IndexOf(item.Name) >= 0 && item.Name.Length < length && IsRealParent(item.Name , resource)) 
                {
                    parentResource = item.Name;
                    length = item.Name.Length;
                }		
            }
            return parentResource;
        }

        /// <summary>
        /// Returns the part of path that follows root, cutting off as many characters as the
        /// normalized root has. Path is therefore expected to start with root once both are
        /// normalized. Example: root 'C:\A' and path 'C:\A\B\c.txt' leave '\B\c.txt' when
        /// normalization keeps them as written.
        /// </summary>
        private string GetAddons(string root, string path) 
        {
            root = FileSystemHelper.NormalizePath(root);
            path = FileSystemHelper.NormalizePath(path);
            return path.Remove(0, root.Length);
        }


        /// <summary>
        /// Unschedules itemToDelete when the scheduled folder parentFolder covers it, by replacing
        /// each folder on the way down with its direct children. Example: parentFolder 'C:\A' and
        /// item 'C:\A\B\c.txt' give the segments 'B' and 'c.txt'. Step one removes the entries
        /// matched for 'C:\A' and adds its children, including 'C:\A\B'. Step two does the same for
        /// 'C:\A\B', which adds 'C:\A\B\c.txt', and the final removal drops that file. Siblings at
        /// every level stay scheduled as entries of their own.
        /// </summary>
        private void RecursivelyDeleteWithAddingChildElements(string parentFolder, string itemToDelete)
        {
            string tempPath = FileSystemHelper.NormalizePath(parentFolder);
            string addons = GetAddons(parentFolder, itemToDelete);
            char[] delimiter = { '/', '\\' };
            string[] folders = addons.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < folders.Length; i++)
            {
                DirectRemoveFromResources(tempPath);
                AddChildsToResources(tempPath);
                // tempPath moves down only after the current level has been split. The last
                // segment is therefore removed outside the loop, without its children being added.
                tempPath = System.IO.Path.Combine(tempPath, folders[i]);
            }
            DirectRemoveFromResources(tempPath);
        }

        /// <summary>
        /// Adds one entry per direct subfolder (as Folder) and one per file (as File) of
        /// folderPath, without checking for entries already present. DirectoryInfo.GetDirectories
        /// and GetFiles throw when the folder does not exist or cannot be read.
        /// </summary>
        private void AddChildsToResources(string folderPath)
        {
            System.IO.DirectoryInfo info = new System.IO.DirectoryInfo(folderPath);
            System.IO.DirectoryInfo[] dirs = info.GetDirectories();
            foreach (System.IO.DirectoryInfo dir in dirs)
            {
                resources.Add(new ResourceItem(dir.FullName, ResourceType.Folder));
            }
            System.IO.FileInfo[] fls = info.GetFiles();
            foreach (System.IO.FileInfo fl in fls)
            {
                resources.Add(new ResourceItem(fl.FullName, ResourceType.File));
            }
        }

        /// <summary>
        /// Unschedules resource in one of two ways. Entries that DirectRemoveFromResources matches
        /// are dropped outright. When none matched but the path lies inside a scheduled entry, that
        /// ancestor is split around it. With checkForDuplicate set, the tree is then brought in
        /// line through the My Computer branch and the shortcut nodes that show the same resource.
        /// Nothing happens when parentNode is null.
        /// </summary>
        private void RemoveResourceToSchedule(TreeNode parentNode, TreeNode objTreeNode, string resource, bool resourceItself, bool checkForDuplicate)
        {
            if (parentNode == null)
                return;

            CShItem oParentNode = (CShItem)parentNode.Tag;
            int resourcesNum = resources.Count;

            bool directlyRemoved = DirectRemoveFromResources(resource);
            if (!directlyRemoved && IsResourceChildOfSomeTopLevelResource(resource))
            {
                string parentFolderForResource = GetParentResourceForCurrentResourse(resource);
                RecursivelyDeleteWithAddingChildElements(parentFolderForResource, resource);
                TaskModified = true;
            }

            if (checkForDuplicate)
            {
                ArrayList tempShortcutNodes = GetResourceShortcutNodes(resource);
                if (tempShortcutNodes.Count > 0)
                {
                    // With several shortcut nodes and a desktop child node present, the My
                    // Computer branch is updated directly. Shortcut nodes whose text matches the
                    // desktop child are left out of the shortcut pass.
                    if (tempShortcutNodes.Count > 1)
                    {                        
                        if (desktopChildNode != null)
                        {
                            UpdateTreeNodeState(GetMyComputerNode(), resource, false, false);

                            int len = tempShortcutNodes.Count;
                            ArrayList tempShortArrList = new ArrayList();
                            
                            for(int i=0; i<len; i++)
                            {
                                if (desktopChildNode.Text != ((TreeNode)tempShortcutNodes[i]).Text)
                                    tempShortArrList.Add(tempShortcutNodes[i]);
                            }

                            UpdateShortcutNodes(tempShortArrList, resource, false);
                        }
                        else
                        {

                            UpdateShortcutNodes(tempShortcutNodes, resource, false);
                        }
                    }
                    else if ((tempShortcutNodes.Count == 1 && objTreeNode != null && !IsShortcutNode(objTreeNode))
                        || (objTreeNode == null && !IsShortcutNode(folderView.SelectedNode)
                            && !this.folderView.SelectedNode.Equals(GetDesktopNode())))
                    {
                        // A single shortcut is updated in shortcut mode in two cases: the toggled
                        // node is not itself a shortcut, or no node was given and the selected
                        // node is neither a shortcut nor the desktop.
                        UpdateShortcutNodes(tempShortcutNodes, resource, false);
                    }
                    else
                    {                        
                        // In every other case the resource is updated through the My Computer
                        // branch instead of its shortcut.
                        UpdateTreeNodeState(GetMyComputerNode(), resource, false, false);
                    }
                }
            }
        }

        /// <summary>
        /// Schedules resource, folding it into its parent when that completes the parent. If every
        /// other child of the parent folder is already Checked and the parent path is not a ':'
        /// namespace path, all entries under the parent are removed and the call repeats one level
        /// up with the parent's path. Otherwise resource is added as a File entry when such a file
        /// exists, and as a Folder entry if not. Example: checking the last unchecked file
        /// 'C:\A\z.txt' removes 'C:\A\x.txt' and 'C:\A\y.txt', then tries to add 'C:\A' in the same
        /// way.
        /// </summary>
        private void AddResourceToSchedule(TreeNode parentNode, TreeNode objTreeNode, string resource)
        {
            CShItem parentCsh = (CShItem)parentNode.Tag;
            bool addParent = true;
            ArrayList childNodes = new ArrayList();
            childNodes.AddRange(parentCsh.GetDirectories(false, isHomeProfile));
            childNodes.AddRange(parentCsh.GetItems(false, isHomeProfile));
            int childNodesNum = childNodes.Count;
            for (int j = 0; j < childNodesNum; j++)
            {
                // The scan stops at the first child that is neither resource itself nor Checked.
                if ((((CShItem)childNodes[j]).Path != resource && ((CShItem)childNodes[j]).CheckBoxState != CheckBoxStates.Checked))
                {
                    addParent = false;
                    break;
                }
            }
            if (addParent && !parentCsh.Path.StartsWith(":"))
            {
                // A trailing backslash is added before the prefix test, so the parent 'C:\A'
                // removes 'C:\A\x.txt' but not 'C:\AB\x.txt'.
                string parentCshPath = parentCsh.Path.EndsWith("\\") ? parentCsh.Path : parentCsh.Path + "\\";
                int resourcesNum = resources.Count;
                for (int i = resourcesNum - 1; i > -1; i--)
                {
                    if (resources[i].Name.StartsWith(parentCshPath))
                    {
                        resources.RemoveAt(i);
                        TaskModified = true;
                    }
                }
                // The recursive call passes parentNode as the toggled node. The shortcut sync
                // below runs once for each level of this recursion.
                AddResourceToSchedule(parentNode.Parent, parentNode, parentCsh.Path);
            }
            else
            {
                ResourceType rt = (System.IO.File.Exists(resource) ? ResourceType.File : ResourceType.Folder);
                resources.Add(new ResourceItem(resource, rt));
                TaskModified = true;
            }

            // The tree is then synced for resource with the same shortcut rules as on removal,
            // except that a single shortcut is updated in shortcut mode only when no desktop child
            // node is set.
            ArrayList tempShortcutNodes = GetResourceShortcutNodes(resource);
            if (tempShortcutNodes.Count > 0)
            {
                if (tempShortcutNodes.Count > 1)
                {
                    if (desktopChildNode != null)
                    {
                        UpdateTreeNodeState(GetMyComputerNode(), resource, true, false);

                        int len = tempShortcutNodes.Count;
                        ArrayList tempShortArrList = new ArrayList();

                        for (int i = 0; i < len; i++)
                        {
                            if (desktopChildNode.Text != ((TreeNode)tempShortcutNodes[i]).Text)
                                tempShortArrList.Add(tempShortcutNodes[i]);
                        }

                        UpdateShortcutNodes(tempShortArrList, resource, true);
                    }
                    else
                    {
                        UpdateShortcutNodes(tempShortcutNodes, resource, true);
                    }
                }
                else if (desktopChildNode == null && ((tempShortcutNodes.Count == 1 && objTreeNode != null && !IsShortcutNode(objTreeNode))
                        || (objTreeNode == null && !IsShortcutNode(folderView.SelectedNode) && !this.folderView.SelectedNode.Equals(GetDesktopNode()))))
                {
                    UpdateShortcutNodes(tempShortcutNodes, resource, true);
                }
                else
                {
                    UpdateTreeNodeState(GetMyComputerNode(), resource, true, false);
                }
            }
        }

        /// <summary>
        /// Runs UpdateTreeNodeState in shortcut mode from each given node, in list order.
        /// </summary>
        private void UpdateShortcutNodes(ArrayList shortcutNodes, string resource, bool addResource)
        {
            int shortcutCount = shortcutNodes.Count;
            for (int i = 0; i < shortcutCount; i++)
            {
                UpdateTreeNodeState((TreeNode)shortcutNodes[i], resource, addResource, true);
            }
        }

        /// <summary>
        /// Walks from treeNode down toward the node for resource and fixes each node's check state
        /// on the way. A node matches when its normalized path equals the resource or, in shortcut
        /// mode, when its own path is scheduled. On a match, adding checks the node's whole
        /// subtree, while removing unchecks it only when the paths are equal. A node that does not
        /// match gets a state of its own, and the walk goes on into the first child whose path,
        /// with a trailing backslash, is a prefix of the resource.
        /// </summary>
        private void UpdateTreeNodeState(TreeNode treeNode, string resource, bool addResource, bool isShortcut)
        {
            string searchedResource = FileSystemHelper.NormalizePath(resource);
            CShItem cItem = (CShItem)treeNode.Tag;
            string checkedNode = FileSystemHelper.NormalizePath(cItem.Path);

            if (searchedResource == checkedNode || (isShortcut && IsResourceScheduled(checkedNode)) )
            {
                if (addResource)
                {
                    SetTreeNodeAndChildrenStateRecursively(cItem, treeNode, CheckBoxStates.Checked);
                    return;
                }
                else if (searchedResource == checkedNode)
                {
                    SetTreeNodeAndChildrenStateRecursively(cItem, treeNode, CheckBoxStates.Unchecked);
                    return;
                }
            }
            else
            {
                // The My Computer node directly under the desktop becomes Indeterminate while any
                // resource is scheduled and Unchecked when the list is empty, whichever resource
                // changed.
                if (cItem.DisplayName == CShItem.strMyComputer && treeNode.Parent != null 
                    && ((CShItem)(treeNode.Parent.Tag)).Path == "::{" + ShellDll.DesktopGUID + "}" )
                {
                    SetTreeNodeState(treeNode, (resources.Count > 0 ? CheckBoxStates.Indeterminate : CheckBoxStates.Unchecked)
                        , false , true);
                }
                else if (addResource)
                {
                    // When adding, a node can only move to Indeterminate; if no child below it is
                    // scheduled, its state stays as it was.
                    if (IsResourceChildScheduled(checkedNode))
                        SetTreeNodeState(treeNode, CheckBoxStates.Indeterminate, false , true);
                }
                else if (IsResourceChildScheduled(cItem.Path)) 
                {
                    SetTreeNodeState(treeNode, CheckBoxStates.Indeterminate, false , true);
                }
                else
                {
                    // On removal with nothing below still scheduled, the node and its whole
                    // subtree are unchecked.
                    SetTreeNodeAndChildrenStateRecursively(cItem, treeNode, CheckBoxStates.Unchecked);
                }
                TreeNodeCollection tempNodes = treeNode.Nodes;
                int childNodeCount = tempNodes.Count;
                for (int i = 0; i < childNodeCount; i++)
                {
                    // Children whose text is " : " are skipped before their Tag is cast to
                    // CShItem.
                    if (tempNodes[i].Text != " : ")
                    {
                        string tempNodePath = ((CShItem)tempNodes[i].Tag).Path;
                        // The trailing backslash keeps a child 'C:\A' from matching a resource
                        // under 'C:\AB'.
                        if (!tempNodePath.EndsWith("\\"))
                            tempNodePath += "\\";
                        if (searchedResource.StartsWith(tempNodePath))
                        {
                            UpdateTreeNodeState(tempNodes[i], resource, addResource, isShortcut);
                            // Only the first matching child is followed, and the return ends the
                            // walk at that branch.
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks a list row and schedules what it stands for, choosing the branch by the type of
        /// the row's Tag. The Tag can be a SQL database, Exchange store metadata, an Exchange VSS
        /// item, a plugin tree node or, in all other cases, a shell item. Each branch sets the
        /// item's state and state image 2 between BeginUpdate and EndUpdate, then updates the
        /// matching tree node or parent states.
        /// </summary>
        private void AddListItemFromSchedule(ListViewItem lvi)
        {
            if (lvi.Tag is SQLServerDatabase)
            {
                SQLServerDatabase sqlDb = (SQLServerDatabase)lvi.Tag;
                AddSqlResourceToSchedule(folderView.SelectedNode, sqlDb.FullPath);

                filesView.BeginUpdate();
                sqlDb.CheckBoxState = CheckBoxStates.Checked;
                lvi.StateImageIndex = 2;
                filesView.EndUpdate();
            }
            else if (lvi.Tag is ExchangeStoreMetadataItem)
            {
                ExchangeStoreMetadataItem emsItem = lvi.Tag as ExchangeStoreMetadataItem;
                filesView.BeginUpdate();
                emsItem.Selected = true;
                lvi.StateImageIndex = 2;
                filesView.EndUpdate();
                // Exchange store rows only change the item's Selected flag; the tree node is then
                // refreshed from that flag through UpdateExchangeVssTreeNode(null).
                UpdateExchangeVssTreeNode(null);
            }
            else if (lvi.Tag is ExchangeVssItem)
            {
                ExchangeVssItem exchItem = lvi.Tag as ExchangeVssItem;
                filesView.BeginUpdate();
                exchItem.CheckBoxState = CheckBoxStates.Checked;
                lvi.StateImageIndex = 2;
                filesView.EndUpdate();
                UpdateExchangeVssTreeNode(null);
            }
            else if (lvi.Tag is TreeNode)
            {
                TreeNode tNode = (TreeNode)lvi.Tag;
                // The Tag's type name is uppercased and searched first for SqlPluginName and then
                // for "EXCH", so the branch taken depends on that name. MAPI nodes are recognised
                // by a type whose direct base type is MAPIBaseNode.
                string tNodeName = tNode.Tag.GetType().ToString().ToUpper();

                if (tNodeName.IndexOf(SqlPluginName) >= 0)
                {
                    AddSqlResourceToSchedule(folderView.SelectedNode, ((PluginBackupItem)((TreeNode)lvi.Tag).Tag).FullPath);

                    filesView.BeginUpdate();
                    ((SQLServerDatabase)tNode.Tag).CheckBoxState = CheckBoxStates.Checked;
                    lvi.StateImageIndex = 2;
                    filesView.EndUpdate();
                }
                else if (tNodeName.IndexOf("EXCH") >= 0)
                {

                    AddExchangeResourceToSchedule(folderView.SelectedNode, ((PluginBackupItem)((TreeNode)lvi.Tag).Tag).FullPath);

                    filesView.BeginUpdate();
                    ((PluginBackupItem)((TreeNode)lvi.Tag).Tag).CheckBoxState = CheckBoxStates.Checked;
                    lvi.StateImageIndex = 2;
                    filesView.EndUpdate();
                    SetExchangeParentTreeNodeStateRecursively(folderView.SelectedNode);
                }
                else if (tNode.Tag.GetType().BaseType == typeof(MAPIBaseNode))
                {
                    AddMapiResourceToSchedule(folderView.SelectedNode, (TreeNode)lvi.Tag);
                    CheckBoxStates checkBoxCurrentState = CheckBoxStates.Checked;
                    filesView.BeginUpdate();
                    SetMapiListViewItemState(lvi, checkBoxCurrentState);
                    filesView.EndUpdate();
                    // The MAPI tree node is set to the same Checked state as its row.
                    SetMapiNodeState((TreeNode)lvi.Tag, checkBoxCurrentState, true, true, true);
                }
            }
            else
            {
                // Any other Tag is taken as a CShItem. An existing file and a path that
                // FileSystemHelper.IsPathExist accepts get different tree updates, and a path that
                // passes neither test is not scheduled.
                CShItem tCshItem = (CShItem)lvi.Tag;
                string resourceToAdd = tCshItem.Path;
                if (System.IO.File.Exists(resourceToAdd))
                {
                    AddResourceToSchedule(folderView.SelectedNode, null, resourceToAdd);

                    filesView.BeginUpdate();
                    tCshItem.CheckBoxState = CheckBoxStates.Checked;
                    lvi.StateImageIndex = 2;
                    filesView.EndUpdate();

                    folderView.BeginUpdate();
                    SetParentTreeNodeStateRecursively(folderView.SelectedNode, true);
                    
                    // When the selected node has no parent, the My Computer branch is also updated
                    // for the file.
                    if (folderView.SelectedNode.Parent == null)
                        UpdateTreeNodeState(GetMyComputerNode(), resourceToAdd, true, false);

                    folderView.EndUpdate();
                }
                else if (FileSystemHelper.IsPathExist(resourceToAdd))
                {
                    AddResourceToSchedule(folderView.SelectedNode, null, resourceToAdd);

                    folderView.BeginUpdate();
                    TreeNodeCollection tempNodes = folderView.SelectedNode.Nodes;
                    int childNodeCount = tempNodes.Count;
                    // The tree child whose Tag equals the shell item gets its whole subtree
                    // checked, and the loop stops at that child. If no child matches, only the
                    // parent states are updated.
                    for (int j = 0; j < childNodeCount; j++)
                    {                                            
                        if(tempNodes[j].Tag.Equals(tCshItem))
                        {
                            SetTreeNodeAndChildrenStateRecursively(tCshItem, tempNodes[j], CheckBoxStates.Checked);
                            break;
                        }
                    }

                    SetParentTreeNodeStateRecursively(folderView.SelectedNode, true);

                    folderView.EndUpdate();
                }
            }
        }
        #endregion
    }
}
