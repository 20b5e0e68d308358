/*
 * Hosts a WinForms file-system tree inside this WPF data tab and wires it to a map-drive button
 * whose drop-down holds one unmap item per mapped drive. Mapping goes through a dialog and
 * unmapping through a confirmation box and DriveMapper, and each refreshes the drop-down and the
 * tree so they stay in step. UpdateView fills the file-count and size labels from a task and
 * records its name. Later scanning-progress calls must match that name, and calls from other
 * threads are marshalled to the UI thread. Saving and mapped-drive queries are passed on to the
 * hosted tree.
 */
#region Libraries
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GarneVio.Business.Common;
using GarneVio.Business.Exceptions;
using GarneVio.Business.NetworkDriveMap;
using GarneVio.Business.Scheduler;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Client.Forms.Facade;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Client.Shared.Text;
using GarneVio.Client.Views;
using GarneVio.Client.Wpf.Facade.Dialogs;
using GarneVio.Resources;
using GarneVio.Business.BackupPluginTasks.File;
using GarneVio.Service.Communication;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using System;
#endregion

namespace GarneVio.Client.Wpf.Backup
{
    /// <summary>
    /// Interaction logic for DataTabUserControl.xaml
    /// </summary>
    public partial class DataTabUserControl
    {
        private readonly LocalSystemView localSystemView;

        private DataTabUserControlViewModel ViewModel { get; set; }
        private string TaskName { get; set; }
        
        /// <summary>
        /// Starts with an empty handler, so raising the event never needs a null check.
        /// </summary>
        public event Action<PluginTaskResourceType> PluginTaskResourceTypeChanged = (PluginTaskResourceType type) => { };
        
        public DataTabUserControl()
        {
            InitializeComponent();

            // In the designer nothing below runs, so no view model, hosted tree or service calls
            // are created.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                ViewModel = new DataTabUserControlViewModel();
                DataContext = ViewModel;

                localSystemView = new LocalSystemView();
                localSystemView.InitializeView();

                BackupTreeWinFormHost.Child = localSystemView;
                PopulateDrivesDropDown();

                InitMapDriveVisibility();
                // Passes resource-type changes from the hosted tree on to this control's own
                // subscribers.
                localSystemView.PluginTaskResourceTypeChanged += (type) => { PluginTaskResourceTypeChanged(type); };
            }
        }

        /// <summary>
        /// Asks the remote service for the account info of the configured computer. Only for the
        /// Advanced profile does it show the button when the current plugin task is a
        /// FilePluginTask, and then keep its visibility tied to the selected resource type. Other
        /// profiles leave the button as it is here.
        /// </summary>
        private void InitMapDriveVisibility()
        {
            AccountInfo accountInfo = RetryProcessHelper.GetAccountInfoEx(RemoteServiceSettings.Settings.ComputerName);
            if (accountInfo.userProfile == UserProfileTypes.Advanced)
            {
                // The controller state data is cast directly, so state of any other type throws
                // InvalidCastException.
                if (((StateConstants.ScheduleTaskStateData)Controller.State.Data).Task.PluginTask is FilePluginTask)
                {
                    BtnMapDrive.Visibility = Visibility.Visible;
                }
                localSystemView.PluginTaskResourceTypeChanged += (type) =>
                    {
                        // Hidden keeps the button's layout space, unlike Collapsed.
                        BtnMapDrive.Visibility = type == PluginTaskResourceType.File ? Visibility.Visible : Visibility.Hidden;
                    };
            }
        }

        private void BtnMapDriveClicked(object sender, EventArgs e)
        {
            var dialog = new WpfMapNetworkDriveDlg();
            dialog.ShowDialog();

            // DialogResult is a nullable bool, so closing the dialog without setting it yields
            // null and counts as cancel.
            if (dialog.DialogResult != null && dialog.DialogResult.Value)
            {
                MapDriveInfo driveInfo = dialog.GetNetworkDriveParams();
                driveInfo.CryptDataForSave();
                localSystemView.UpdateReflectedTask(driveInfo);
                // Rebuilds the list so the newly mapped drive gets its own unmap item.
                PopulateDrivesDropDown();
            }
        }

        /// <summary>
        /// Fill drop down items with mapped drive path.
        /// </summary>
        private void PopulateDrivesDropDown()
        {
            // Clearing first keeps repeated calls from duplicating items.
            BtnMapDrive.ClearDrives();
            List<DriveInfo> mappedDrives = DriveMapper.GetAllMappedDrives();
            string strUnMap = ResourceStrings.GetString("BTN_UNMAPDRIVE_NAME");

            foreach (DriveInfo drive in mappedDrives)
            {
                // Tag carries the drive name to MenuItemOnClick, and the header is the localized
                // unmap text followed by that name.
                var menuItem = new MenuItem
                {
                    Header = string.Format("{0} {1}", strUnMap, drive.Name),
                    Tag = drive.Name
                };
                menuItem.Click += MenuItemOnClick;

                BtnMapDrive.AddDrive(menuItem);
            }
        }

