/*
 * Holds the localized captions for a backup task properties window's tabs, buttons and title,
 * filled once from fixed resource keys when the object is constructed. The class does not
 * implement INotifyPropertyChanged, so values assigned after binding are not pushed to the UI.
 */
using GarneVio.Resources;

namespace GarneVio.Client.Wpf.Backup
{
    public class TaskPropertiesViewModel
    {
        public string GeneralTabCaption { get; set; }
        public string DataTabCaption { get; set; }
        public string ScheduleTabCaption { get; set; }
        /// <summary>
        /// The property name is spelled this way, and any binding path must use the same spelling.
        /// </summary>
        public string FilterTabCatpion { get; set; }
        public string AdvancedTabCaption {get;set; }
        public string OkAndStartButtonContent { get; set; }
        public string OkButtonContent { get; set; }
        public string CancelButtonContent { get; set; }
        public string ApplyButtonContent { get; set; }
        public string TaskPropertiesCaption { get; set; }

        public TaskPropertiesViewModel()
        {
            // Captions are set before any caller can bind to the instance, so a binding reads
            // finished values the first time.
            Localize();
        }

        private void Localize()
        {
            GeneralTabCaption = ResourceStrings.GetString("GENERAL_TAB_TEXT");
            DataTabCaption = ResourceStrings.GetString("DATA_TAB_TEXT");
            ScheduleTabCaption = ResourceStrings.GetString("SCHEDULE_TAB_TEXT");
            FilterTabCatpion = ResourceStrings.GetString("FILTER_TAB_TEXT");
            AdvancedTabCaption = ResourceStrings.GetString("ADVANCED_TAB_TEXT");
            OkButtonContent = ResourceStrings.GetString("BTNOK");
            OkAndStartButtonContent = ResourceStrings.GetString("BTNOKANDSTART");
            // The cancel button takes its text from the BTNCANCELBACKUP key, not from a generic
            // cancel key.
            CancelButtonContent = ResourceStrings.GetString("BTNCANCELBACKUP");
            ApplyButtonContent = ResourceStrings.GetString("BTNAPPLY");
            TaskPropertiesCaption = ResourceStrings.GetString("BACKUPTASK_DLGTITLE");
        }
    }
}
