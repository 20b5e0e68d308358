/*
 * Picks the version to restore: the latest, or one of the versions the server keeps. A single file
 * restores the picked version; anything else restores as it was on the picked version's date.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using GarneVio.Business.RestoreTask;
using GarneVio.Client.Wpf.Resotre;
using GarneVio.Client.WpfForms.Abstract;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Resources;

namespace GarneVio.Client.Facade.Wpf.Resotre.RestoreControls
{
    public partial class RestoreVersionControl : BaseControl, IRestoreTaskVisitor
    {
        public RestoreVersionControl()
        {
            InitializeComponent();
            Localize();
        }

        public override void Localize()
        {
            LblVersion.Content = ResourceStrings.GetString("VERSION");
        }

        public void FillData(RestoreDialogMode mode, IList<FileVersion> versions, IList<FileVersion> mapiVersions)
        {
            // Clearing first lets FillData run again without piling up entries; index 0 is then
            // the latest-version item, which has no Tag.
            CbVersions.Items.Clear();
            CbVersions.Items.Add(new ComboBoxItem { Content = ResourceStrings.GetString("RESTOREOPTIONSDLG_LATESTVERSION") });
            // Mapi mode lists mapiVersions and any other mode lists versions; a null list adds
            // nothing, leaving only the latest item.
            foreach (FileVersion version in (mode == RestoreDialogMode.Mapi ? mapiVersions : versions) ?? new FileVersion[0])
            {
                CbVersions.Items.Add(new ComboBoxItem { Content = version.dateChanged.ToString(), Tag = version });
            }

            CbVersions.SelectedIndex = 0;
        }

        public void SetDialogMode(RestoreDialogMode mode)
        {
            // Enabled only when at least one real version follows the latest item, so it depends
            // on FillData having run first.
            IsEnabled = CbVersions.Items.Count > 1;
        }

        public void Visit(RestoreTask restoreTask, RestoreDialogMode mode)
        {
            // The latest item, or no selection, gives null and leaves the task unchanged; picking
            // a dated version sets RestoreFileVersion in SingleFile mode and otherwise sets
            // RestoreDate to that version's date.
            var version = ((ComboBoxItem)CbVersions.SelectedItem)?.Tag as FileVersion;
            if (version == null) return;
            if (mode == RestoreDialogMode.SingleFile) restoreTask.RestoreFileVersion = version;
            else restoreTask.RestoreDate = version.dateChanged;
        }
    }
}
