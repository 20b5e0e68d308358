/*
 * Decides which backup plugin the explorer works with, loads that plugin's tree into the folder
 * view, and handles list-view clicks and the refresh button. Sort and SetPluginComboboxState walk
 * the same ordered checks over the resource collections (files, SQL, MAPI, Exchange store,
 * Exchange VSS, system state) and then over plugin roots that are fully or partly selected. A
 * later match overrides an earlier one, so the last matching category decides the plugin. Sort
 * moves that plugin to the front of BackupPlugins, while SetPluginComboboxState selects it in
 * cbPlugins and locks the combo box. Changing the combo selection rebuilds folderView for the new
 * plugin and raises PluginResourceTypeChanged.
 */
namespace GarneVio.Client.Explorer
{
    using GarneVio.Business.Common;
    using GarneVio.Business.Scheduler;
    using GarneVio.Client.Explorer.Entities;
    using GarneVio.Client.Explorer.Enums;
    using GarneVio.Client.Explorer.Resources;
    using GarneVio.Client.Shared.Common;
    using GarneVio.ExchangeVssHelper;
    using GarneVio.Plugins;
    using GarneVio.Plugins.Common.Enums;
    using GarneVio.Plugins.Common.Interfaces;
    using GarneVio.Plugins.Enums;
    using GarneVio.Plugins.MAPI;
    using GarneVio.Plugins.SQLServer;
    using GarneVio.Plugins.Systemstate;
    using GarneVio.Resources;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using WinFormsMessageBox = System.Windows.Forms.MessageBox;

    public partial class DataExplorer : UserControl
    {
        #region Public members

        public  delegate void PathChangedDelegate(string newPath);
        public  delegate void RefreshStatusUpdatedHandler(object sender, bool status);

        /// <summary>
        /// Subscriptions are stored in the pluginResourceTypeChanged field, which
        /// CbPluginsSelectedIndexChanged invokes with the newly chosen plugin's resource type.
        /// </summary>
        public event Action<PluginTaskResourceType> PluginResourceTypeChanged
        {
            add { pluginResourceTypeChanged += value; }
            remove { pluginResourceTypeChanged -= value; }
        }

        #endregion

        #region Private Fields & Properties

        /// <summary>
        /// Created signaled, so a wait on it returns at once until something resets it. Being
        /// static, it is shared by every DataExplorer instance.
        /// </summary>
        private static readonly ManualResetEvent loadSyncEvent = new ManualResetEvent(true);

        #endregion

        #region Private methods

        /// <summary>
        /// Moves the plugin that owns the current selection to index 0 of BackupPlugins. Example:
        /// if both Resources and SqlServerResources are non-empty, the SQL check runs later and
        /// wins, unless a plugin root in Plugins is selected or partial, which overrides both.
        /// </summary>
        private void Sort()
        {
            BackupPlugin backupPlugin = null;
            string pluginName = string.Empty;

            // Each First call throws InvalidOperationException when no plugin has that name, and
            // control jumps straight to the catch. Any checks after the failing one are skipped,
            // and backupPlugin keeps the last value found before the failure.
            try
            {
                if (Resources.Count > 0)
                {
                    pluginName = FilesAndFoldersPluginName;
                    backupPlugin = BackupPlugins.First(plugin => plugin.Name == pluginName);
                }

                if (SqlServerResources.Count > 0)
                {
                    pluginName = SqlPluginName;
                    backupPlugin = BackupPlugins.First(plugin => plugin.Name == pluginName);
                }

                if (MAPIResources.Count > 0)
                {
                    pluginName = MapiPluginName;
                    backupPlugin = BackupPlugins.First(plugin => plugin.Name == pluginName);
                }

                if (ExchangeStoreResources.Count > 0)
                {
                    pluginName = ExchangePluginName;
                    backupPlugin = BackupPlugins.First(plugin => plugin.Name == pluginName);
                }

                if (this.ExchangeVssStores.Count > 0)
                {
                    pluginName = ExchangePluginName;
                    backupPlugin = BackupPlugins.First(plugin => plugin.Name == pluginName);
                }

                // System-state resources look up the plugin named by ExchangePluginName, the same
                // as the two Exchange checks above.
                if (this.SystemStateResources.Count > 0)
                {
                    pluginName = ExchangePluginName;
                    backupPlugin = BackupPlugins.First(plugin => plugin.Name == pluginName);
                }
            }
            catch (InvalidOperationException)
            {
                string message =
                    string.Format(
                        @"{0} options are not enabled. Please check the Options. The data will be removed from the list of resources in case you continue. Do you want to continue?",
                        pluginName);

                DialogResult result = WinFormsMessageBox.Show(
                    message,
                    ResellerResources.Instance.Title,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);

                // Any answer but Yes aborts with ApplicationException for the caller to handle. On
                // Yes, execution falls through to the plugin-context loop with whatever
                // backupPlugin was found so far.
                if (result != DialogResult.Yes)
                {
                    throw new ApplicationException("Plugin is not available exception");
                }
            }

            // This loop is outside the try, so a selected context whose Title matches no
            // BackupPlugin throws InvalidOperationException without the user prompt.
            foreach (IPluginContext pluginContext in Plugins)
            {
                if (pluginContext.RootNode.IsSelected || pluginContext.RootNode.State == PluginNodeState.Partial)
                {
                    backupPlugin = BackupPlugins.First(plugin => plugin.Name == pluginContext.Title);
                }
            }

            // Removing and then inserting at 0 keeps the list free of duplicates. When nothing
            // matched, the order is left unchanged.
            if (backupPlugin != null)
            {
                BackupPlugins.Remove(backupPlugin);
                BackupPlugins.Insert(0, backupPlugin);
            }
        }

