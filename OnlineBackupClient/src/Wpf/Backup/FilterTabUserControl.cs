/*
 * Edits a backup task's file filters: a filter type picked in CmbFilterType and two FilterItem
 * collections, the except list shown in LstFiles and the only-files list in LstOnlyFiles.
 * UpdateView loads the hidden-files box, both lists and the type from the task's plug-in settings,
 * using the service's default filters when the stored except list is empty. The add and remove
 * buttons change the bound collections in place. SaveTaskInformation writes the settings back only
 * when IsFilterModified finds a difference, and it keeps just the list that the chosen type uses.
 */
#region Libraries

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using GarneVio.Business;
using GarneVio.Business.Common;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Client.Wpf.Facade.Dialogs;
using GarneVio.DomainObjects.Filters;
using GarneVio.Entities.Filtering;
using GarneVio.Resources;

#endregion

namespace GarneVio.Client.Wpf.Backup
{
    /// <summary>
    /// Interaction logic for FilterTabUserControl.xaml
    /// </summary>
    public partial class FilterTabUserControl
    {
        /// <summary>
        /// Holds one collection per list type, created once by AssociateFilterTypes; the same
        /// objects stay bound, so the code clears and refills them rather than replacing them.
        /// </summary>
        private readonly IDictionary<DataFilterType, ObservableCollection<FilterItem>> filters = new Dictionary<DataFilterType, ObservableCollection<FilterItem>>();
                
        public FilterTabUserControl()
        {
            InitializeComponent();

            // In the designer the constructor stops after InitializeComponent, which leaves
            // filters empty.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Localize();
                DataContext = new FilterTabUserControlViewModel();
                // Localize registers the FilterItem templates before any item is shown, and
                // AssociateFilterTypes must run before UpdateView or any button handler, because
                // all of them index filters by key.
                AssociateFilterTypes();
            }
        }

        public void UpdateView(AbstractSchedulePluginTask task)
        {
           // The box is set from the task's ShowHiddenFiles property, while IsFilterModified
           // compares it against the serialized ShowHiddenFiles plug-in setting.
           CheckBoxHiddenFiles.IsChecked = task.ShowHiddenFiles;
           ClearFilter();

            //Populate patterns from current backup
           List<FilterItem> existingFiles = ObjectSerializer.DeserializeObject<List<FilterItem>>(task.PluginTask.Get("ExceptFilesFilter"));
           // An empty stored except list is replaced by the service's default filters; they are
           // copied into the collection, so adding or removing items here leaves the default list
           // itself unchanged.
           if (!existingFiles.Any()) //no filters in the plugin task - use of default from recent setting
           {
                existingFiles = RemoteServiceSettings.Settings.DefaultFilters;
           }
            foreach (FilterItem filter in existingFiles)
            {
                filters[DataFilterType.ExceptFiles].Add(filter);
            }

            // The only-files list has no fallback, so an empty stored list stays empty.
            List<FilterItem> onlyfiles = ObjectSerializer.DeserializeObject<List<FilterItem>>(task.PluginTask.Get("OnlyFilesFilter"));
            foreach (FilterItem filter in onlyfiles)
            {
                filters[DataFilterType.OnlyFiles].Add(filter);
            }

            DataBind();
            FileFilterType = ObjectSerializer.DeserializeObject<DataFilterType>(task.PluginTask.Get("FilterType"));
        }

        /// <summary>
        /// Localize the template given to the filters.
        /// </summary>
        private void Localize()
        {
            // FilterItem's templates are cleared before the three are added, so each new control
            // starts them over with the current strings.
            FilterItem.ClrearTemplates();
            FilterItem.AddFilterItemTemplate(FilterItemType.AnyType, ResourceStrings.GetString("FILTER_ANYTYPEFORMAT"));
            FilterItem.AddFilterItemTemplate(FilterItemType.Folder, ResourceStrings.GetString("FILTER_FOLDERFORMAT"));
            FilterItem.AddFilterItemTemplate(FilterItemType.Pattern, ResourceStrings.GetString("FILTER_PATHPATTERNFORMAT"));
        }

        private void DataBind()
        {
            // Setting ItemsSource to null first forces both lists to rebind even when the same
            // collections are assigned again.
            LstFiles.ItemsSource = null;
            LstOnlyFiles.ItemsSource = null;

            LstFiles.ItemsSource = filters[DataFilterType.ExceptFiles];
            LstOnlyFiles.ItemsSource = filters[DataFilterType.OnlyFiles];
        } 

