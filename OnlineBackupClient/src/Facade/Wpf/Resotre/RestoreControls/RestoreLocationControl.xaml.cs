/*
 * Lets the user choose where restored data goes and writes that choice into a restore task.
 * SetDialogMode fills the combo box with the location choices allowed for a restore mode and
 * selects the first one. Changing the selection shows or hides the alternative path box and raises
 * LocationChanged, and the Browse button stores a picked folder in TbxLocation. Visit then copies
 * the selected location type and its path into the RestoreTask, so SetDialogMode has to run first;
 * if nothing is selected, Visit falls back to the default location.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Alphaleonis.Win32.Filesystem;
using GarneVio.Business.Common;
using GarneVio.Business.RestoreTask;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Client.Wpf.Resotre;
using GarneVio.Client.Wpf.Resotre.Helpers;
using GarneVio.Client.WpfForms.Abstract;
using GarneVio.Resources;
using LocationType = GarneVio.Business.RestoreTask.RestoreLocation;
using TextBox = System.Windows.Controls.TextBox;
using TreeNode = System.Windows.Forms.TreeNode;

namespace GarneVio.Client.Facade.Wpf.Resotre.RestoreControls
{
    /// <summary>
    /// Interaction logic for RestoreLocationControl.xaml
    /// </summary>
    public partial class RestoreLocationControl : BaseControl, IRestoreTaskVisitor
    {
        /// <summary>
        /// Relabels the Original entry of a built item list for the ExchangeVss, SystemState and
        /// HyperV_VM modes.
        /// </summary>
        private readonly ComboBoxHelper comboBoxHelper = new ComboBoxHelper();

        #region Events

        /// <summary>
        /// The argument is false when the alternative path box is shown on selection, and true for
        /// the Default or Original choices or after a folder is picked with Browse.
        /// </summary>
        public event Action<bool> LocationChanged;

        #endregion Events

        #region Constructors

        public RestoreLocationControl()
        {
            InitializeComponent();
            // Localization is skipped in the designer, where resource strings and service settings
            // are not loaded at design time.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Localize();    
            }
            
            // Bindings in the XAML resolve against this control's own properties, such as
            // LocationItems, TbxLocation and the localized labels.
            DataContext = this;
        }

        #endregion Constructors

        #region DependencyProperties

        /// <summary>
        /// SetDialogMode assigns a whole new list rather than adding to the existing one, so the
        /// property value changes and bound item lists refresh.
        /// </summary>
        public static readonly DependencyProperty LocationItemsProperty =
            DependencyProperty.Register(
                "LocationItems",
                typeof (List<ComboBoxItem>), typeof (RestoreLocationControl), new PropertyMetadata(new List<ComboBoxItem>()));

        /// <summary>
        /// Starts Hidden, which keeps the box's layout space; CbLocationSelectionChanged switches
        /// it to Visible only when Alternative is selected.
        /// </summary>
        public static readonly DependencyProperty AlternativeLocationVisibleProperty =
            DependencyProperty.Register(
                "AlternativeLocationVisible",
                typeof (Visibility),  typeof (RestoreLocationControl), new PropertyMetadata(Visibility.Hidden));

        /// <summary>
        /// Holds the folder picked with Browse, and it is also reused as that dialog's starting
        /// folder.
        /// </summary>
        public static readonly DependencyProperty TbxLocationProperty =
            DependencyProperty.Register(
                "TbxLocation", typeof(string), typeof(RestoreLocationControl), new PropertyMetadata(string.Empty));

        #endregion DependencyProperties

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether [alternative location is visible].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [alternative location is visible]; otherwise, <c>false</c>.
        /// </value>
        public Visibility AlternativeLocationVisible
        {
            get
            {
                return (Visibility)GetValue(AlternativeLocationVisibleProperty);
            }
            set
            {
                SetValue(AlternativeLocationVisibleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the location items.
        /// </summary>
        /// <value>
        /// The location items.
        /// </value>
        public List<ComboBoxItem> LocationItems
        {
            get
            {
                return (List<ComboBoxItem>)GetValue(LocationItemsProperty);
            }
            set
            {
                SetValue(LocationItemsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the alternative location path.
        /// </summary>
        public string TbxLocation
        {
            get
            {
                return (string)GetValue(TbxLocationProperty);
            }
            set
            {
                SetValue(TbxLocationProperty, value);
            }
        }

        /// <summary>
        /// Gets the TbOverwriteRule
        /// </summary>
        public string TbOverwriteRule { get; private set; }

        /// <summary>
        /// Gets the TbLocation
        /// </summary>
        public string TbLocation { get; private set; }

        /// <summary>
        /// Gets the BtnAlternative
        /// </summary>
        public string BtnAlternative { get; private set; }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Localizes this instance.
        /// </summary>
        public override sealed void Localize()
        {
            // Called from the constructor before DataContext is set, so these labels are already
            // filled when bindings first read them.
            TbOverwriteRule = ResourceStrings.GetString("EXISTFILEACTION");
            TbLocation = ResourceStrings.GetString("RESTORELOCATION");            
            BtnAlternative = ResourceStrings.GetString("BROWSEBUTTON");         
        }

        #region IRestoreTaskVisitor

        /// <summary>
        /// Method that executes desired behavior for this control and exports data into passed parameter
        /// </summary>
        /// <param name="restoreTask">Assignee that will be connected with response control</param>
        public void Visit(RestoreTask restoreTask, RestoreDialogMode mode)
        {
            // A missing selection or a Tag that is not a location type leaves the task on the
            // Default location.
            var selectedItem = CbLocation.SelectedItem as ComboBoxItem;
            var locationType = LocationType.Default;
            if (selectedItem != null && selectedItem.Tag is LocationType)
            {
                locationType = (LocationType) selectedItem.Tag;
            }

            restoreTask.LocationType = locationType;

            switch (locationType)
            {
                case LocationType.Default:
                    // The path is the restore directory mapped with the current time in the
                    // resource date format. It is computed at this moment, so it can differ from
                    // the path shown in the Default item's label, which was built when
                    // SetDialogMode ran.
                    restoreTask.LocationPath = Win32Helper.MapPath(
                        RemoteServiceSettings.Settings.RestoreDirectory,
                        DateTime.Now.ToString(ResourceStrings.DateFormatString));
                    break;
                case LocationType.Original:
                    // Original normally leaves the path empty. The exception is a SystemState
                    // restore when VSS system state is supported, where the data goes to the same
                    // dated restore directory as Default.
                    restoreTask.LocationPath = mode == RestoreDialogMode.SystemState && PluginConstants.SupportVssSystemState
                        ? Win32Helper.MapPath(
                            RemoteServiceSettings.Settings.RestoreDirectory,
                            DateTime.Now.ToString(ResourceStrings.DateFormatString))
                        : string.Empty;
                    break;
                case LocationType.Alternative:
                    // Reads the alternative path from the tbAlternative text box, not from the
                    // TbxLocation property.
                    restoreTask.LocationPath = tbAlternative.Text;
                    break;
                default:
                    // Reached for any location value other than the three handled above.
                    throw new Exception("Invalid Restore Location");
            }
        }

            #endregion IRestoreTaskVisitor

        /// <summary>
        /// Sets the dialog mode.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <param name="versions">Versions used to retrieve system state date for ui Element</param>
        public void SetDialogMode(RestoreDialogMode mode, IList<FileVersion> versions, TreeNode treeNodeSelected, System.Windows.Forms.ListView.SelectedListViewItemCollection listViewSelectedItems)
        {
            // The order of items matters because the first item becomes the selection. For
            // example, ExchangeVss puts Original first so it starts on Original, while most other
            // modes start on Default. Any mode not listed here produces an empty list.
            var items = new List<ComboBoxItem>();

            switch (mode)
            {
                case RestoreDialogMode.SingleFile:
                case RestoreDialogMode.FileSystemItems:
                case RestoreDialogMode.Folder:
                    items.Add(GetComboBoxItemByLocation(LocationType.Default));
                    items.Add(GetComboBoxItemByLocation(LocationType.Original));
                    items.Add(GetComboBoxItemByLocation(LocationType.Alternative));
                    break;

                case RestoreDialogMode.Mapi:
                    items.Add(GetComboBoxItemByLocation(LocationType.Default));
                    items.Add(GetComboBoxItemByLocation(LocationType.Alternative));
                    break;

                case RestoreDialogMode.Database:
                    items.Add(GetComboBoxItemByLocation(LocationType.Default));
                    items.Add(GetComboBoxItemByLocation(LocationType.Alternative));
                    break;

                case RestoreDialogMode.ExchangeEse:
                    items.Add(GetComboBoxItemByLocation(LocationType.Default));
                    items.Add(GetComboBoxItemByLocation(LocationType.Alternative));
                    break;

                case RestoreDialogMode.ExchangeVss:
                    items.Add(GetComboBoxItemByLocation(LocationType.Original));
                    items.Add(GetComboBoxItemByLocation(LocationType.Default));
                    items.Add(GetComboBoxItemByLocation(LocationType.Alternative));
                    // Renaming happens after the items are added, so it can find the Original
                    // entry and give it the Exchange server label.
                    comboBoxHelper.Rename(LocationType.Original, items, ResourceStrings.GetString("EXCHANGE_SERVER_TEXT")); 
                    break;

                case RestoreDialogMode.SystemState:
                    comboBoxHelper.Rename(LocationType.Original, items, ResourceStrings.GetString("RESTORELOCATIONORIGINAL")); 
                    // When NT system state is not among the selected tree or list items, only
                    // Original is offered. Otherwise only Default and Alternative are offered.
                    var ntSystemstateSelected = SystemstateHelper.NtSystemstateSelected(treeNodeSelected, listViewSelectedItems);
                    if (!ntSystemstateSelected)
                    {
                        items.Add(GetComboBoxItemByLocation(LocationType.Original));
                    }
                    else
                    {
                        items.Add(GetComboBoxItemByLocation(LocationType.Default));
                        items.Add(GetComboBoxItemByLocation(LocationType.Alternative));
                    }
                    break;

                case RestoreDialogMode.HyperV_VM:
                    items.Add(GetComboBoxItemByLocation(LocationType.Original));
                    comboBoxHelper.Rename(LocationType.Original, items, ResourceStrings.GetString("RESTORELOCATIONORIGINAL"));
                    break;
                case RestoreDialogMode.HyperV_VHD:
                    items.Add(GetComboBoxItemByLocation(LocationType.Default));
                    items.Add(GetComboBoxItemByLocation(LocationType.Alternative));
                    break;
            }

            // Replacing the list is what refreshes the combo box contents through the binding.
            LocationItems = items;
            // Selecting the first item lets the selection handler update the visibility of the
            // alternative path box and raise LocationChanged for the new list.
            CbLocation.SelectedIndex = 0;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Callback that is called when user clicks on Browse button for changing directory for files restore
        /// </summary>
        /// <param name="sender">Assignee that sends event</param>
        /// <param name="e">Arguments that are passed through event</param>
        private void BtnBrowseLocationClick(object sender, RoutedEventArgs e)
        {
            // The dialog opens in the current folder only when TbxLocation names an existing
            // directory; otherwise it opens without a starting folder.
            var start = !string.IsNullOrEmpty(TbxLocation) && Directory.Exists(TbxLocation) ? TbxLocation : null;
            var selectedPath = !string.IsNullOrEmpty(start)
                ? Win32Helper.BrowseForFolder(ResourceStrings.GetString("SELECT_RESTORE_FOLDER"), start)
                : Win32Helper.BrowseForFolder(ResourceStrings.GetString("SELECT_RESTORE_FOLDER"));

            // An empty result, as from a cancelled dialog, leaves TbxLocation unchanged and raises
            // no event.
            if (!string.IsNullOrEmpty(selectedPath))
            {
                TbxLocation = selectedPath;
                LocationChanged(true);
            }
        }

        /// <summary>
        /// Builds one combo box entry whose Tag holds the location type; Visit and
        /// CbLocationSelectionChanged read that Tag back.
        /// </summary>
        private ComboBoxItem GetComboBoxItemByLocation(LocationType location)
        {
            switch (location)
            {
                case LocationType.Default:
                    // The label is the localized Default text followed by the resolved dated
                    // restore path in parentheses, so the user sees where files will land.
                    var defaultRestorePathCombobox = new ComboBoxItem
                                                     {
                                                         Content = string.Format(
                                                             "{0} ({1})",
                                                             ResourceStrings.GetString("RESTORELOCATIONDEFAULT"),
                                                             Win32Helper.MapPath(RemoteServiceSettings.Settings.RestoreDirectory, DateTime.Now.ToString(ResourceStrings.DateFormatString))),
                                                         Tag = LocationType.Default
                                                     };
                    return defaultRestorePathCombobox;

                case LocationType.Original:
                    var originalRestoreCombobox = new ComboBoxItem
                                                  {
                                                      Content = ResourceStrings.GetString("RESTORELOCATIONORIGINAL"),
                                                      Tag = LocationType.Original
                                                  };
                    return originalRestoreCombobox;

                case LocationType.Alternative:
                    var alternativeRestoreCombobox = new ComboBoxItem
                                                     {
                                                         Content = ResourceStrings.GetString("RESTORELOCATIONALTERNATIVE"),
                                                         Tag = LocationType.Alternative
                                                     };
                    return alternativeRestoreCombobox;
            }

            // Any location other than the three handled cases gives null.
            return null;
        }

        /// <summary>
        /// Callback that is called when user chooses item from combobox
        /// </summary>
        /// <param name="sender">
        /// Assignee that sends event
        /// </param>
        /// <param name="e">
        /// Arguments that are passed through event
        /// </param>
        private void CbLocationSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;

            if (comboBox != null)
            {
                var selectedItem = comboBox.SelectedItem as ComboBoxItem;
                // Unlike Visit, which falls back to Default, this handler treats a missing or
                // untagged selection as Alternative, so the path box is shown.
                var currentLocation = LocationType.Alternative;
                if (selectedItem != null && selectedItem.Tag is LocationType)
                {
                    currentLocation = (LocationType)selectedItem.Tag;
                }

                AlternativeLocationVisible
                    = currentLocation == LocationType.Alternative ? Visibility.Visible : Visibility.Hidden;

                // Shows the path box only for Alternative. Listeners then get false while an
                // alternative path is still expected, and true for Default or Original.
                bool checkTbxLocation = AlternativeLocationVisible == Visibility.Visible;

                LocationChanged(!checkTbxLocation);
            }
        }

        #endregion Private Methods
    }
}
