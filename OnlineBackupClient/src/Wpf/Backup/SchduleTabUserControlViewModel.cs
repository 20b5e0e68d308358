/*
 * Holds the localized caption strings that the schedule tab's XAML binds to through its
 * DataContext. All values are read from ResourceStrings once, in the constructor. The class raises
 * no change notifications, so the shown captions stay as they were when it was built. The day
 * names use the same resource keys as the control's spinner caption list.
 */
using GarneVio.Resources;

namespace GarneVio.Client.Wpf.Backup
{
    public class SchduleTabUserControlViewModel
    {
        public string PerformThisTask { get; set; }

        public string ScheduleBackupTask { get; set; }

        public string ScheduleTabCaption { get; set; }

        public string StartAt { get; set; }

        public string Week { get; set; }

        public string Day { get; set; }

        public string Date { get; set; }

        public string Hour { get; set; }

        public string Sunday { get; set; }

        public string Monday { get; set; }

        public string Tuesday { get; set; }

        public string Wednesday { get; set; }

        public string Thursday { get; set; }

        public string Friday { get; set; }

        public string Saturday { get; set; }

        public string ScheduledRuns { get; set; }

        public string RemoveButtonCaption { get; set; }

        public string AddButtonCaption { get; set; }

        public SchduleTabUserControlViewModel()
        {
            Localize();
        }

        /// <summary>
        /// Private and called only from the constructor, so setting up a new instance is the only
        /// way to reload the captions.
        /// </summary>
        private void Localize()
        {
            PerformThisTask = ResourceStrings.GetString("FREQLABEL");
            ScheduleBackupTask = ResourceStrings.GetString("SCHEDULE_BACKUP_TASK");
            ScheduleTabCaption = ResourceStrings.GetString("SCHEDULE_TAB_TEXT");
            StartAt = ResourceStrings.GetString("FREQUENCYPANEL");
            Week = ResourceStrings.GetString("WEEKLABEL");
            Day = ResourceStrings.GetString("DAYLABEL");
            Date = ResourceStrings.GetString("DATELABEL");
            // Hour and ScheduledRuns get a trailing colon because they are used as field labels.
            // The other captions are used unchanged.
            Hour = ResourceStrings.GetString("HOURLABEL") + ":";
            ScheduledRuns = ResourceStrings.GetString("SCHEDULED_RUNS") + ":";
            RemoveButtonCaption = ResourceStrings.GetString("REMOVE");
            AddButtonCaption = ResourceStrings.GetString("ADD");
            Monday = ResourceStrings.GetString("MONDAY");
            Tuesday = ResourceStrings.GetString("TUESDAY");
            Wednesday = ResourceStrings.GetString("WEDNESDAY");
            Thursday = ResourceStrings.GetString("THURSDAY");
            Friday = ResourceStrings.GetString("FRIDAY");
            Saturday = ResourceStrings.GetString("SATURDAY");
            Sunday = ResourceStrings.GetString("SUNDAY");
        }
    }
}