        private void ClearFilter()
        {
            foreach (var item in filters)
            {
                item.Value.Clear();
            }
        }

        /// <summary>
        /// initialize the different sort of filters
        /// </summary>
        private void AssociateFilterTypes()
        {
            // Dictionary.Add throws on a repeated key, so this runs only once, from the
            // constructor.
            filters.Add(DataFilterType.ExceptFiles, new ObservableCollection<FilterItem>());
            filters.Add(DataFilterType.OnlyFiles, new ObservableCollection<FilterItem>());
        }

        //Click handler

        private void BtnAddFolderClick(object sender, RoutedEventArgs e)
        {
            string folder = Win32Helper.BrowseForFolder(string.Empty);
            if (!string.IsNullOrEmpty(folder))
            {
                AddPatternToList(new FilterItem { Content = folder, Type = FilterItemType.Folder }, DataFilterType.ExceptFiles);
            }
        }

        private void AddPatternToList(FilterItem filterItem, DataFilterType dataFilterType)
        {
            // Duplicates are skipped by Contains, which uses FilterItem's equality, and new items
            // go to the top of the list.
            if (!filters[dataFilterType].Contains(filterItem))
            {
                filters[dataFilterType].Insert(0, filterItem);
            }
        }

        private void BtnAddTypesClick(object sender, RoutedEventArgs e)
        {
            var dialog = new WpfInputDialog(ResourceStrings.GetString("FILTER_INPUTFILETYPESTITLE"), ResourceStrings.GetString("FILTER_FILECOMMENT"));
            dialog.ShowDialog();
            // DialogResult is a nullable bool, so only true adds the entry, and InputResult is
            // added as typed.
            if (dialog.DialogResult != null && dialog.DialogResult.Value)
            {
                AddPatternToList(new FilterItem { Content = dialog.InputResult, Type = FilterItemType.AnyType}, DataFilterType.ExceptFiles);
            }
        }

        private void BtnAddPatternClick(object sender, RoutedEventArgs e)
        {
            var dialog = new WpfInputDialog(ResourceStrings.GetString("FILTER_INPUTPATTERNTITLE"),ResourceStrings.GetString("FILTER_FOLDERCOMMENT"));
            dialog.ShowDialog();
            if (dialog.DialogResult != null && dialog.DialogResult.Value)
            {
                // Patterns, like the folder and types buttons above, feed the except list; only
                // the only-files types button feeds the other list.
                AddPatternToList(new FilterItem { Content = dialog.InputResult, Type = FilterItemType.Pattern }, DataFilterType.ExceptFiles);
            }
        }

        /// <summary>
        /// Event called when remove file button is clicked.
        /// </summary>
        private void BtnRemoveClick(object sender, RoutedEventArgs e)
        {
            // Removing an item from the bound collection also drops it from SelectedItems, so
            // taking index 0 on each pass works through the selection.
            while (LstFiles.SelectedItems.Count > 0)
            {
                filters[DataFilterType.ExceptFiles].Remove((FilterItem)LstFiles.SelectedItems[0]);
            }
        }

        private void btnAddTypesOnlyFiles_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new WpfInputDialog(ResourceStrings.GetString("FILTER_INPUTFILETYPESTITLE"), ResourceStrings.GetString("FILTER_FILECOMMENT"));
            dialog.ShowDialog();
            
