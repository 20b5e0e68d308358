/*
 * Offers the restore method for a MAPI restore in a combo box and writes the chosen method into a
 * restore task. Outside the designer, the constructor fills three options, each tagged with a
 * PluginRestoreMethod. SetDialogMode then trims the options for MAPI mode according to the remote
 * settings and selects the first one. Visit reads the tag of the selected option back into the
 * task.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using GarneVio.Business.RestoreTask;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Client.Wpf.Resotre.Helpers;
using GarneVio.Client.WpfForms.Abstract;
using GarneVio.Resources;

namespace GarneVio.Client.Facade.Wpf.Resotre.RestoreControls
{
    /// <summary>
    /// Interaction logic for RestoreMapiControl.xaml
    /// </summary>
    public partial class RestoreMapiControl : BaseControl
    {
        /// <summary>
        /// SetDialogMode uses this helper to drop options from MapiRestoreOptionItems by their
        /// PluginRestoreMethod tag.
        /// </summary>
        private readonly ComboBoxHelper comboBoxHelper = new ComboBoxHelper();
        public static readonly DependencyProperty MapiRestoreOptionItemsProperty =
            DependencyProperty.Register("MapiRestoreOptionItems", typeof(List<ComboBoxItem>), typeof(RestoreMapiControl), new PropertyMetadata(new List<ComboBoxItem>()));

        public RestoreMapiControl()
        {
            InitializeComponent();
            // In the designer, localization and option filling are skipped, so the list stays
            // empty.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Localize();
                FillComponents();
            }
            DataContext = this;
        }

        public string RestoreToExchangeServer { get; set; }

        public List<ComboBoxItem> MapiRestoreOptionItems
        {
            get { return (List<ComboBoxItem>)GetValue(MapiRestoreOptionItemsProperty); }
            set { SetValue(MapiRestoreOptionItemsProperty, value); }
        }

        private void FillComponents()
        {
            // Option order matters: MapiIS comes first, so index 0 selects it both when all three
            // options are present and after the two PST options are removed.
            MapiRestoreOptionItems = new List<ComboBoxItem>
                    {
                        new ComboBoxItem
                        {
                            Content = ResourceStrings.GetString("DIALOG_DONOTCREATE_DATABASE"),
                            Tag = PluginRestoreMethod.MapiIS
                        },
                        new ComboBoxItem
                        {
                            Content = ResourceStrings.GetString("RESTORELOCATIONMAPIORIGINAL"),
                            Tag = PluginRestoreMethod.PstOriginalLocation
                        },
                        new ComboBoxItem
                        {
                            Content = ResourceStrings.GetString("RESTORELOCATIONMAPINEWITEM"),
                            Tag = PluginRestoreMethod.PstNewDir
                        }
                    };
        }

        public void SetDialogMode(RestoreDialogMode mode, IList<FileVersion> versions, TreeNode node)
        {
            switch (mode)
            {
                // Modes other than Mapi leave the options and the selection untouched.
                case RestoreDialogMode.Efs:
                    break;
                case RestoreDialogMode.Mapi:
                    // MAPI counts as enabled only when it is activated and the user profile is not
                    // Standard; otherwise both PST options are removed, leaving only the MapiIS
                    // option.
                    var isMapiEnabled = RemoteServiceSettings.Settings.ActivateMAPI &&
                                        RemoteServiceSettings.Settings.UserProfile != UserProfileTypes.Standard;
                    if (!isMapiEnabled)
                    {
                        this.comboBoxHelper.Remove(PluginRestoreMethod.PstOriginalLocation,
                        MapiRestoreOptionItems);
                        this.comboBoxHelper.Remove(PluginRestoreMethod.PstNewDir,
                        MapiRestoreOptionItems);
                    }
                    // Selects the first option after any removal, so Visit normally finds a
                    // selection.
                    CbMapiRestoreType.SelectedIndex = 0;
                    break;
                case RestoreDialogMode.VMWare:
                    break;
                case RestoreDialogMode.HyperV:
                    break;
                case RestoreDialogMode.SystemState:
                    break;
                default:
                    break;
            }
        }

        public override sealed void Localize()
        {
            RestoreToExchangeServer = ResourceStrings.GetString("DIALOG_RESTORE_MAPI");
        }

        internal void Visit(RestoreTask restoreTask, RestoreDialogMode dialogMode)
        {

            var selectedItem = CbMapiRestoreType.SelectedItem as ComboBoxItem;
            // Falls back to MapiIS when nothing is selected or the selected item's tag is not a
            // PluginRestoreMethod.
            var restoreMethod = selectedItem != null && selectedItem.Tag is PluginRestoreMethod
                    ? (PluginRestoreMethod)selectedItem.Tag
                    : PluginRestoreMethod.MapiIS;

            restoreTask.PluginRestoreType = restoreMethod;
        }
    }
}
