/*
 * Schedules a task for one weekday in a chosen week of each month, at a fixed hour and minute.
 * StartDay and StartWeek are stored on a MonthlySchedulerDo, and CanStart checks the live clock
 * against them on each call. DetermineDueMoment finds this month's occurrence through GetDate and
 * ConvertToStartDateTime. It then moves to the previous or next month to give the last past moment
 * or the next upcoming one, and IsExpired compares the last one with LastStart.
 */
using System;
using GarneVio.Business.Scheduler.Schedulers.Base;
using GarneVio.DomainObjects.ScheduleTime;
using GarneVio.DomainObjects.ScheduleTime.Base;
using GarneVio.Entities.Tasks;

namespace GarneVio.Business.Scheduler.Schedulers
{
    [Serializable]
    public class MonthlyScheduler : StartTimeScheduler
    {
        #region Constants

        private const int NotSelected = -1;

        #endregion Constants

        #region Fields

        MonthlySchedulerDo monthlySchedulerDo;

        #endregion Fields

        #region Constructors

        public MonthlyScheduler()
        {
            monthlySchedulerDo = new MonthlySchedulerDo();
            // -1 marks both values as unselected, so IsValid reports a new scheduler as incomplete
            // until they are set.
            StartDay = StartWeek = NotSelected;
        }

        #endregion Constructors

        #region Public Override Properties

        public override BaseSchedulerDo BaseSchedulerDo
        {
            get { return monthlySchedulerDo; }
            // Throws InvalidCastException unless the value is a MonthlySchedulerDo.
            set { monthlySchedulerDo = (MonthlySchedulerDo)value; }
        }

        public override ScheduleType ScheduleType
        {
            get { return ScheduleType.Monthly; }
        }

        #endregion Public Override Properties

        #region Public Properties

        public int StartWeek
        {
            get { return monthlySchedulerDo.StartWeek; }
            set { monthlySchedulerDo.StartWeek = value; }
        }

        public int StartDay
        {
            get { return monthlySchedulerDo.StartDay; }
            set { monthlySchedulerDo.StartDay = value; }
        }

        #endregion Public Properties

        #region Override Properties

        public override bool CanStart
        {
            get
            {
                var now = DateTime.Now;
                var startDayOfWeek = (int)now.DayOfWeek;
                // The week index is the 7-day block of the month that holds today: days 1–7 give 0
                // and days 8–14 give 1, so the 10th gives (10-1)/7 = 1. Values run from 0 to 4,
                // and Sunday is day 0.
                var startWeek = (now.Date.Day - startDayOfWeek + 1) <= 0 ? 0 : (now.Date.Day - 1) / 7;
                return StartWeek == startWeek && StartDay == startDayOfWeek && IsTimeToStart && NotStartedAtThisTimeYet;
            }
        }

        public override bool IsExpired
        {
            get
            {
                // Positive when a due moment after task creation fell after the last start. With
                // no such moment, LastDueMoment is DateTime.MinValue and the result is false.
                var timeDiff = LastDueMoment.Subtract(LastStart).TotalMinutes;
                return timeDiff > 0;
            }
        }

        private DateTime LastDueMoment
        {
            get { return DetermineDueMoment(true); }
        }

        public override DateTime NextDueMoment
        {
            get { return DetermineDueMoment(false); }
        }

        private DateTime DetermineDueMoment(bool last)
        {
            var now = DateTime.Now;
            var dayOfWeek = (DayOfWeek)StartDay;
            var lastDueMoment = DateTime.MinValue;
            var nextDueMoment = DateTime.MaxValue;

            // This month's occurrence at the start time; a moment equal to now counts as upcoming.
            var current = ConvertToStartDateTime(GetDate(now.Year, now.Month, dayOfWeek, StartWeek));
            if (nextDueMoment == DateTime.MaxValue && current >= now)
            {
                nextDueMoment = current;
            }
            // An occurrence still ahead cannot be the last one, so the previous month's occurrence
            // is tested instead.
            if (current > now)
            {
                var prevMonth = now.AddMonths(-1);
                current = ConvertToStartDateTime(GetDate(prevMonth.Year, prevMonth.Month, dayOfWeek, StartWeek));
            }

            // Only moments strictly between task creation and now count; otherwise the last due
            // moment stays DateTime.MinValue.
            if (current > TaskCreateTime && current < now && current > lastDueMoment)
            {
                lastDueMoment = current;
            }
            // This month's occurrence has already passed, so the next one falls in the following
            // month.
            if (nextDueMoment == DateTime.MaxValue)
            {
                var nextMonth = now.AddMonths(1);
                nextDueMoment = (ConvertToStartDateTime(GetDate(nextMonth.Year, nextMonth.Month, dayOfWeek, StartWeek)));
            }
            return last ? lastDueMoment : nextDueMoment;
        }

        private DateTime GetDate(int year, int month, DayOfWeek dayOfWeek, int weekOfMonth)
        {
            var firstDayOfMonth = new DateTime(year, month, 1);

            // Advances from the 1st to the first day of the month with the wanted weekday.
            for (; firstDayOfMonth.DayOfWeek != dayOfWeek; firstDayOfMonth = firstDayOfMonth.AddDays(1)) { }

            if (weekOfMonth >= 0)
            {
                // Non-negative weeks count from that first occurrence, so week 1 is the second
                // such weekday. Week 4 lands in the next month when the month has only four of
                // that weekday.
                return firstDayOfMonth.AddDays(7 * weekOfMonth);
            }

            // A negative week selects the last occurrence: the loop steps by 7 days until the
            // month changes, then returns the step before.
            for (var lastWeek = firstDayOfMonth; ; lastWeek = firstDayOfMonth)
            {
                firstDayOfMonth = firstDayOfMonth.AddDays(7);
                if (firstDayOfMonth.Month != lastWeek.Month)
                    return lastWeek;
            }
        }

        private DateTime ConvertToStartDateTime(DateTime date)
        {
            var dateWithoutTime = date.Date;
            return dateWithoutTime.AddHours(StartHour).AddMinutes(StartMinute);
        }

        #endregion Override Properties

        #region Public Override Methods

        public override bool IsSame(BaseScheduler item)
        {
            // IsTypeSame is checked before the cast below; weekday, week and time must then all
            // match.
            var result = IsTypeSame(item);
            if (result == false)
                return false;

            var monthlyScheduler = (MonthlyScheduler)item;

            result = monthlyScheduler.StartDay == StartDay && monthlyScheduler.StartWeek == StartWeek && IsTimeSame(monthlyScheduler);

            return result;
        }

        public override TaskValidationStatus IsValid
        {
            get
            {
                TaskValidationStatus result = TaskValidationStatus.OK;
                // The day is checked first, so when both are unset the day error is reported.
                if (StartDay == NotSelected)
                {
                    result = TaskValidationStatus.MonthlyBackupDayNotSelected;
                }
                else if (StartWeek == NotSelected)
                {
                    result = TaskValidationStatus.MonthlyBackupWeekNotSelected;
                }
                return result;
            }
        }
        #endregion Public Override Methods
    }
}
