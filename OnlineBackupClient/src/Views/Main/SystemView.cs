/*
 * The "remote" view: what the backup server keeps for this computer, folders in a tree and the
 * files of the chosen folder in a list. Restore opens the restore window for the chosen folder or
 * files, and hands the restore task it builds to the service.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GarneVio.Business.ResourceModel;
using GarneVio.Business.RestoreTask;
using GarneVio.Client.Facade;
using GarneVio.Client.Facade.Wpf.Resotre;
using GarneVio.Client.Forms.Interfaces;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Resources;

namespace GarneVio.Client.Views.Main
{
    /// <summary>
    /// Builds the tree on first show only, in BeforeActivate while the tree has no nodes; F5 and
    /// RefreshView rebuild it from the top.
    /// </summary>
    public class SystemView : UserControl, IView
    {
        private readonly Panel pnlMain = new Panel { Name = "pnlMain", Dock = DockStyle.Fill };
        private readonly TreeView tvFolders = new TreeView { Dock = DockStyle.Left, Width = 250, HideSelection = false };
        private readonly ListView lvFiles = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };
        private readonly Button btnRestore = new Button { Dock = DockStyle.Bottom, Height = 30 };

        public SystemView()
        {
            lvFiles.Columns.Add(ResourceStrings.GetString("NAMEHEADER"), 250);
            lvFiles.Columns.Add(ResourceStrings.GetString("FILEVIEW_SIZE_COLUMN"), 100);
            lvFiles.Columns.Add(ResourceStrings.GetString("VERSIONHEADER"), 70);
            btnRestore.Text = ResourceStrings.GetString("RESTOREOPTIONS");
            tvFolders.BeforeExpand += (s, e) => LoadFolders(e.Node);
            tvFolders.AfterSelect += (s, e) => ShowFiles((ServerFolder)e.Node.Tag);
            btnRestore.Click += (s, e) => Restore();
            pnlMain.Controls.AddRange(new Control[] { lvFiles, tvFolders, btnRestore });
            Controls.Add(pnlMain);
        }

        public TreeView Folders { get { return tvFolders; } }

        public ListView Files { get { return lvFiles; } }

        /// <summary>
        /// Only empties the tree and the list, so the next BeforeActivate finds no nodes and builds
        /// the tree again for the new account.
        /// </summary>
        public void UserHasBeenChanged()
        {
            tvFolders.Nodes.Clear();
            lvFiles.Items.Clear();
        }

        public void KeyF5Pressed()
        {
            RefreshView();
        }

        /// <summary>Shows the computer's top folders on the server.</summary>
        public void RefreshView()
        {
            UserHasBeenChanged();
            string computer = RemoteServiceSettings.Settings.ComputerName;
            // The root is tagged with a ServerFolder made from an empty name and path plus the
            // computer name, and LoadFolders asks it for its child folders.
            var root = new TreeNode(computer) { Tag = new ServerFolder(string.Empty, computer, string.Empty) };
            tvFolders.Nodes.Add(root);
            LoadFolders(root);
            root.Expand();
        }

        private void LoadFolders(TreeNode node)
        {
            // A lone child with no Tag is the placeholder added below, so it is removed; a node
            // that already has real children returns here and is not reloaded.
            if (node.Nodes.Count == 1 && node.Nodes[0].Tag == null) node.Nodes.Clear();
            if (node.Nodes.Count > 0) return;
            var folder = (ServerFolder)node.Tag;
            // The folder list is refreshed from the service before it is read; each child node
            // gets a new ServerFolder built from the child's name and the parent's computer name
            // and path, not the listed object itself.
            folder.Folders.Refresh(false, null);
            foreach (ServerFolder child in folder.Folders)
            {
                var childNode = new TreeNode(child.Name) { Tag = new ServerFolder(child.Name, folder.ComputerName, folder.Path) };
                // The empty placeholder makes the node expandable before its children are known,
                // so the first expand fires BeforeExpand and runs LoadFolders.
                childNode.Nodes.Add(new TreeNode());
                node.Nodes.Add(childNode);
            }
        }

        private void ShowFiles(ServerFolder folder)
        {
            lvFiles.Items.Clear();
            foreach (ServerFile file in folder.Files)
            {
                // Each row keeps its ServerFile in Tag, which GetSelectedResources and Restore
                // cast back.
                lvFiles.Items.Add(new ListViewItem(new[] { file.FileName, file.Size.ToString(), file.NumberOfVersions.ToString() }) { Tag = file });
            }
        }

        /// <summary>What is chosen: the files picked in the list, else the folder picked in the tree.</summary>
        public Business.ResourceModel.Resources GetSelectedResources()
        {
            var resources = new Business.ResourceModel.Resources();
            if (lvFiles.SelectedItems.Count > 0)
            {
                // The ServerFile tags set by ShowFiles are cast to Resource here.
                resources.AddRange(lvFiles.SelectedItems.Cast<ListViewItem>().Select(item => (Resource)item.Tag));
            }
            else if (tvFolders.SelectedNode != null)
            {
                resources.Add((ServerFolder)tvFolders.SelectedNode.Tag);
            }

            // When nothing is chosen in either control, the returned collection is empty.
            return resources;
        }

        /// <summary>Hands the restore task, with what is chosen, to the service.</summary>
        public void StartRestore(RestoreTask restoreTask)
        {
            restoreTask.AddResources(GetSelectedResources());
            ApplicationManager.Proxy.RemoteService.StartRestore(restoreTask, string.Empty);
        }

        private void Restore()
        {
            // Exactly one selected file gives SingleFile mode with that file's versions, several
            // files give FileSystemItems, no files but a tree selection gives Folder, and with
            // neither nothing opens.
            bool singleFile = lvFiles.SelectedItems.Count == 1;
            if (!singleFile && lvFiles.SelectedItems.Count == 0 && tvFolders.SelectedNode == null) return;
            IList<FileVersion> versions = singleFile ? ((ServerFile)lvFiles.SelectedItems[0].Tag).Versions : null;
            var mode = singleFile ? RestoreDialogMode.SingleFile : lvFiles.SelectedItems.Count > 0 ? RestoreDialogMode.FileSystemItems : RestoreDialogMode.Folder;
            var window = new RestoreWindow(mode, versions, null, tvFolders.SelectedNode, lvFiles.SelectedItems);
            // ShowDialog returns a nullable bool, so only an explicit true starts the restore;
            // cancelling or closing does nothing.
            if (window.ShowDialog() == true) StartRestore(window.RestoreTask);
        }

        bool IView.CanActivate(bool onActivation) { return true; }
        void IView.BeforeActivate() { if (tvFolders.Nodes.Count == 0) RefreshView(); }
        void IView.Activated() { }
        bool IView.CanDeactivate(bool onDeactivation) { return true; }
        void IView.Deactivated() { }
    }
}