            if (dialog.DialogResult!= null && dialog.DialogResult.Value)
            {
                AddPatternToList(new FilterItem { Content = dialog.InputResult, Type = FilterItemType.AnyType}, DataFilterType.OnlyFiles);
            }
        }

        private void btnRemoveOnlyFiles_Click(object sender, RoutedEventArgs e)
        {
            while (LstOnlyFiles.SelectedItems.Count > 0)
            {
                filters[DataFilterType.OnlyFiles].Remove((FilterItem)LstOnlyFiles.SelectedItems[0]);
            }
        }

        /// <summary>
        /// Get/Set file filter type
        /// </summary>
        private DataFilterType FileFilterType
        {
            // The enum's numeric value is the combo box index, so CmbFilterType's items must keep
            // DataFilterType's order.
            get { return (DataFilterType)CmbFilterType.SelectedIndex; }
            set { CmbFilterType.SelectedIndex = (int)value; }
        }

        public void SaveTaskInformation(AbstractSchedulePluginTask task)
        {
            if (task != null)
            {
                // Nothing is written when the task already matches the screen, so its stored
                // settings stay as they were.
                if (IsFilterModified(task))
                {
                    if (CheckBoxHiddenFiles.IsChecked != null)
                    {
                        // A null checkbox state leaves ShowHiddenFiles as it was.
                        task.ShowHiddenFiles = (bool)CheckBoxHiddenFiles.IsChecked;
                    }

                    task.PluginTask.Set("FilterType", ObjectSerializer.SerializeObject(FileFilterType));

                    List<FilterItem> exceptFilter = null;
                    List<FilterItem> onlyFilter = null;

                    // Only the list the chosen type uses is kept and the other is saved empty; for
                    // example, OnlyFiles with two items saves both in OnlyFilesFilter and an empty
                    // ExceptFilesFilter.
                    switch (FileFilterType)
                    {
                        case DataFilterType.AllFiles:
                            exceptFilter = new List<FilterItem>();
                            onlyFilter = new List<FilterItem>();
                            break;

                        case DataFilterType.ExceptFiles:
                            exceptFilter = filters[DataFilterType.ExceptFiles].ToList();
                            onlyFilter = new List<FilterItem>();
                            break;

                        case DataFilterType.OnlyFiles:
                            exceptFilter = new List<FilterItem>();
                            onlyFilter = filters[DataFilterType.OnlyFiles].ToList();
                            break;
                    }
                    task.PluginTask.Set("ExceptFilesFilter", ObjectSerializer.SerializeObject(exceptFilter));
                    task.PluginTask.Set("OnlyFilesFilter", ObjectSerializer.SerializeObject(onlyFilter));
                }
            }
        }

        public void PluginTaskResourceTypeChanged(PluginTaskResourceType type)
        {
            // File resources default to the except list and may pick any type; any other resource
            // is forced to AllFiles with the box disabled, so a save then stores both lists empty.
            bool isResourceForFiles = type == PluginTaskResourceType.File;
            if (isResourceForFiles)
            {
                FileFilterType = DataFilterType.ExceptFiles;
            }
            else
            {
                FileFilterType = DataFilterType.AllFiles;
            }
            CmbFilterType.IsEnabled = isResourceForFiles;
        }

        private bool IsFilterModified(AbstractSchedulePluginTask task)
        {
            // The hidden-files state is read from the ShowHiddenFiles plug-in setting, not from
            // the task property that UpdateView shows.
            var showHiddenFile = ObjectSerializer.DeserializeObject<bool>(task.PluginTask.Get("ShowHiddenFiles"));
            var currentFilterType =  ObjectSerializer.DeserializeObject<DataFilterType>(task.PluginTask.Get("FilterType"));
            var currentExceptList = ObjectSerializer.DeserializeObject<List<FilterItem>>(task.PluginTask.Get("ExceptFilesFilter"));
            var currentOnlyList = ObjectSerializer.DeserializeObject<List<FilterItem>>(task.PluginTask.Get("OnlyFilesFilter"));
            
            bool isDifferent = false;
            
            // A null checkbox state always counts as a change.
            isDifferent |= (showHiddenFile != CheckBoxHiddenFiles.IsChecked || CheckBoxHiddenFiles.IsChecked == null);
            isDifferent |= (currentFilterType != FileFilterType);
            // The count checks come first, and only when the counts agree is each item on screen
            // looked up in the stored list; for example, stored a, b against shown a, c differs at
            // c.
            isDifferent |= currentExceptList.Count != LstFiles.Items.Count;
            isDifferent |= currentOnlyList.Count != LstOnlyFiles.Items.Count;

            if (!isDifferent)
            {
                foreach (var item in filters[DataFilterType.ExceptFiles])
                {
                    if (!currentExceptList.Contains(item))
                    {
                        isDifferent = true;
                        break;
                    }
                }
            }

            if (!isDifferent)
            {
                foreach (var item in filters[DataFilterType.OnlyFiles])
                {
                    if (!currentOnlyList.Contains(item))
                    {
                        isDifferent = true;
                        break;
                    }
                }
            }

            return isDifferent;
        }
    }
}
