/*
 * Shows and stores a backup task's advanced options: pre- and post-scripts, continue-on-failure,
 * the VSS option, and the Exchange and SQL full-backup settings. UpdateView loads a task into the
 * controls. It first applies the plugin type's rules through ResourcesChanged and then reads the
 * task's stored values, so stored values win over type defaults. SaveTaskInformation writes the
 * controls and the view model back into the same task keys. The truncate-logs flag and the
 * full-backup type live in the view model, while the VSS and script fields are set on the controls
 * directly.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Alphaleonis.Win32.Filesystem;
using GarneVio.Business;
using GarneVio.Business.BackupPluginTasks;
using GarneVio.Business.Common;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Client.WpfForms.Abstract;
using GarneVio.DomainObjects;
using GarneVio.ExchangeVssHelper;
using Microsoft.Win32;

namespace GarneVio.Client.Wpf.Backup
{
    /// <summary>
    /// Interaction logic for AdvancedTabUserControl.xaml
    /// </summary>
    public partial class AdvancedTabUserControl : BaseControl
    {
        private AdvancedTabUserControlViewModel ViewModel { get; set; }

        public AdvancedTabUserControl()
        {
            this.InitializeComponent();

            // Insert code required on object creation below this point.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // ViewModel is created only outside design mode, so in the designer DataContext
                // stays unset and ViewModel is null.
                ViewModel = new AdvancedTabUserControlViewModel();
                this.DataContext = ViewModel;
            }
        }

        /// <summary>
        /// Resets the panels for the task's plugin type, and each later step overrides the earlier
        /// ones. The stored VSS choice is shown first, then the type's defaults are applied. For
        /// ExchangeVss, SystemState and HyperV, the VSS option is finally disabled and false is
        /// written into the task's VssEnabled value.
        /// </summary>
        public void ResourcesChanged(AbstractSchedulePluginTask task)
        {
            this.grdMsExchangePlugin.Visibility = Visibility.Collapsed;
            this.grdMsSqlPlugin.Visibility = Visibility.Collapsed;

            UpdateVssEnabledOption(task, false);

            PluginTaskResourceTypeChanged(task.PluginTask.GetPluginType());

            switch (task.PluginTask.GetPluginType())
            {
                case PluginTaskResourceType.ExchangeVss:
                case PluginTaskResourceType.SystemState:
                case PluginTaskResourceType.HyperV:
                    UpdateVssEnabledOption(task, true);
                    break;
                default:
                    return;
            }
        }

        public void PluginTaskResourceTypeChanged(PluginTaskResourceType type)
        {
            // Only VSS-aware data gets the VSS option visible, enabled and checked; every other
            // type hides and disables it.
            if(type == PluginTaskResourceType.VSSAwareData)
            {
                ChkVssEnabled.IsChecked = true;
                ChkVssEnabled.IsEnabled = true;
                this.grdVssOption.Visibility = Visibility.Visible;
            }
            else
            {
                ChkVssEnabled.IsChecked = false;
                ChkVssEnabled.IsEnabled = false;
                this.grdVssOption.Visibility = Visibility.Collapsed;
            }
            this.grdMsExchangePlugin.Visibility = Visibility.Collapsed;
            this.grdMsSqlPlugin.Visibility = Visibility.Collapsed;
            // Exchange and SQL each show their own panel and reset the full-backup type to Never;
            // Exchange also turns log truncation on.
            switch (type)
            {
                case PluginTaskResourceType.ExchangeVss:
                    this.grdMsExchangePlugin.Visibility = Visibility.Visible;
                    this.grdMsSqlPlugin.Visibility = Visibility.Collapsed;
                    ViewModel.ForceFullBackupType = ForceFullBackupType.Never;
                    ViewModel.TruncatedLogsChecked = true;
                    break;
                case PluginTaskResourceType.Sql:
                    this.grdMsExchangePlugin.Visibility = Visibility.Collapsed;
                    this.grdMsSqlPlugin.Visibility = Visibility.Visible;
                    ViewModel.ForceFullBackupType = ForceFullBackupType.Never;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// With true the option is hidden and false is stored in the task; with false the stored
        /// VssEnabled value is shown, but is checked only when VssClient reports VSS as available.
        /// </summary>
        private void UpdateVssEnabledOption(AbstractSchedulePluginTask task, bool isVssResourcesSelected)
        {
            if (isVssResourcesSelected)
            {
                ChkVssEnabled.IsEnabled = false;
                ChkVssEnabled.IsChecked = false;
                grdVssOption.Visibility = Visibility.Collapsed;
                task.PluginTask.Set("VssEnabled",
                                    ObjectSerializer.SerializeObject(false));
            }
            else
            {
                bool vssEnabled =
                    ObjectSerializer.DeserializeObject<bool>(task.PluginTask.Get("VssEnabled"));
                ChkVssEnabled.IsEnabled = VssClient.IsVssEnabled;
                ChkVssEnabled.IsChecked = VssClient.IsVssEnabled ? vssEnabled : false;
                grdVssOption.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// ResourcesChanged runs before the stored values are read, so for ExchangeVss, SystemState
        /// or HyperV it has already written false to VssEnabled and the box comes up unchecked. The
        /// stored ForceFullBackupMethod then replaces the Never set for Exchange and SQL.
        /// </summary>
        public void UpdateView(AbstractSchedulePluginTask task)
        {
            ResourcesChanged(task);
            ViewModel.ForceFullBackupType = ObjectSerializer.DeserializeObject<ForceFullBackupType>(task.PluginTask.Get("ForceFullBackupMethod"));
            bool vssEnabled =
                ObjectSerializer.DeserializeObject<bool>(task.PluginTask.Get("VssEnabled"));
            bool doVssSupported =
                ObjectSerializer.DeserializeObject<bool>(task.PluginTask.Get("DoVssSupported"));
            // DoVssSupported decides whether the option is shown and can be changed, independent
            // of its checked state.
            this.ChkVssEnabled.IsEnabled = doVssSupported;
            this.ChkVssEnabled.IsChecked = vssEnabled;
            this.grdVssOption.Visibility = doVssSupported ? Visibility.Visible : Visibility.Collapsed;

            ViewModel.TruncatedLogsChecked = ObjectSerializer.DeserializeObject<bool>(task.PluginTask.Get("ExchangeTruncateLogs"));

            ChkContinueExecuting.IsChecked = task.ContinueExecuting;
            TbPreScript.Text = task.PreScript;
            TbPostScript.Text = task.PostScript;
        }

        private void BtnPreScriptClick(object sender, RoutedEventArgs e)
        {
            TbPreScript.Text = GetFilePath(TbPreScript.Text);
        }

        private void BtnPostScriptClick(object sender, RoutedEventArgs e)
        {
            TbPostScript.Text = GetFilePath(TbPostScript.Text);
        }

        /// <summary>
        /// Opens the file dialog in the current script's folder with its name preselected if that
        /// file exists, otherwise on the desktop; a cancelled or empty pick keeps the previous
        /// text.
        /// </summary>
        private string GetFilePath(string scriptText)
        {
            string filename = null;
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            if (!string.IsNullOrEmpty(scriptText) && File.Exists(scriptText))
            {
                FileInfo fileInfo = new FileInfo(scriptText);
                filename = fileInfo.Name;
                path = fileInfo.DirectoryName;
            }

            var fileString = Win32Helper.BrowseForFile(path, PresentationHelper.GetFilterForAllowedExtensions(), filename);

            if (string.IsNullOrEmpty(fileString))
                return scriptText;
            else
                return fileString;
        }
        
        public void SaveTaskInformation(AbstractSchedulePluginTask task)
        {
            task.PreScript = TbPreScript.Text;
            task.PostScript = TbPostScript.Text;
            
            // An indeterminate (null) check state is saved as false.
            var vssEnabled = ChkVssEnabled.IsChecked == true;
            task.PluginTask.Set("VssEnabled", ObjectSerializer.SerializeObject(vssEnabled));
            task.ContinueExecuting = ChkContinueExecuting.IsChecked ?? false;
            task.PluginTask.Set("ExchangeTruncateLogs", ObjectSerializer.SerializeObject(ViewModel.TruncatedLogsChecked));
            task.PluginTask.Set("ForceFullBackupMethod", ObjectSerializer.SerializeObject(ViewModel.ForceFullBackupType));
        }
    }
}
