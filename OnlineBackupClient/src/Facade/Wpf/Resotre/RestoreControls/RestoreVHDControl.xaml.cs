/*
 * A WPF restore control that shows localized VHD restore text and, when visited with a restore
 * task, copies the state of its mount-drive checkbox onto that task. Resource lookups run only
 * outside the designer, and they run before the control becomes its own DataContext, so bindings
 * first read properties that already hold text.
 */
using System.ComponentModel;
using System.Windows;
using GarneVio.Business.RestoreTask;
using GarneVio.Client.WpfForms.Abstract;
using GarneVio.Resources;
using Constants = GarneVio.Resources.Constants;

namespace GarneVio.Client.Facade.Wpf.Resotre.RestoreControls
{
    /// <summary>
    /// Interaction logic for RestoreVHDControl.xaml
    /// </summary>
    public partial class RestoreVHDControl : BaseControl, GarneVio.Client.Wpf.Resotre.IRestoreTaskVisitor
    {
        public string VhdRestoreLocalize { get; private set; }
        public string MountDriveLocalize { get; private set; }

        public RestoreVHDControl()
        {
            InitializeComponent();
            // In design mode the resource strings are skipped and both text properties stay null.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Localize();
            }

            DataContext = this;
        }

        public void Visit(RestoreTask restoreTask, RestoreDialogMode mode)
        {
            // A null IsChecked, which is the indeterminate state of a three-state box, counts as
            // unchecked, so MountVHD is true only for an explicit check.
            restoreTask.MountVHD = (MountRestoreDriveCheckBox.IsChecked.HasValue && MountRestoreDriveCheckBox.IsChecked.Value);
        }

        public sealed override void Localize()
        {
            VhdRestoreLocalize = ResourceStrings.GetString(Constants.Messages.VHD_RESTORE);
            MountDriveLocalize = ResourceStrings.GetString(Constants.Messages.MOUNT_RESTORED_DRIVE);
        }
    }
}