        /// <summary>
        /// Uses the same priority as Sort but with FirstOrDefault, so a missing plugin leaves
        /// backupPlugin null instead of throwing. Any non-empty resource collection or selected
        /// plugin root disables the combo box so the user cannot switch plugins mid-selection.
        /// </summary>
        private void SetPluginComboboxState()
        {
            BackupPlugin backupPlugin = null;

            if (this.Resources.Count > 0)
            {
                this.cbPlugins.IsEnabled = false;
                backupPlugin = BackupPlugins.FirstOrDefault(plugin => plugin.Name == FilesAndFoldersPluginName);
            }

            if (SqlServerResources.Count > 0)
            {
                this.cbPlugins.IsEnabled = false;
                backupPlugin = BackupPlugins.FirstOrDefault(plugin => plugin.Name == SqlPluginName);
            }

            if (MAPIResources.Count > 0)
            {
                this.cbPlugins.IsEnabled = false;
                backupPlugin = BackupPlugins.FirstOrDefault(plugin => plugin.Name == MapiPluginName);
            }

            if (ExchangeStoreResources.Count > 0)
            {
                this.cbPlugins.IsEnabled = false;
                backupPlugin = BackupPlugins.FirstOrDefault(plugin => plugin.Name == ExchangePluginName);
            }

            if (this.ExchangeVssStores.Count > 0)
            {
                this.cbPlugins.IsEnabled = false;
                backupPlugin = BackupPlugins.FirstOrDefault(plugin => plugin.Name == ExchangePluginName);
            }

            if (this.SystemStateResources.Count > 0)
            {
                this.cbPlugins.IsEnabled = false;
                backupPlugin = BackupPlugins.FirstOrDefault(plugin => plugin.Name == ExchangePluginName);
            }

            foreach (IPluginContext pluginContext in Plugins)
            {
                if (pluginContext.RootNode.IsSelected || pluginContext.RootNode.State == PluginNodeState.Partial)
                {
                    this.cbPlugins.IsEnabled = false;
                    backupPlugin = BackupPlugins.First(plugin => plugin.Name == pluginContext.Title);
                }
            }

            // Reached when nothing matched or the matched name is absent. In that case the combo
            // is re-enabled even if an earlier step disabled it. Example: no resources, no
            // selected roots and SelectedIndex -1 gives SelectedIndex 0 and an enabled combo.
            if (backupPlugin == null)
            {
                if (BackupPlugins != null && BackupPlugins.Count > 0)
                {
                    if (cbPlugins.SelectedIndex == -1 || cbPlugins.SelectedIndex > BackupPlugins.Count)
                    {
                        this.cbPlugins.SelectedIndex = 0;
                    }

                    this.cbPlugins.IsEnabled = true;
                }
            }
            else
            {
                // Setting SelectedItem may raise SelectedIndexChanged, which rebuilds folderView
                // through CbPluginsSelectedIndexChanged.
                cbPlugins.SelectedItem = backupPlugin;
            }
        }


        /// <summary>
        /// Dispatches on the runtime type of the first selected item's Tag. A TreeNode or CShItem
        /// tag navigates into it, and a SQLServerDatabase tag goes to ProcessListItemClick. The
        /// wait cursor is restored in finally even if browsing throws.
        /// </summary>
        private void FilesViewDoubleClick(object sender, EventArgs e)
        {
            Cursor oldCursor = Cursor;
            Cursor = Cursors.WaitCursor;

            try
            {
                if (filesView.SelectedItems.Count > 0
                    && filesView.SelectedItems[0] != null
                    && filesView.SelectedItems[0].Tag != null)
                {
                    ListViewItem item = filesView.SelectedItems[0];

                    if (item.Tag is TreeNode)
                    {
                        Browse(item);
                    }

                    if (item.Tag is SQLServerDatabase)
                    {
                        ProcessListItemClick(item);
                    }

                    if (item.Tag is CShItem)
                    {
                        Browse(item, item.Tag as CShItem);
                    }
                }
                
            }
            finally
            {
                Cursor = oldCursor;
            }
        }


