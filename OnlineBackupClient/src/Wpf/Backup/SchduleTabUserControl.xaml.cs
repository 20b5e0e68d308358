/*
 * Edits the schedule of a backup task in a WPF tab. UpdateView loads a task's scheduler into the
 * controls: it selects the matching schedule type, then fills the time picker, date, weekday
 * checks, spinners or time list. The Bind*Back methods go the other way and build a fresh
 * scheduler of the selected type from the controls. IsTaskValid uses that scheduler to validate
 * and explain errors; SaveTaskInformation puts it onto the task. Localize must fill the week and
 * day caption lists before InitControls and the monthly spinners use them, because a caption's
 * position in its list is the stored value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GarneVio.Business.Scheduler;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Business.Scheduler.Schedulers;
using GarneVio.Business.Scheduler.Schedulers.Base;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.DomainObjects.ScheduleTime;
using GarneVio.Entities.Tasks;
using GarneVio.Client.WpfForms.Abstract;
using GarneVio.Resources;
using Xceed.Wpf.Toolkit;

namespace GarneVio.Client.Wpf.Backup
{
    /// <summary>
    /// Interaction logic for SchduleTabUserControl.xaml
    /// </summary>
    public partial class SchduleTabUserControl : BaseControl
    {
        /// <summary>
        /// Holds the localized captions; the constructor sets it as DataContext.
        /// </summary>
        private SchduleTabUserControlViewModel ViewModel { get; set; }

        public SchduleTabUserControl()
        {
            // Skipped in the designer, so no resources are read and no controls are set up there.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // InitializeComponent must come first because every later step touches named
                // controls from the XAML.
                InitializeComponent();
                ViewModel = new SchduleTabUserControlViewModel();
                DataContext = ViewModel;
                // Must run before InitControls, which reads daysCaptions[0] and weeksCaptions[0].
                Localize();
                CmbScheduleType.ItemsSource = PresentationHelper.GetScheduleTypeItems();
                InitControls();
            }
        }

        /// <summary>
        /// Each list is cleared before it is refilled, so calling this again never duplicates
        /// entries. The order of the captions matters: MonthlyScheduler.StartWeek and StartDay are
        /// indexes into these lists. Sunday is 0 and Saturday is 6, and the first week is 0.
        /// </summary>
        public override sealed void Localize()
        {
            weeksCaptions.Clear();
            weeksCaptions.Add(ResourceStrings.GetString("FIRST"));
            weeksCaptions.Add(ResourceStrings.GetString("SECOND"));
            weeksCaptions.Add(ResourceStrings.GetString("THIRD"));
            weeksCaptions.Add(ResourceStrings.GetString("FOURTH"));
            daysCaptions.Clear();
            daysCaptions.Add(ResourceStrings.GetString("SUNDAY"));
            daysCaptions.Add(ResourceStrings.GetString("MONDAY"));
            daysCaptions.Add(ResourceStrings.GetString("TUESDAY"));
            daysCaptions.Add(ResourceStrings.GetString("WEDNESDAY"));
            daysCaptions.Add(ResourceStrings.GetString("THURSDAY"));
            daysCaptions.Add(ResourceStrings.GetString("FRIDAY"));
            daysCaptions.Add(ResourceStrings.GetString("SATURDAY"));
        }

        /// <summary> Inits the controls. </summary>
        private void InitControls()
        {
            // The list box is bound to this collection, so adding to or removing from it updates
            // the displayed run times.
            TimeCollection = new ObservableCollection<TimeDo>();

            LstTimeList.ItemsSource = TimeCollection;
            SetButtonSpinnerValue(BsStartDay, daysCaptions[0]);
            SetButtonSpinnerValue(BsStartWeek, weeksCaptions[0]);
            DatePicker.SelectedDate = DateTime.Now.Date;
        }

        /// <summary> Sets the required task type. </summary>
        /// <param name="type">The type.</param>
        private void SetRequiredTaskType(ScheduleType type)
        {
            // Linear search for the combo item of the given type. If no item matches, the current
            // selection is left as it is.
            for (int itemIndex = 0; itemIndex < CmbScheduleType.Items.Count; itemIndex++)
            {
                var scheduleItem = (ScheduleItem)CmbScheduleType.Items[itemIndex];
                if (scheduleItem.Type == type)
                {
                    CmbScheduleType.SelectedIndex = itemIndex;
                    return;
                }
            }
        }

        /// <summary> Determines whether [is task valid]. </summary>
        /// <returns> <c>true</c> if [is task valid]; otherwise, <c>false</c>. </returns>
        public bool IsTaskValid()
        {
            // Builds a throwaway scheduler from the controls without touching any task. A type not
            // handled below leaves it null, and the method returns false.
            BaseScheduler scheduler = null;
            switch (((ScheduleItem)CmbScheduleType.SelectedItem).Type)
            {
                case ScheduleType.Once:
                    scheduler = BindOnceBack();
                    break;
                case ScheduleType.Weekly:
                    scheduler = BindWeeklyBack();
                    break;
                case ScheduleType.MultiDay:
                    scheduler = BindMultipleDailyBack();
                    break;
                case ScheduleType.Monthly:
                    scheduler = BindMonthlyBack();
                    break;
            }
            bool result = false;
            if (scheduler != null)
            {
                TaskValidationStatus validationStatus = scheduler.IsValid;
                if (validationStatus != TaskValidationStatus.OK)
                {
                    // Only failures reach ProcessValidation, which tells the user what is missing.
                    ProcessValidation(validationStatus);
                }

                result = (validationStatus == TaskValidationStatus.OK);
            }
            return result;
        }

        /// <summary> Processes the validation. </summary>
        /// <param name="taskValidationStatus"> The task validation status. </param>
        private void ProcessValidation(TaskValidationStatus taskValidationStatus)
        {
            // Focuses the control first, so the focus and tab changes below apply inside this tab.
            // Statuses not listed here show no message.
            Focus();

            switch (taskValidationStatus)
            {
                case TaskValidationStatus.MultipleDailyTimeNotSelected:
                    MessageDialogs.ShowInformationMessage(ResourceStrings.GetString("NO_TIMEITEM_SPECIFIED"), true);
                    BtnAdd.Focus();
                    break;
                case TaskValidationStatus.OnceBackupInThePast:
                    MessageDialogs.ShowInformationMessage(ResourceStrings.GetString("RUNONCE_DATE_ERROR"), true);
                    break;
                case TaskValidationStatus.MonthlyBackupDayNotSelected:
                    MessageDialogs.ShowInformationMessage(ResourceStrings.GetString("TASK_DAY_QUERY"), true);
                    tabItemDaily.IsSelected = true;
                    break;
                case TaskValidationStatus.WeeklyTimesNotSelected:
                    MessageDialogs.ShowInformationMessage(ResourceStrings.GetString("TASK_ONEDAY_REQUIRED"), true);
                    break;
                case TaskValidationStatus.MonthlyBackupWeekNotSelected:
                    MessageDialogs.ShowInformationMessage(ResourceStrings.GetString("TASK_WEEK_QUERY"), true);
                    tabItemWeekly.IsSelected = true;
                    break;
            }
        }

        public void UpdateView(AbstractSchedulePluginTask task)
        {
            // Sets the combo selection first; the switch below then reads the type from the combo
            // rather than from the task.
            SetRequiredTaskType(task.RealScheduler.ScheduleType);
            if (CmbScheduleType.SelectedItem != null)
            {
                var type = ((ScheduleItem)CmbScheduleType.SelectedItem).Type;
                switch (type)
                {
                    case ScheduleType.Once:
                        BindOnce(task);
                        break;
                    case ScheduleType.Weekly:
                        BindWeekly(task);
                        break;
                    case ScheduleType.MultiDay:
                        BindMultipleDaily(task);
                        break;
                    case ScheduleType.Monthly:
                        BindMonthly(task);
                        break;
                }
            }
        }

        /// <summary> Binds the monthly. </summary>
        /// <param name="task"> The task. </param>
        private void BindMonthly(AbstractSchedulePluginTask task)
        {
            // StartWeek must lie in 0..3 and StartDay in 0..6, the positions in the caption lists.
            TpTime.Value = GetScheduledTime((StartTimeScheduler)task.RealScheduler);
            var monthlyScheduler = (MonthlyScheduler)task.RealScheduler;
            SetButtonSpinnerValue(BsStartWeek, weeksCaptions[monthlyScheduler.StartWeek]);
            SetButtonSpinnerValue(BsStartDay, daysCaptions[monthlyScheduler.StartDay]);
        }

        /// <summary> Binds the multiple daily. </summary>
        /// <param name="task"> The task. </param>
        private void BindMultipleDaily(AbstractSchedulePluginTask task)
        {
            // Preloads the picker with a default 15 minutes from now, ready for adding a new time.
            // The stored times are appended to whatever TimeCollection already holds; it is not
            // cleared here.
            TpTime.Value = DateTime.Now.AddMinutes(15);
            foreach (TimeDo timeDo in ((MultipleDailyScheduler)task.RealScheduler).MultiTimes)
            {
                TimeCollection.Add(timeDo);
            }
        }

        /// <summary> Binds the weekly. </summary>
        /// <param name="task"> The task. </param>
        private void BindWeekly(AbstractSchedulePluginTask task)
        {
            TpTime.Value = GetScheduledTime((StartTimeScheduler)task.RealScheduler);

            BindDaysChecks(((WeeklyScheduler)task.RealScheduler).StartDays);
        }

        /// <summary> Binds the days checks. </summary>
        /// <param name="startDays"> The start days. </param>
        private void BindDaysChecks(ICollection<int> startDays)
        {
            // Weekdays are numbered Monday=1 through Sunday=7, matching BindWeeklyBack. This
            // differs from the monthly day index, where Sunday is 0.
            ChkMonday.IsChecked = startDays.Contains(1);
            ChkTuesday.IsChecked = startDays.Contains(2);
            ChkWednesday.IsChecked = startDays.Contains(3);
            ChkThursday.IsChecked = startDays.Contains(4);
            ChkFriday.IsChecked = startDays.Contains(5);
            ChkSaturday.IsChecked = startDays.Contains(6);
            ChkSunday.IsChecked = startDays.Contains(7);
        }

        /// <summary> Binds the once. </summary>
        /// <param name="task"> The task. </param>
        private void BindOnce(AbstractSchedulePluginTask task)
        {
            TpTime.Value = GetScheduledTime((StartTimeScheduler)task.RealScheduler);
            DatePicker.SelectedDate = ((OnceScheduler)task.RealScheduler).SelectedRunDate;
        }

        /// <summary> Gets the scheduled time. </summary>
        /// <param name="scheduler"> The scheduler. </param>
        /// <returns> scheduled time </returns>
        private DateTime GetScheduledTime(StartTimeScheduler scheduler)
        {
            // Only the hour and minute come from the scheduler, on a fixed date. The Bind*Back
            // methods read back only Hour and Minute from the picker.
            return new DateTime(1990, 5, 1, scheduler.StartHour, scheduler.StartMinute, 0);
        }

        /// <summary> Handles the Click event of the btnAdd control. </summary>
        /// <param name="sender"> The source of the event. </param>
        /// <param name="e"> The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data. </param>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // An empty picker adds nothing.
            if (TpTime.Value != null)
            {
                var timeDo = new TimeDo(TpTime.Value.Value);
                // A time is skipped if IndexOf, which uses TimeDo's equality, already finds it.
                if (TimeCollection.IndexOf(timeDo) == -1)
                {
                    TimeCollection.Add(timeDo);
                }
            }
        }

        /// <summary> Btns the remove click. </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="e"> The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data. </param>
        private void BtnRemoveClick(object sender, RoutedEventArgs e)
        {
            // Always removes the first selected item until none are left. Removing an item from
            // the bound collection also drops it from SelectedItems, so the loop ends. It also
            // never walks a collection while that collection is changing.
            while (LstTimeList.SelectedItems.Count > 0)
            {
                TimeCollection.Remove((TimeDo)LstTimeList.SelectedItems[0]);
            }
        }

        /// <summary> Gets or sets the scheduled run times. </summary>
        /// <value> The scheduled run times. </value>
        public ObservableCollection<TimeDo> TimeCollection { get; set; }

        /// <summary>
        /// Field initializers run before the constructor, so both lists exist when Localize fills
        /// them.
        /// </summary>
        private readonly List<string> weeksCaptions = new List<string>();
        private readonly List<string> daysCaptions = new List<string>();

        /// <summary> Binds the once back. </summary>
        private OnceScheduler BindOnceBack()
        {
            var scheduler = new OnceScheduler();
            // Captures the fresh scheduler's default run date so the next check can tell whether
            // the picked date or time moved it.
            DateTime prevRunDate = scheduler.SelectedRunDate;
            if (TpTime.Value != null)
            {
                scheduler.StartHour = TpTime.Value.Value.Hour;
                scheduler.StartMinute = TpTime.Value.Value.Minute;
            }
            if (DatePicker.SelectedDate != null)
            {

                scheduler.StartYear = DatePicker.SelectedDate.Value.Year;
                scheduler.StartMonth = DatePicker.SelectedDate.Value.Month;
                scheduler.StartDay = DatePicker.SelectedDate.Value.Day;
            }
            // When the resulting SelectedRunDate differs from the default, RunOnceDone is set to
            // false.
            if (scheduler.SelectedRunDate != prevRunDate)
            {
                scheduler.RunOnceDone = false;
            }
            return scheduler;
        }

        /// <summary> Binds the weekly back. </summary>
        private WeeklyScheduler BindWeeklyBack()
        {
            var scheduler = new WeeklyScheduler();

            // A null IsChecked, the indeterminate state, counts as unchecked below, just like
            // false. Checked days are added in Monday=1 to Sunday=7 order.
            scheduler.StartDays.Clear();
            if (ChkMonday.IsChecked != null)
            {
                if (ChkMonday.IsChecked.Value)
                {
                    scheduler.StartDays.Add(1);
                }
            }
            if (ChkTuesday.IsChecked != null)
            {
                if (ChkTuesday.IsChecked.Value)
                {
                    scheduler.StartDays.Add(2);
                }
            }
            if (ChkWednesday.IsChecked != null)
            {
                if (ChkWednesday.IsChecked.Value)
                {
                    scheduler.StartDays.Add(3);
                }
            }
            if (ChkThursday.IsChecked != null)
            {
                if (ChkThursday.IsChecked.Value)
                {
                    scheduler.StartDays.Add(4);
                }
            }
            if (ChkFriday.IsChecked != null)
            {
                if (ChkFriday.IsChecked.Value)
                {
                    scheduler.StartDays.Add(5);
                }
            }
            if (ChkSaturday.IsChecked != null)
            {
                if (ChkSaturday.IsChecked.Value)
                {
                    scheduler.StartDays.Add(6);
                }
            }
            if (ChkSunday.IsChecked != null)
            {
                if (ChkSunday.IsChecked.Value)
                {
                    scheduler.StartDays.Add(7);
                }
            }

            // With an empty picker, StartHour and StartMinute keep the scheduler's defaults.
            if (TpTime.Value != null)
            {
                scheduler.StartHour = TpTime.Value.Value.Hour;
                scheduler.StartMinute = TpTime.Value.Value.Minute;
            }
            return scheduler;
        }

        /// <summary> Binds the multiple daily back. </summary>
        /// <returns> res  info</returns>
        private MultipleDailyScheduler BindMultipleDailyBack()
        {
            var scheduler = new MultipleDailyScheduler();
            // Copies the current list contents, so later edits to TimeCollection do not reach this
            // scheduler.
            scheduler.MultiTimes.AddRange(TimeCollection);
            return scheduler;
        }

        /// <summary> Binds the monthly back. </summary>
        private MonthlyScheduler BindMonthlyBack()
        {
            var scheduler = new MonthlyScheduler();
            var content = BsStartDay.Content as TextBox;
            if (content != null)
            {
                // List.IndexOf gives -1 when the text matches no caption. Otherwise the position
                // is the stored value, for example "MONDAY"'s caption gives 1.
                scheduler.StartDay = daysCaptions.IndexOf(content.Text);
            }
            content = BsStartWeek.Content as TextBox;
            if (content != null)
            {
                scheduler.StartWeek = weeksCaptions.IndexOf(content.Text);
            }
            if (TpTime.Value != null)
            {
                scheduler.StartHour = TpTime.Value.Value.Hour;
                scheduler.StartMinute = TpTime.Value.Value.Minute;
            }
            return scheduler;
        }

        /// <summary> Saves the scheduler information. </summary>
        public void SaveTaskInformation(AbstractSchedulePluginTask task)
        {
            // Each Bind*Back call returns a new scheduler, so LastStart is read from the old one
            // first. It is copied onto the replacement afterwards; otherwise the previous run time
            // would be lost.
            DateTime prevTaskTime = task.RealScheduler.LastStart;
            ScheduleType value = ((ScheduleItem)CmbScheduleType.SelectedItem).Type;
            switch (value)
            {
                case ScheduleType.Once:
                    task.RealScheduler = BindOnceBack();
                    break;
                case ScheduleType.Weekly:
                    task.RealScheduler = BindWeeklyBack();
                    break;
                case ScheduleType.MultiDay:
                    task.RealScheduler = BindMultipleDailyBack();
                    break;
                case ScheduleType.Monthly:
                    task.RealScheduler = BindMonthlyBack();
                    break;
            }
            task.RealScheduler.LastStart = prevTaskTime;
        }

        /// <summary> Spins the week day. </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="e"> The e. </param>
        private void bsStartWeekOnSpin(object sender, SpinEventArgs e)
        {
            var buttonSpinner = (ButtonSpinner)sender;
            var content = (TextBox)buttonSpinner.Content;
            string caption = content.Text;
            // Cycles through the four week captions with wrap-around. Increasing from the fourth
            // caption (index 3) goes to 4, which is reset to 0. Decreasing from index 0 goes to
            // -1, which becomes 3. Text not in the list gives -1, so Increase lands on the first
            // caption and Decrease on the last.
            int index = weeksCaptions.IndexOf(caption);
            if (e.Direction == SpinDirection.Increase)
            {
                index++;
                if (index >= weeksCaptions.Count)
                {
                    index = 0;
                }
            }
            else
            {
                index--;
                if (index < 0)
                {
                    index = weeksCaptions.Count - 1;
                }
            }
            content.Text = weeksCaptions[index];
        }

        /// <summary>
        /// Same wrap-around as the week spinner, over the seven day captions. For example, Decrease
        /// from Sunday (0) gives Saturday (6).
        /// </summary>
        private void BsStartDayOnSpin(object sender, SpinEventArgs e)
        {
            var buttonSpinner = (ButtonSpinner)sender;
            var content = (TextBox)buttonSpinner.Content;
            string caption = content.Text;
            int index = daysCaptions.IndexOf(caption);
            if (e.Direction == SpinDirection.Increase)
            {
                index++;
                if (index >= daysCaptions.Count)
                {
                    index = 0;
                }
            }
            else
            {
                index--;
                if (index < 0)
                {
                    index = daysCaptions.Count - 1;
                }
            }
            content.Text = daysCaptions[index];
        }

        /// <summary>
        ///   Sets the button spinder value.
        /// </summary>
        /// <param name="buttonSpinner"> The button spinner. </param>
        /// <param name="value"> The value. </param>
        private void SetButtonSpinnerValue(ButtonSpinner buttonSpinner, string value)
        {
            // Does nothing when the spinner's content is not a TextBox.
            var textBox = buttonSpinner.Content as TextBox;
            if (textBox != null)
            {
                textBox.Text = value;
            }
        }

        /// <summary>
        ///   Handles the SelectionChanged event of the CmbScheduleType control.
        /// </summary>
        /// <param name="sender"> The source of the event. </param>
        /// <param name="e"> The <see cref="System.Windows.Controls.SelectionChangedEventArgs" /> instance containing the event data. </param>
        private void CmbScheduleTypeOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The Add button is shown only for the multiple-times-per-day schedule, the only type
            // that uses TimeCollection.
            var isMultiDay =
                ((ScheduleItem)CmbScheduleType.SelectedItem).Type == ScheduleType.MultiDay;
            BtnAdd.Visibility = isMultiDay ? Visibility.Visible : Visibility.Collapsed;
        }

        private void TpTime_OnKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            // Keys pass when they are arrows, Back, Delete, Tab, numpad digits, or keys whose
            // converted name parses as an integer. Setting Handled on any other key keeps it from
            // reaching the time picker.
            var keyConverter = new KeyConverter();
            string keyChar = keyConverter.ConvertToString(keyEventArgs.Key);
            int number;
            if (keyEventArgs.Key != Key.Up &&
                keyEventArgs.Key != Key.Down &&
                keyEventArgs.Key != Key.Left &&
                keyEventArgs.Key != Key.Right &&
                keyEventArgs.Key != Key.Back &&
                keyEventArgs.Key != Key.Delete &&
                keyEventArgs.Key != Key.Tab &&
                (keyEventArgs.Key < Key.NumPad0 || keyEventArgs.Key > Key.NumPad9) &&
                !int.TryParse(keyChar, out number))
            {
                keyEventArgs.Handled = true;
            }
        }
    }
}
