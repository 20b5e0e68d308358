/*
 * Lets the user pick how a restore treats files that already exist, and writes that choice into a
 * restore task. SetDialogMode rebuilds the list of choices for the kind of restore being shown,
 * and it selects the first entry. Each entry keeps its OverwriteStatus in Tag, so Visit can read
 * the chosen rule back from the combo box. If nothing usable is selected, Visit falls back to Ask.
 */
namespace GarneVio.Client.Facade.Wpf.Resotre.RestoreControls
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    using GarneVio.Business.Common;
    using GarneVio.Business.RestoreTask;
    using GarneVio.Client.Wpf.Resotre;
    using GarneVio.Client.WpfForms.Abstract;
    using GarneVio.Resources;

    /// <summary>
    /// Interaction logic for OverwriteControl.xaml
    /// </summary>
    public partial class OverwriteControl : BaseControl, IRestoreTaskVisitor
    {
        #region Public Properties

        /// <summary>
        /// The list is changed in place by SetDialogMode rather than replaced, so the items come
        /// from whatever list this property holds at that moment.
        /// </summary>
        public List<ComboBoxItem> OverwriteStatusItems
        {
            get
            {
                return (List<ComboBoxItem>)this.GetValue(OverwriteStatusItemsProperty);
            }

            set
            {
                this.SetValue(OverwriteStatusItemsProperty, value);
            }
        }

        public static readonly DependencyProperty OverwriteStatusItemsProperty =
            DependencyProperty.Register(
                "OverwriteStatusItems",
                typeof(List<ComboBoxItem>),
                typeof(RestoreLocationControl),
                new PropertyMetadata(new List<ComboBoxItem>()));
        public string TbOverwriteRule { get; private set; }

        #endregion

        /// <summary>
        /// Content holds the localized text the user sees, and Tag holds the enum value that Visit
        /// reads back. A status outside the four cases gives null.
        /// </summary>
        private ComboBoxItem GetComboBoxItemByOverwriteStatus(OverwriteStatus status)
        {
            switch (status)
            {
                case OverwriteStatus.Ask:
                    return new ComboBoxItem { Content = ResourceStrings.GetString("ASKFORACTION"), Tag = OverwriteStatus.Ask };

                case OverwriteStatus.Overwrite:
                    return new ComboBoxItem { Content = ResourceStrings.GetString("OVERWRITE"), Tag = OverwriteStatus.Overwrite };

                case OverwriteStatus.Rename:
                    return new ComboBoxItem { Content = ResourceStrings.GetString("RENAME"), Tag = OverwriteStatus.Rename };
                case OverwriteStatus.Skip:
                    return new ComboBoxItem { Content = ResourceStrings.GetString("SKIP"), Tag = OverwriteStatus.Skip };

                default:
                    return null;
            }
        }

        /// <summary>
        /// File, folder, database and both Exchange modes get four entries in the order Ask,
        /// Overwrite, Rename, Skip. System state and both Hyper-V modes get Overwrite only. Any
        /// other mode leaves the list empty.
        /// </summary>
        public void SetDialogMode(RestoreDialogMode mode)
        {
            this.OverwriteStatusItems.Clear();

            switch (mode)
            {
                case RestoreDialogMode.SingleFile:
                case RestoreDialogMode.FileSystemItems:
                case RestoreDialogMode.Folder:
                    this.OverwriteStatusItems.Add(this.GetComboBoxItemByOverwriteStatus(OverwriteStatus.Ask));
                    this.OverwriteStatusItems.Add(this.GetComboBoxItemByOverwriteStatus(OverwriteStatus.Overwrite));
                    this.OverwriteStatusItems.Add(this.GetComboBoxItemByOverwriteStatus(OverwriteStatus.Rename));
                    this.OverwriteStatusItems.Add(this.GetComboBoxItemByOverwriteStatus(OverwriteStatus.Skip));
                    break;

                case RestoreDialogMode.Database:
                    this.OverwriteStatusItems.Add(this.GetComboBoxItemByOverwriteStatus(OverwriteStatus.Ask));
                    this.OverwriteStatusItems.Add(this.GetComboBoxItemByOverwriteStatus(OverwriteStatus.Overwrite));
                    this.OverwriteStatusItems.Add(this.GetComboBoxItemByOverwriteStatus(OverwriteStatus.Rename));
                    this.OverwriteStatusItems.Add(this.GetComboBoxItemByOverwriteStatus(OverwriteStatus.Skip));
                    break;

                case RestoreDialogMode.ExchangeEse:
                    this.OverwriteStatusItems.Add(this.GetComboBoxItemByOverwriteStatus(OverwriteStatus.Ask));
                    this.OverwriteStatusItems.Add(this.GetComboBoxItemByOverwriteStatus(OverwriteStatus.Overwrite));
                    this.OverwriteStatusItems.Add(this.GetComboBoxItemByOverwriteStatus(OverwriteStatus.Rename));
                    this.OverwriteStatusItems.Add(this.GetComboBoxItemByOverwriteStatus(OverwriteStatus.Skip)); 
                    break;

                case RestoreDialogMode.ExchangeVss:
                    this.OverwriteStatusItems.Add(this.GetComboBoxItemByOverwriteStatus(OverwriteStatus.Ask));
                    this.OverwriteStatusItems.Add(this.GetComboBoxItemByOverwriteStatus(OverwriteStatus.Overwrite));
                    this.OverwriteStatusItems.Add(this.GetComboBoxItemByOverwriteStatus(OverwriteStatus.Rename));
                    this.OverwriteStatusItems.Add(this.GetComboBoxItemByOverwriteStatus(OverwriteStatus.Skip));
                    break;

                case RestoreDialogMode.SystemState:
                    this.OverwriteStatusItems.Add(this.GetComboBoxItemByOverwriteStatus(OverwriteStatus.Overwrite));
                    break;

                case RestoreDialogMode.HyperV_VM:
                    this.OverwriteStatusItems.Add(this.GetComboBoxItemByOverwriteStatus(OverwriteStatus.Overwrite));
                    break;

                case RestoreDialogMode.HyperV_VHD:
                    this.OverwriteStatusItems.Add(this.GetComboBoxItemByOverwriteStatus(OverwriteStatus.Overwrite));
                    break;
            }

            // Index 0 is the first entry added above, so the default is Ask for the four-entry
            // modes and Overwrite for the single-entry ones.
            this.CbOverride.SelectedIndex = 0;
        }

        public OverwriteControl()
        {
            // Each control gets its own list here, before the XAML is loaded. Without it, the
            // property would return the one default list held in the metadata, and every instance
            // would share it.
            this.OverwriteStatusItems = new List<ComboBoxItem>();
            this.InitializeComponent();
            // Resource lookup is skipped in the designer, so TbOverwriteRule stays unset there.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.Localize();
            }

            // XAML bindings resolve against this control's own properties, such as
            // OverwriteStatusItems and TbOverwriteRule.
            this.DataContext = this;
        }

        public sealed override void Localize()
        {
            this.TbOverwriteRule = ResourceStrings.GetString("RESTOREOVERWRITE");
        }

        /// <summary>
        /// Copies the selected rule into the task. If no item is selected, or the item's Tag is not
        /// an OverwriteStatus, the task gets Ask.
        /// </summary>
        public void Visit(RestoreTask restoreTask, RestoreDialogMode mode)
        {
            var comboBoxItem = this.CbOverride.SelectedItem as ComboBoxItem;

            OverwriteStatus rule = comboBoxItem != null && comboBoxItem.Tag is OverwriteStatus
                                         ? (OverwriteStatus)comboBoxItem.Tag
                                         : OverwriteStatus.Ask;
            restoreTask.Rules = rule;
        }
    }
}