        /// <summary>
        /// The MAPI list sorts in place by toggling ListView.Sorting on every click, whatever
        /// column was clicked. Other views re-render the children of the selected folder's CShItem
        /// using sortCriteria and sortDirection.
        /// </summary>
        private void FilesViewColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (currentListView == ListViews.Mapi)
            {
                filesView.Sorting = (filesView.Sorting == SortOrder.Ascending)
                                        ? SortOrder.Descending
                                        : SortOrder.Ascending;
                filesView.ListViewItemSorter = new ListViewCellValueComparer(e.Column, filesView.Sorting == SortOrder.Ascending);
                filesView.Sort();
            }
            else
            {
                CShItem node = folderView.SelectedNode.Tag as CShItem;

                if (node != null)
                {
                    // Clicking the current sort column flips the direction. A new column starts
                    // ascending, and its index is cast straight to SortCriteria, so column order
                    // must match the enum values.
                    if (e.Column == (int)sortCriteria)
                    {
                        this.sortDirection = sortDirection != SortDirection.Ascending
                            ? SortDirection.Ascending : SortDirection.Descending;
                    }
                    else
                    {
                        sortDirection = SortDirection.Ascending;
                        sortCriteria = (SortCriteria)e.Column;
                    }

                    // Does nothing when the selected folder node's Tag is not a CShItem.
                    DisplayItemChildren(node);
                }
            }
        }

        #endregion

        private void RaiseNodeChanged()
        {
            if (this.nodeChanged != null)
            {
                this.nodeChanged();
            }
        }

        /// <summary>
        /// Subscribers receive the current result of IsVssResourcesSelected, not a value captured
        /// earlier.
        /// </summary>
        private void RaiseVssPluginChecked()
        {
            if (this.vssPluginChecked != null)
            {
                this.vssPluginChecked(this.IsVssResourcesSelected());
            }
        }

        /// <summary>
        /// Clearing folderView first ensures nodes from the previously chosen plugin never mix with
        /// the new plugin's tree.
        /// </summary>
        private void CbPluginsSelectedIndexChanged(object sender, EventArgs e)
        {
            this.folderView.Nodes.Clear();
            BackupPlugin plugin = this.cbPlugins.SelectedItem as BackupPlugin;
            if (plugin != null)
            {

                // For SQL, the plugin's root is not shown. Each child node becomes a top-level
                // node and is reset to unchecked recursively.
                if (plugin.Name.Equals(SqlPluginName))
                {
                    foreach (TreeNode node in plugin.RootPluginNode.Nodes)
                    {
                        this.folderView.Nodes.Add(node as TreeNode);
                        
                        this.SetSqlNodeState(node as TreeNode, CheckBoxStates.Unchecked, true);
                    }
                }
                else if (plugin.Name.Equals(ExchangePluginName))
                {
                    this.folderView.Nodes.Add(plugin.RootPluginNode);

                    // The Exchange root shows checked while any VSS stores are chosen and
                    // indeterminate otherwise. UpdateExchangeVssTreeNodes then adjusts the child
                    // nodes.
                    var checkState = ExchangeVssStores.Count > 0 ? CheckBoxStates.Checked : CheckBoxStates.Indeterminate;

                    this.SetTreeNodeState(plugin.RootPluginNode as TreeNode, checkState, true);
                    UpdateExchangeVssTreeNodes(plugin.RootPluginNode as TreeNode);
                }
                else if (plugin.Name.Equals(MapiPluginName))
                {
                    this.folderView.Nodes.Add(plugin.RootPluginNode);

                    if (MAPIResources.Count == 0)
                    {
                        // Sets the MAPI root to indeterminate, recursing into its nodes.
                        this.SetMapiNodeState(plugin.RootPluginNode as TreeNode, CheckBoxStates.Indeterminate, true, true, true);
                    }
                    else
                    {
                        this.SetMapiNodeState(plugin.RootPluginNode as TreeNode, CheckBoxStates.Indeterminate,
                            true, true, true);
                    }
                }
                else
                {
                    this.folderView.Nodes.Add(plugin.RootPluginNode);
                    // Resets this.Root, not the added plugin.RootPluginNode, to unchecked.
                    this.SetTreeNodeState(this.Root, CheckBoxStates.Unchecked, true, true);
                }


                // Focus moves to the tree before listeners learn the plugin's resource type.
                this.folderView.Select();
                pluginResourceTypeChanged(plugin.PluginTaskResourceType);
            }
        }

        #region Refresh button

        /// <summary>
        /// The refresh picture acts as a button: a click refreshes the current selection, and the
        /// MouseMove and MouseLeave handlers swap between the hover and active images.
        /// </summary>
        private void pictureRefresh_Click(object sender, EventArgs e)
        {
            RefreshSelected();
        }

        private void pictureRefresh_MouseMove(object sender, MouseEventArgs e)
        {
            this.pictureRefresh.Image = Resource.refresh_hover;
        }

        private void pictureRefresh_MouseLeave(object sender, EventArgs e)
        {
            this.pictureRefresh.Image = Resource.refresh_active;
        }

        #endregion
    }
}
