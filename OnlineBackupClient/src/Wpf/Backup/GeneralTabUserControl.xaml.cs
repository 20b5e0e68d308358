/*
 * Code-behind for the general tab of a backup task editor. It copies a scheduler task's settings
 * into the controls and back, and tells listeners when the task name or the online/offline choice
 * changes. A caller shows a task with UpdateView and stores the edits with SaveTaskInformation.
 * The captions come from a GeneralTabUserControlViewModel set as DataContext. Choosing offline
 * shows the local backup settings grid and fills an empty location with the desktop folder, and
 * the location button opens a folder browser.
 */
namespace GarneVio.Client.Wpf.Backup
{
    #region Namespace Declarations

    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using GarneVio.Business.Scheduler.Abstract;
    using GarneVio.Client.Shared.SystemCore.Win32;
    using GarneVio.Client.WpfForms.Abstract;

    #endregion Namespace Declarations

    public partial class GeneralTabUserControl : BaseControl
    {
        #region Events

        /// <summary>
        /// Raised after every edit of the name box with its current text, which may be empty.
        /// </summary>
        public delegate void TaskNameChangedEventHandler(object sender, string newTaskName);

        /// <summary>
        /// isOnlineTask carries RdbOnline.IsChecked unchanged, as a nullable bool.
        /// </summary>
        public delegate void TaskTypeChangedEventHandler(bool? isOnlineTask);

        public event TaskNameChangedEventHandler OnTaskNameChanged;

        public event TaskTypeChangedEventHandler OnTaskTypeChanged;

        #endregion Events

        #region Private properties

        private GeneralTabUserControlViewModel ViewModel { get; set; }

        #endregion Private properties

        #region Constructor declaration

        /// <summary>
        /// Inicialization of the UserControl.
        /// </summary>
        public GeneralTabUserControl()
        {
            // In design mode the constructor stops here, so InitializeComponent does not run and
            // no DataContext is set.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            InitializeComponent();
            ViewModel = new GeneralTabUserControlViewModel();
            DataContext = ViewModel;
        }

        #endregion Constructor declaration

        private void SetRetentionValue(int value)
        {
            RetentionControl.RetentionValue = value;
        }

        private int GetRetentionValue()
        {
            return RetentionControl.RetentionValue;
        }

        public void UpdateView(AbstractSchedulePluginTask task)
        {
            ChkIsShutDownComputerChecked.IsEnabled = Win32Helper.CanShutDownComputer;
            // The box stays unchecked when the computer can't be shut down, even if the task asks
            // for a shutdown.
            ChkIsShutDownComputerChecked.IsChecked = ChkIsShutDownComputerChecked.IsEnabled && task.ShutDownRequired;
            TbTaskName.Text = task.TaskName;
            TbTaskDescription.Text = task.TaskDescription;
            ChkActive.IsChecked = task.Active;
            SetRetentionValue(task.RetentionValue);

            //backup
            RdbOffline.IsChecked = task.LocalBackupActive;
            RdbOnline.IsChecked = !task.LocalBackupActive;
            // The branch sets the grid visibility and the location directly. For an online task
            // the location box is cleared, and any earlier compression setting is left in the box.
            if (task.LocalBackupActive)
            {
                RdbOffline.IsChecked = true;
                GrdLocalBackupSettings.Visibility = Visibility.Visible;
                TbxLocation.Text = task.LocalBackupLocation;
                CbZipFiles.IsChecked = task.CompressionEnabled;
            }
            else
            {
                RdbOnline.IsChecked = true;
                GrdLocalBackupSettings.Visibility = Visibility.Collapsed;
                // An empty location means a later switch to offline gets the desktop default in
                // RdbOfflineChecked.
                TbxLocation.Text = string.Empty;
            }
        }

        public void SaveTaskInformation(AbstractSchedulePluginTask task)
        {
            // A null IsChecked counts as false here and in the check boxes below.
            task.Active = ChkActive.IsChecked.HasValue && ChkActive.IsChecked.Value;
            task.ShutDownRequired = ChkIsShutDownComputerChecked.IsChecked.HasValue && ChkIsShutDownComputerChecked.IsChecked.Value;
            task.TaskName = TbTaskName.Text;
            task.TaskDescription = TbTaskDescription.Text;

            //backup
            task.LocalBackupActive = RdbOffline.IsChecked.HasValue && RdbOffline.IsChecked.Value;
            // The location text is stored whatever backup type is chosen.
            task.LocalBackupLocation = TbxLocation.Text;
            task.CompressionEnabled = CbZipFiles.IsChecked.HasValue && CbZipFiles.IsChecked.Value;
            //retention
            task.RetentionValue = GetRetentionValue();
        }

        /// <summary>
        /// Raised when the offline backup option is checked.
        /// </summary>
        private void RdbOfflineChecked(object sender, RoutedEventArgs e)
        {
            GrdLocalBackupSettings.Visibility = Visibility.Visible;
            if (string.IsNullOrEmpty(TbxLocation.Text))
            {
                // Only an empty box gets the current user's Desktop path, so a location the user
                // typed is kept.
                TbxLocation.Text = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
            }

            RaiseTaskTypeChanged();
        }

        private void RdbOnlineChecked(object sender, RoutedEventArgs e)
        {
            GrdLocalBackupSettings.Visibility = Visibility.Collapsed;

            RaiseTaskTypeChanged();
        }

        /// <summary>
        /// Shared by both radio handlers, so listeners hear about every switch in either direction.
        /// </summary>
        private void RaiseTaskTypeChanged()
        {
            if (OnTaskTypeChanged != null)
            {
                // Listeners get true when online is selected and false when offline is selected.
                OnTaskTypeChanged(RdbOnline.IsChecked);
            }
        }

        private void BtnLocationClick(object sender, RoutedEventArgs e)
        {
            string lastLocation = null;
            // A non-empty text that names an existing directory becomes the browser's start
            // folder. Otherwise null is passed.
            if (TbxLocation.Text.Length > 0 && Alphaleonis.Win32.Filesystem.Directory.Exists(TbxLocation.Text))
            {
                lastLocation = TbxLocation.Text;
            }
            var browseFolder = Win32Helper.BrowseForFolder(string.Empty, lastLocation);
            // A null or empty result from the browser leaves the current location unchanged.
            if (!string.IsNullOrEmpty(browseFolder))
            {
                TbxLocation.Text = browseFolder;
            }
        }

        private void TaskNameTextChanged(object sender, TextChangedEventArgs e)
        {
            // A name of only spaces, such as "   ", is replaced by an empty string, so listeners
            // never receive a whitespace-only name.
            if (TbTaskName.Text.Trim().Length == 0)
            {
                TbTaskName.Text = string.Empty;
            }
            if (OnTaskNameChanged != null)
            {
                OnTaskNameChanged(this, TbTaskName.Text);
            }
        }
    }
}