        private void MenuItemOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            MenuItem menu = sender as MenuItem;

            if (menu != null)
            {
                string drive = menu.Tag as string;
                string msg = string.Format(ResourceStrings.GetString("UNMAPDRIVE_MESSAGE"), drive);

                if (System.Windows.Forms.MessageBox.Show(msg, MessageDialogs.CustomLogo,
                                                         System.Windows.Forms.MessageBoxButtons.OKCancel,
                                                         System.Windows.Forms.MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.OK)
                {
                    var strError = string.Empty;
                    // The task's drive is marked for delete before the unmap is attempted. A
                    // DriveUnMapException is turned into an error message and leaves the drop-down
                    // and tree unchanged. Other exceptions propagate.
                    try
                    {
                        AbstractSchedulePluginTask task = ((StateConstants.ScheduleTaskStateData)Controller.State.Data).Task;
                        if (task != null)
                        {
                            FilePluginTask fileTask = task.PluginTask as FilePluginTask;
                            if (fileTask != null) fileTask.MarkDriveForDelete(drive);
                        }
                        DriveMapper.UnMapDrive(drive);
                    }
                    catch (DriveUnMapException ex)
                    {
                        strError = ex.Message;
                    }

                    if (!string.IsNullOrEmpty(strError))
                    {
                        MessageDialogs.ShowErrorMessage(string.Format(ResourceStrings.GetString("CANNOTMAPDRIVE"),
                                                                      strError));
                        return;
                    }
                    
                    PopulateDrivesDropDown();

                    // The drive is removed from the tree only after a successful unmap and list
                    // rebuild.
                    localSystemView.RemoveDrive(drive);
                }
            }
        }

        /// <summary>
        /// Called to refresh the folder sizes during file system scanning.
        /// </summary>
        public void UpdateCountingProgress(string taskName, long size, long filesCount)
        {
            // Progress for any other task is ignored. Until UpdateView sets TaskName, no non-null
            // name matches.
            if (taskName.Equals(TaskName))
            {
                if (Dispatcher.CheckAccess())
                {
                    UpdateCountingProgressGuiThread(size, filesCount);
                }
                else
                {
                    // Invoke blocks the calling thread until the labels have been updated on the
                    // UI thread.
                    Dispatcher.Invoke((Action)(() => UpdateCountingProgressGuiThread(size, filesCount)));
                }
            }
        }

        private void UpdateCountingProgressGuiThread(long size, long filesCount)
        {
            // Labels are only written when DataContext is the view model, which it is not in
            // design mode.
            var viewModel = DataContext as DataTabUserControlViewModel;

            if (viewModel != null)
            {
                LblNbFilesValue.Content = filesCount.ToString(CultureInfo.InvariantCulture);
                LblSizeValue.Content = StringUtils.DisplaySizeFromBytes(size);
            }
        }

        public void UpdateView(AbstractSchedulePluginTask task)
        {
            if (task != null)
            {
                TaskName = task.TaskName;

                long filesCount = 0;
                long totalSizeBytes = 0;

                // Completed totals are preferred, and in-process totals are used only when there
                // are none. For example, TotalFiles 0 and InProcessTotalFiles 120 shows 120 files
                // with InProcessTotalSize. If both counts are 0, the labels show 0.
                if (task.TotalFiles > 0)
                {
                    filesCount = task.TotalFiles;
                    totalSizeBytes = task.TotalSize;
                }
                else if (task.InProcessTotalFiles > 0)
                {
                    filesCount = task.InProcessTotalFiles;
                    totalSizeBytes = task.InProcessTotalSize;
                }

                LblNbFilesValue.Content = filesCount.ToString(CultureInfo.InvariantCulture);
                LblSizeValue.Content = StringUtils.DisplaySizeFromBytes(totalSizeBytes);
            }
        }

        /// <summary>
        /// Returns whatever DateTime the hosted tree's SaveDataInformation produces.
        /// </summary>
        public DateTime SaveBackupTreeResources()
        {
            return localSystemView.SaveDataInformation();
        }

        public List<MapDriveInfo> GetMappedDrives()
        {
            return localSystemView.GetMappedDrives();
        }
    }
}
