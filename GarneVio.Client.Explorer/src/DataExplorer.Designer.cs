namespace GarneVio.Client.Explorer
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using GarneVio.Business.Common;
    using GarneVio.Business.Scheduler;
    using GarneVio.Client.Explorer.Entities;
    using GarneVio.Client.Explorer.Enums;
    using GarneVio.Client.Forms.Controls;
    using GarneVio.Plugins.Common.Interfaces;
    using GarneVio.Plugins.ExchangeVss;
    using GarneVio.Plugins.MAPI;
    using GarneVio.Resources;
    using GarneVio.ExchangeVssHelper;

    /// <summary>
    /// The explorer's construction, its controls and the state the other parts share: the settings,
    /// the resource lists the user's choice is written to, the roots of the plug-in trees and the
    /// members its hosting view sets.
    /// </summary>
    public partial class DataExplorer
    {
        private readonly SortedList foldersToHide = new SortedList();
        private readonly List<string> excludeElementsUids = new List<string>();
        private readonly List<ExchangeVssItem> observedVssItems = new List<ExchangeVssItem>();
        private List<ResourceItem> resources = new List<ResourceItem>();
        private ArrayList exchangeStoreResources = new ArrayList();
        private ArrayList sqlServerResources = new ArrayList();
        private ArrayList systemStateResources = new ArrayList();
        private MAPIArrayList mapiResources = new MAPIArrayList();
        private bool updateCursors = true;
        private RefreshStatusUpdatedHandler onRefreshStatusUpdated;
        private Action<PluginTaskResourceType> pluginResourceTypeChanged;
        private Action nodeChanged;
        private Action<bool> vssPluginChecked;

        public DataExplorer(ISettings settings)
        {
            Settings = settings;
            browseHistory = new List<string>();
            BackupPlugins = new List<BackupPlugin>();
            Plugins = new List<IPluginContext>();
            ExchangeVssStores = new List<ExchangeStoreMetadata>();
            InitializeComponent();
            Localize();
            if (PluginConstants.ExchImgIndexes == null)
            {
                PluginConstants.ExchImgIndexes = AddBlankImages(Enum.GetValues(typeof(ExchImgIndex)).Length);
                PluginConstants.OutlookImgIndexes = AddBlankImages(Enum.GetValues(typeof(OutlookImgIndex)).Length);
                PluginConstants.SQLServerImgIndexes = AddBlankImages(Enum.GetValues(typeof(SQLServerImgIndex)).Length);
                PluginConstants.SysStateImgIndexes = AddBlankImages(Enum.GetValues(typeof(SystemStateImgIndex)).Length);
                PluginConstants.MAPIImgIndexes = AddBlankImages((int)IMAGE_INDEX.MailboxNotLinked + 1);
            }
        }

        public event RefreshStatusUpdatedHandler OnRefreshStatusUpdated
        {
            add { onRefreshStatusUpdated += value; }
            remove { onRefreshStatusUpdated -= value; }
        }

        public ISettings Settings { get; private set; }
        public List<BackupPlugin> BackupPlugins { get; private set; }
        public IList<IPluginContext> Plugins { get; set; }
        public List<ExchangeStoreMetadata> ExchangeVssStores { get; set; }
        public List<ResourceItem> Resources { get { return resources; } set { resources = value; } }
        public ArrayList ExchangeStoreResources { get { return exchangeStoreResources; } set { exchangeStoreResources = value; } }
        public ArrayList SqlServerResources { get { return sqlServerResources; } set { sqlServerResources = value; } }
        public ArrayList SystemStateResources { get { return systemStateResources; } set { systemStateResources = value; } }
        public MAPIArrayList MAPIResources { get { return mapiResources; } set { mapiResources = value; } }
        public ComboBox Url { get { return cbUrl; } set { cbUrl = value; } }
        public Button ApplyButton { get; set; }
        public Button UndoButton { get; set; }
        public ContextMenu ParentViewMenu { get { return parentViewMenu; } set { parentViewMenu = value; } }
        public bool ShowHiddenFolders { get; set; }
        public bool ForceResourcesRefresh { get; set; }
        public string CurrentPath { get; private set; }

        /// <summary>True once the user changed the choice; the hosting view's Apply and Undo buttons follow it.</summary>
        public bool TaskModified
        {
            get { return taskModified; }
            set
            {
                taskModified = value;
                if (ApplyButton != null) ApplyButton.Enabled = value;
                if (UndoButton != null) UndoButton.Enabled = value;
            }
        }

        public bool ShowContextMenu
        {
            get { return folderView.ContextMenu != null; }
            set
            {
                folderView.ContextMenu = value ? TreeViewContextPopup : null;
                filesView.ContextMenu = value ? ListViewContextPopup : null;
            }
        }

        /// <summary>The folder the tree starts from; setting it rebuilds the tree.</summary>
        public StartupFolder StartUpDirectory
        {
            get { return startupFolder; }
            set
            {
                startupFolder = value;
                StartUpDirectoryChanged();
            }
        }

        private TreeNode Root { get; set; }
        private TreeNode SqlServersRoot { get; set; }
        private TreeNode SystemStateRoot { get; set; }
        private TreeNode MapiRoot { get; set; }
        private TreeNode ExchangeVssRoot { get; set; }

        private int BrowseHistoryIndex
        {
            get { return browseHistoryIndex; }
            set { browseHistoryIndex = value; }
        }

        public void AddNetworkPlace(ShellDll.CSIDL csidl)
        {
            networkPlace = CShItem.GetCShItem(csidl, isHomeProfile);
        }

        public void AddFolderToHide(ShellDll.CSIDL csidl)
        {
            foldersToHide[CShItem.GetCShItem(csidl, isHomeProfile).Path] = null;
        }

        public void GoToFolder(string folderPath)
        {
            folderView.SelectedNode = Root;
            DrillToFolder(folderPath);
        }

        public string GetSelectedPath()
        {
            var item = folderView.SelectedNode == null ? null : folderView.SelectedNode.Tag as CShItem;
            return item == null || item.Path.StartsWith(":") ? string.Empty : item.Path;
        }

        public void ClearHistory()
        {
            browseHistory.Clear();
            BrowseHistoryIndex = 0;
        }

        /// <summary>The plug-ins' pictures are missing art: blank placeholders in the tree's image list.</summary>
        private static int[] AddBlankImages(int count)
        {
            var images = new ImageList();
            for (int i = 0; i < count; i++)
                images.Images.Add(new Bitmap(16, 16));
            return SystemImageListManager.Instance.AddImageList(images);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            folderView = new RestrictedTreeView { Name = "folderView", Dock = DockStyle.Fill, CheckBoxes = true, HideSelection = false, ImageList = SystemImageListManager.Instance.imageList };
            filesView = new ListView { Name = "filesView", Dock = DockStyle.Fill, View = View.Details, HideSelection = false, SmallImageList = SystemImageListManager.Instance.imageList, LargeImageList = SystemImageListManager.Instance.imageLargeList };
            ColumnHeaderName = new ColumnHeader { Width = 220 };
            ColumnHeaderSize = new ColumnHeader { Width = 80, TextAlign = HorizontalAlignment.Right };
            ColumnHeaderType = new ColumnHeader { Width = 100 };
            ColumnHeaderCreationDate = new ColumnHeader { Width = 120 };
            ColumnHeaderModifyDate = new ColumnHeader { Width = 120 };
            columnItemsTotalCount = new ColumnHeader();
            columnStoresCount = new ColumnHeader();
            columnMailboxesCount = new ColumnHeader();
            columnPublicFoldersCount = new ColumnHeader();
            columnFoldersCount = new ColumnHeader();
            columnSubfoldersCount = new ColumnHeader();
            columnMessagesCount = new ColumnHeader();
            columnAttachmtensCount = new ColumnHeader();
            filesView.Columns.Add(ColumnHeaderName);
            ListViewContextPopup = new ContextMenu();
            TreeViewContextPopup = new ContextMenu();
            stateImageList = ResellerResources.Instance.GetViewImageList("View.LocalView.CheckBox");
            folderView.StateImageList = stateImageList;
            filesView.StateImageList = stateImageList;
            pnlLeft = new Panel { Name = "pnlLeft", Dock = DockStyle.Left, Width = 240 };
            splitter = new Splitter { Dock = DockStyle.Left };
            pnlRight = new Panel { Name = "pnlRight", Dock = DockStyle.Fill };
            pnlLeft.Controls.Add(folderView);
            pnlRight.Controls.Add(filesView);
            pnlExplorer = new Panel { Name = "pnlExplorer", Dock = DockStyle.Fill };
            pnlExplorer.Controls.AddRange(new Control[] { pnlRight, splitter, pnlLeft });

            lblSelectFilesAndFolders = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, AutoSize = false };
            pictureRefresh = new PictureBox { Size = new Size(16, 16), Image = Explorer.Resources.Resource.refresh_active, Cursor = Cursors.Hand };
            CreatePluginsBox();
            tableLayoutPanel1 = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 1 };
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 220));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            tableLayoutPanel1.Controls.Add(lblSelectFilesAndFolders, 0, 0);
            tableLayoutPanel1.Controls.Add(hostCbPlugins, 1, 0);
            tableLayoutPanel1.Controls.Add(pictureRefresh, 2, 0);
            pnlSelectResource = new Panel { Name = "pnlSelectResource", Dock = DockStyle.Top, Height = 32 };
            pnlSelectResource.Controls.Add(tableLayoutPanel1);

            btnApply = new Button { Name = "btnApply", Enabled = false };
            btnUndo = new Button { Name = "btnUndo", Enabled = false };
            tableLayoutPanel2 = new TableLayoutPanel { Dock = DockStyle.Bottom, ColumnCount = 2, RowCount = 1, Height = 32, Visible = false };
            tableLayoutPanel2.Controls.Add(btnApply, 0, 0);
            tableLayoutPanel2.Controls.Add(btnUndo, 1, 0);
            pnlMain = new Panel { Name = "pnlMain", Dock = DockStyle.Fill };
            pnlMain.Controls.AddRange(new Control[] { pnlExplorer, tableLayoutPanel2, pnlSelectResource });
            Controls.Add(pnlMain);

            folderView.BeforeExpand += ExplorerBeforeExpand;
            folderView.BeforeCollapse += ExplorerBeforeCollapse;
            folderView.BeforeCheck += ExplorerBeforeCheck;
            folderView.BeforeSelect += ExplorerBeforeSelect;
            folderView.AfterSelect += ExplorerAfterSelect;
            folderView.VisibleChanged += ExplorerVisibleChanged;
            filesView.Click += FilesViewClick;
            filesView.DoubleClick += FilesViewDoubleClick;
            filesView.ColumnClick += FilesViewColumnClick;
            pictureRefresh.Click += pictureRefresh_Click;
            pictureRefresh.MouseMove += pictureRefresh_MouseMove;
            pictureRefresh.MouseLeave += pictureRefresh_MouseLeave;
            Name = "DataExplorer";
            Size = new Size(612, 368);
        }

        /// <summary>
        /// The plug-in chooser is the WPF combo box in an element host; where WPF is missing (Mono)
        /// a WinForms combo box with the same members stands in for it.
        /// </summary>
        private void CreatePluginsBox()
        {
            try
            {
                CreateWpfPluginsBox();
            }
            catch (Exception ex) when (ex is System.IO.FileNotFoundException || ex is TypeLoadException)
            {
                var box = new PluginsComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
                box.SelectedIndexChanged += CbPluginsSelectedIndexChanged;
                cbPlugins = box;
                hostCbPlugins = box;
            }
        }

        private void CreateWpfPluginsBox()
        {
            var box = new GarneVio.Client.WpfForms.SimpleControls.ComboBox();
            box.SelectedIndexChanged += CbPluginsSelectedIndexChanged;
            cbPlugins = box;
            hostCbPlugins = new System.Windows.Forms.Integration.ElementHost { Dock = DockStyle.Fill, Child = box };
        }

        /// <summary>Stands in for the WPF plug-in chooser on hosts without WPF.</summary>
        private class PluginsComboBox : ComboBox
        {
            public IEnumerable ItemsSource
            {
                set
                {
                    Items.Clear();
                    if (value != null)
                        foreach (object item in value)
                            Items.Add(item);
                }
            }

            public bool IsEnabled
            {
                get { return Enabled; }
                set { Enabled = value; }
            }
        }
    }
}
