/*
 * Gathers restore settings from several child controls into one RestoreTask that the caller reads
 * after the dialog closes. The constructor localizes the text, loads the version lists, reveals
 * the panel for the current mode and passes the mode to each control. The Start Now handler then
 * has each relevant control write its part into the shared task and closes with a true dialog
 * result. Cancel closes with false and leaves the task unfilled.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using GarneVio.Business.RestoreTask;
using GarneVio.Client.WpfForms.Abstract;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Resources;
using System.Windows.Forms;

namespace GarneVio.Client.Facade.Wpf.Resotre
{
    /// <summary>
    /// Interaction logic for RestoreWindow.xaml
    /// </summary>
    public partial class RestoreWindow : BaseWindow
    {
        #region Members

        /// <summary>
        /// Set once in the constructor; it decides which panels are shown and which controls are
        /// visited on Start Now.
        /// </summary>
        private readonly RestoreDialogMode dialogMode;
        /// <summary>
        /// Created with the window and filled only by the Start Now handler.
        /// </summary>
        private readonly RestoreTask restoreTask = new RestoreTask();

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public RestoreWindow(RestoreDialogMode dialogMode, 
            IList<FileVersion> versions, 
            IList<FileVersion> mapiVersions,
            TreeNode treeNodeSelected, 
            ListView.SelectedListViewItemCollection listViewSelectedItems)
        {
            this.dialogMode = dialogMode;

            InitializeComponent();

            // The location control reports whether its location allows a start; for example,
            // raising false disables Start Now.
            RestoreLocationControl.LocationChanged += btnStartNowEnabled => BtnStartNow.IsEnabled = btnStartNowEnabled;

            // In the designer, no localization, data loading or settings read takes place.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // These are plain auto-properties that raise no change event, so they must be
                // filled before DataContext is set below, when the bindings first read them.
                Localize();
                RestoreVersionControl.FillData(dialogMode, versions, mapiVersions);
                SetVisibility(versions, mapiVersions, treeNodeSelected, listViewSelectedItems);
                // The checkbox starts from the saved setting.
                CbCalculateFolderSize.IsChecked = RemoteServiceSettings.Settings.CalculateRestoreSize;
            }

            DataContext = this;
        }

        #endregion

        #region Properties

        public string StartNowLocalized { get; set; }

        public string CancelLocalized { get; set; }

        public string RestoreWindowTitle { get; set; }

        #endregion

        #region Private methods

        private void SetVisibility(IList<FileVersion> versions,
                                   IList<FileVersion> mapiVersions,
                                   TreeNode treeNodeSelected,
                                   ListView.SelectedListViewItemCollection listViewSelectedItems)
        {
            // Only Database, Mapi and the two HyperV modes reveal an extra panel; other modes
            // leave these panels as the XAML defines them.
            switch (dialogMode)
            {
                case RestoreDialogMode.Database:
                    RestoreSqlControl.Visibility = Visibility.Visible;
                    break;
                case RestoreDialogMode.Mapi:
                    RestoreMapiControl.Visibility = Visibility.Visible;
                    break;
                case RestoreDialogMode.HyperV_VHD:
                case RestoreDialogMode.HyperV_Snapshot:
                    RestoreVHDControl.Visibility = Visibility.Visible;
                    break;
            }

            // Every control gets the mode whether or not it is visible; the location, SQL and MAPI
            // controls also get the versions and the tree selection.
            OverwriteControl.SetDialogMode(dialogMode);
            RestoreVersionControl.SetDialogMode(dialogMode);
            RestoreLocationControl.SetDialogMode(dialogMode, versions, treeNodeSelected, listViewSelectedItems);
            RestoreScriptsControl.SetDialogMode(dialogMode);
            RestoreSqlControl.SetDialogMode(dialogMode, versions, treeNodeSelected);
            RestoreMapiControl.SetDialogMode(dialogMode, versions, treeNodeSelected);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Meaningful only after the dialog closed with a true result, since only Start Now fills
        /// it.
        /// </summary>
        public RestoreTask RestoreTask
        {
            get
            {
                return restoreTask;
            }
        }

        #endregion

        #region Localization

        public override sealed void Localize()
        {
            CalculateFolderSizeText = ResourceStrings.GetString("RESTORECALCULATESIZE");
            ShowAdvancedOptionsText = ResourceStrings.GetString("SHOW_ADVANCED_OPTIONS");
            StartNowLocalized = ResourceStrings.GetString("START_NOW");
            CancelLocalized = ResourceStrings.GetString("CANCELBUTTON");
            RestoreWindowTitle = ResourceStrings.GetString("BASTORAGELABEL_TRIMMED");
        }

        public string CalculateFolderSizeText { get; set; }

        public string ShowAdvancedOptionsText { get; set; }

        #endregion

        #region UI event handlers

        private void BtnStartNowClick(object sender, RoutedEventArgs e)
        {
            // The SQL control writes into the task in every mode except Mapi, ExchangeEse and
            // ExchangeVss.
            var validateDb = true;

            switch (dialogMode)
            {
                case RestoreDialogMode.Mapi:
                case RestoreDialogMode.ExchangeEse:
                case RestoreDialogMode.ExchangeVss:
                    validateDb = false;
                    break;
            }

            // Each control writes its own settings into the same task; the VHD control is visited
            // in every mode, the MAPI control only in Mapi mode.
            OverwriteControl.Visit(restoreTask, dialogMode);
            RestoreVersionControl.Visit(restoreTask, dialogMode);
            RestoreLocationControl.Visit(restoreTask, dialogMode);
            RestoreScriptsControl.Visit(restoreTask, dialogMode);
            RestoreVHDControl.Visit(restoreTask, dialogMode);
            if (dialogMode == RestoreDialogMode.Mapi)
            {
                RestoreMapiControl.Visit(restoreTask, dialogMode);
            }

            // IsChecked is nullable; a null (indeterminate) state leaves CalculateSize as it was.
            if (CbCalculateFolderSize.IsChecked != null)
            {
                restoreTask.CalculateSize = CbCalculateFolderSize.IsChecked.Value;
            }

            if (validateDb)
            {
                RestoreSqlControl.Visit(restoreTask, dialogMode);
            }

            // A true result tells the code that showed the dialog to read RestoreTask.
            DialogResult = true;
            Close();
        }

        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            // A false result means the task was never filled.
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Toggles the advanced options: the overwrite control and the size checkbox copy the
        /// scripts control's new visibility, so from Visible all three become Collapsed, and the
        /// reverse.
        /// </summary>
        private void ContentElement_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            RestoreScriptsControl.Visibility = RestoreScriptsControl.Visibility == Visibility.Visible
                                                   ? Visibility.Collapsed
                                                   : Visibility.Visible;

            OverwriteControl.Visibility = RestoreScriptsControl.Visibility;
            CbCalculateFolderSize.Visibility = RestoreScriptsControl.Visibility;
        }

        #endregion
    }
}
