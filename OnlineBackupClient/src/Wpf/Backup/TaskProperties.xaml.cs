/*
 * Edits the properties of an existing scheduled backup task in one window made of tabs. The
 * constructor fills each tab from the task and subscribes to status and counting callbacks from
 * the service proxy. When the user saves, each tab writes its part back into the same task object,
 * which is then sent to the remote service along with its previous name. The Ok, Apply and
 * Ok-and-Start buttons are enabled from three things: whether the task name is valid, whether the
 * user is migrated, and whether a backup or restore is running. The callback subscriptions are
 * removed when the window closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GarneVio.Business;
using GarneVio.Business.BackupPluginTasks.File;
using GarneVio.Business.Common;
using GarneVio.Business.NetworkDriveMap;
using GarneVio.Business.Scheduler;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Client.Facade;
using GarneVio.Client.Shared.Helpers;
using GarneVio.Client.WpfForms.Abstract;
using GarneVio.Entities;
using GarneVio.Logging;

namespace GarneVio.Client.Wpf.Backup
{
    using GarneVio.Resources;

    /// <summary>
    /// Interaction logic for TaskProperties.xaml
    /// </summary>
    public partial class TaskProperties : BaseWindow
    {
        #region Private fields

        /// <summary>
        /// The task object that every tab reads in SetTask and writes to in SaveChanges. It is
        /// updated in place, not copied.
        /// </summary>
        private readonly AbstractSchedulePluginTask editedTask;

        #endregion

        #region Constructors and destructors

        public TaskProperties(AbstractSchedulePluginTask task)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task");
            }
            
            this.editedTask = task;

            // The tab controls must exist before SetTask uses them, so InitializeComponent comes
            // first.
            this.InitializeComponent();
            this.DataContext = new TaskPropertiesViewModel();

            // The service is asked once for its current status. After that, the value is kept up
            // to date by AppStatusChanged.
            this.IsProcessingBackupOrRestore = ApplicationManager.Proxy.RemoteService.GetAppStatus().IsProcessingBackupOrRestore;
                        
            ApplicationManager.Proxy.Callbacks.TaskCounted += this.TasksManagerOnTaskCounted;
            ApplicationManager.Proxy.Callbacks.TaskCounting += this.TasksManagerOnTaskCounting;
            ApplicationManager.Proxy.Callbacks.AppStatusChanged += this.AppStatusChanged;
            // Closing the window reuses the cleanup method to unhook every handler, so proxy
            // callbacks no longer reach a closed window.
            this.Closed += (sender, args) => this.WindowContextMenuClosing(sender, null);
            this.SetTask();
        }

        #endregion

        #region Public Properties

        private bool IsProcessingBackupOrRestore { get; set; }

        /// <summary>
        /// Holds the doBackup flag from the last save that passed validation. It is true only when
        /// Ok-and-Start was used.
        /// </summary>
        public bool StartImmediately { get; private set; }

        #endregion

        #region Public Events

        public event Action OnApplyButtonClick;

        #endregion

        #region Methods

        #region Event handlers

        /// <summary>
        /// This callback can come from outside the UI thread, so the button update goes through
        /// EnableOkAndStartButton, which dispatches it.
        /// </summary>
        private void AppStatusChanged(IAppStatus appStatus)
        {
            this.IsProcessingBackupOrRestore = appStatus.IsProcessingBackupOrRestore;
            this.EnableOkAndStartButton();
        }

        private void DataTabUserControlPluginTaskResourceTypeChanged(PluginTaskResourceType pluginTaskResourceType)
        {
            this.AdvancedTabUserControl.PluginTaskResourceTypeChanged(pluginTaskResourceType);
            this.FilterTabUserControl.PluginTaskResourceTypeChanged(pluginTaskResourceType);
        }

        /// <summary>
        /// Saving is allowed when the name is unchanged, or when it is not empty and the service
        /// has no task with that name. For example, renaming "A" to "B" while a task "B" exists
        /// disables saving. Migrated users can never save. Ok-and-Start stays off while a backup or
        /// restore is running.
        /// </summary>
        private void GeneralTabUserControlOnTaskNameChanged(object sender, string newTaskName)
        {
            bool isEnabledOkButton = this.editedTask.TaskName.Equals(newTaskName) ||
                (newTaskName.Length > 0 && ApplicationManager.Proxy.RemoteService.GetTaskByName(newTaskName) == null);

            isEnabledOkButton &= !RegistryHelper.IsUserMigrated();

            this.BtnApply.IsEnabled = isEnabledOkButton;
            this.BtnOk.IsEnabled = isEnabledOkButton;
            this.BtnOkAndStart.IsEnabled = this.IsProcessingBackupOrRestore ? false : isEnabledOkButton;
        }

        /// <summary>
        /// Ok-and-Start follows BtnOk, but is disabled while processing. From another thread, the
        /// update is queued on the button's dispatcher. Errors are logged, not thrown.
        /// </summary>
        private void EnableOkAndStartButton()
        {
            try
            {
                if (!this.BtnOkAndStart.Dispatcher.CheckAccess())
                {
                    this.BtnOkAndStart.Dispatcher.BeginInvoke(
                        new Action(() => this.BtnOkAndStart.IsEnabled = !this.IsProcessingBackupOrRestore && this.BtnOk.IsEnabled));
                }
                else
                {
                    this.BtnOkAndStart.IsEnabled = !this.IsProcessingBackupOrRestore && this.BtnOk.IsEnabled;
                }
            }
            catch (Exception ex)
            {
                EventLogWriter.WriteError(ex);
            }
        }

        private void TasksManagerOnTaskCounting(string taskName, long size, long filesCount)
        {
            this.DataTabUserControl.UpdateCountingProgress(taskName, size, filesCount);
        }

        private void TasksManagerOnTaskCounted(AbstractSchedulePluginTask scheduleTask)
        {
            this.DataTabUserControl.UpdateCountingProgress(scheduleTask.TaskName, scheduleTask.TotalSize, scheduleTask.TotalFiles);
        }

        /// <summary>
        /// Saves without closing the window and without requesting a backup.
        /// </summary>
        private void BtnApplyClick(object sender, RoutedEventArgs e)
        {
            this.SaveChanges(doBackup:false, close: false);

            if (this.OnApplyButtonClick != null)
            {
                this.OnApplyButtonClick();
            }
        }

        #endregion

        /// <summary>
        /// The order matters here. Pending file deletions are applied first. The old name is
        /// captured before the general tab can overwrite it, so the service can find the stored
        /// task under that name. Tree resources are saved next. Finally, every tab writes its
        /// settings before the single AddOrUpdatePluginTask call.
        /// </summary>
        private void SaveChanges()
        {
            var taskProvider = this.editedTask.PluginTask as FilePluginTask;

            if (taskProvider != null)
            {
                taskProvider.ApplyDelete();
            }
           
            var oldTaskName = this.editedTask.TaskName;
            this.editedTask.IsNewTask = false;            
                     
            DateTime date = this.DataTabUserControl.SaveBackupTreeResources();
            // DateTime.MinValue from the data tab means no resources changed, so the existing
            // modified time is kept.
            if (date != DateTime.MinValue)
            {
                editedTask.ResourcesModifiedTime = date;
            }

            //save MappedDrives only for filePluginTask
            if (taskProvider != null)
            {
                var mappedDrives = this.DataTabUserControl.GetMappedDrives();
                foreach (MapDriveInfo mapDriveInfo in mappedDrives)
                {
                    // Each mapped drive is encrypted before it is serialized into the task's
                    // "MappedDrives" setting.
                    mapDriveInfo.CryptDataForSave();
                    taskProvider.Set("MappedDrives", ObjectSerializer.SerializeObject(mapDriveInfo));
                }
            }

            this.generalTabUserControl.SaveTaskInformation(this.editedTask);
            this.FilterTabUserControl.SaveTaskInformation(this.editedTask);
            this.SchduleTabUserControl.SaveTaskInformation(this.editedTask);
            this.AdvancedTabUserControl.SaveTaskInformation(this.editedTask);

            ApplicationManager.Proxy.RemoteService.AddOrUpdatePluginTask(this.editedTask, oldTaskName);
        }

        #region Button click handling

        /// <summary>
        /// Discards the edits. Pending deletions are cancelled, and drives mapped for the task or
        /// in the data tab are unmapped. Nothing is sent to the service.
        /// </summary>
        private void BtnCancelOnClick(object sender, RoutedEventArgs e)
        {
            var taskProvider = this.editedTask.PluginTask as FilePluginTask;
            if (taskProvider != null)
            {
                taskProvider.CancelDelete();
                DriveMapper.UnMapDrives(this.editedTask, true);
                List<MapDriveInfo> mappedDrives = this.DataTabUserControl.GetMappedDrives();
                foreach (MapDriveInfo mapDriveInfo in mappedDrives)
                {
                    MapHelper.UnMapDrive(mapDriveInfo.Drive);
                }
            }

            this.Close();
        }

        private void BtnOkAndStartOnClick(object sender, RoutedEventArgs e)
        {
            this.SaveAndClose(doBackup: true);
        }

        /// <summary>
        /// Saves and closes without requesting a backup.
        /// </summary>
        private void BtnOkOnClick(object sender, RoutedEventArgs e)
        {
            this.SaveChanges(false, true);
        }

        private void SaveAndClose(bool doBackup)
        {
            this.SaveChanges(doBackup, close: true);
        }

        private void SelectScheduleTab()
        {
            this.tabItemSchedule.IsSelected = true;
        }

        /// <summary>
        /// Everything is gated on the schedule tab's validation. If it fails, nothing is saved and
        /// the schedule tab is brought forward so the user can correct it. When closing, drives for
        /// file tasks are unmapped after the save.
        /// </summary>
        private void SaveChanges(bool doBackup, bool close)
        {
            if (this.SchduleTabUserControl.IsTaskValid())
            {
                this.StartImmediately = doBackup; 

                this.SaveChanges();

                //unmap of MapDrives
                if (close)
                {
                    FilePluginTask taskProvider = this.editedTask.PluginTask as FilePluginTask;
                    if (taskProvider != null)
                    {
                        DriveMapper.UnMapDrives(this.editedTask, true);
                    }

                    Close();
                }
            }
            else
            {
                this.SelectScheduleTab();
            }
        }

        #endregion

        /// <summary>
        /// Used as the Closed handler. It removes every subscription made in the constructor and in
        /// SetTask.
        /// </summary>
        private void WindowContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            ApplicationManager.Proxy.Callbacks.TaskCounted -= this.TasksManagerOnTaskCounted;
            ApplicationManager.Proxy.Callbacks.TaskCounting -= this.TasksManagerOnTaskCounting;
            this.generalTabUserControl.OnTaskNameChanged -= this.GeneralTabUserControlOnTaskNameChanged;
            this.DataTabUserControl.PluginTaskResourceTypeChanged -= this.DataTabUserControlPluginTaskResourceTypeChanged;
            ApplicationManager.Proxy.Callbacks.AppStatusChanged -= this.AppStatusChanged;
        }

        /// <summary>
        /// Event handlers are attached only after all tabs are filled, so any change events raised
        /// while filling are not handled.
        /// </summary>
        private void SetTask()
        {
            this.generalTabUserControl.UpdateView(this.editedTask);
            this.FilterTabUserControl.UpdateView(this.editedTask);
            this.AdvancedTabUserControl.UpdateView(this.editedTask);
            this.SchduleTabUserControl.UpdateView(this.editedTask);
            this.DataTabUserControl.UpdateView(this.editedTask);

            this.generalTabUserControl.OnTaskNameChanged += this.GeneralTabUserControlOnTaskNameChanged;
            this.DataTabUserControl.PluginTaskResourceTypeChanged += this.DataTabUserControlPluginTaskResourceTypeChanged;

            this.EnableOkAndStartButton();

            // Filter types can be chosen only for file plugin tasks.
            this.FilterTabUserControl.CmbFilterType.IsEnabled = !(this.editedTask.PluginTask as FilePluginTask == null);
            // These final assignments decide the initial button state. Migrated users cannot save
            // at all, and Ok-and-Start is also off while a backup or restore is running.
            this.BtnOk.IsEnabled = !RegistryHelper.IsUserMigrated();
            this.BtnApply.IsEnabled = !RegistryHelper.IsUserMigrated();
            this.BtnOkAndStart.IsEnabled = !this.IsProcessingBackupOrRestore && !RegistryHelper.IsUserMigrated(); 
        }

        #endregion
    }
}
