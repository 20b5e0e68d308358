/*
 * Tests each candidate day against a weekday and a week of the month, and hands that test to
 * DueMoments for the expiry and next-start checks.
 */
using System;
using GarneVio.ScheduleTask4Fromat.Code;

namespace GarneVio.ScheduleTask4Fromat.Schedulers
{
    /// <summary>
    /// Runs on one day of the week (StartDay, as DayOfWeek) of one week of the month (StartWeek from 0; below 0 the last).
    /// </summary>
    [Serializable]
    public class Monthly : BaseScheduler
    {
        private const int NotSelected = -2;

        public int StartWeek { get; set; } = NotSelected;

        public int StartDay { get; set; } = NotSelected;

        public override ScheduleType ScheduleType => ScheduleType.Monthly;

        private bool IsStartDay(DateTime date)
        {
            // StartDay follows DayOfWeek numbering, with 0 for Sunday, unlike Weekly's 1 to 7; the
            // -2 default matches no day.
            if ((int)date.DayOfWeek != StartDay)
                return false;
            // The week index is (Day - 1) / 7, so the 15th gives 2. For a negative StartWeek the
            // day must be the month's last such weekday, which holds when adding 7 days leaves the
            // month.
            return StartWeek >= 0 ? (date.Day - 1) / 7 == StartWeek : date.AddDays(7).Month != date.Month;
        }

        public override bool IsExpired => DueMoments.Last(IsStartDay, StartHour, StartMinute) > LastStartOrTaskCreateTime;

        public override DateTime NextDueMoment => DueMoments.Next(IsStartDay, StartHour, StartMinute);

        public override bool CanStart => IsStartDay(DateTime.Now) && IsTimeToStart && NotStartedAtThisTimeYet;

        public override TaskValidationStatus IsValid =>
            StartDay == NotSelected ? TaskValidationStatus.MonthlyBackupDayNotSelected
            : StartWeek == NotSelected ? TaskValidationStatus.MonthlyBackupWeekNotSelected
            : TaskValidationStatus.OK;

        public override bool IsSame(BaseScheduler item)
        {
            return item is Monthly other && IsTimeSame(item) && other.StartDay == StartDay && other.StartWeek == StartWeek;
        }
    }
}
