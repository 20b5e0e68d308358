/*
 * Matches days against a set of weekday numbers and hands that test to DueMoments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarneVio.ScheduleTask4Fromat.Code;

namespace GarneVio.ScheduleTask4Fromat.Schedulers
{
    /// <summary>
    /// Runs on the given days of the week (1 = Monday ... 7 = Sunday).
    /// </summary>
    [Serializable]
    public class Weekly : BaseScheduler
    {
        public List<int> StartDays { get; set; } = new List<int>();

        public override ScheduleType ScheduleType => ScheduleType.Weekly;

        /// <summary>
        /// GetDayOfWeek maps Sunday from 0 to 7, so a Sunday matches only when StartDays holds 7.
        /// </summary>
        private bool IsStartDay(DateTime date) => StartDays.Contains(GetDayOfWeek(date));

        /// <summary>
        /// Expired when a start moment has passed since the last start, or since creation if the
        /// task never started.
        /// </summary>
        public override bool IsExpired => DueMoments.Last(IsStartDay, StartHour, StartMinute) > LastStartOrTaskCreateTime;

        public override DateTime NextDueMoment => DueMoments.Next(IsStartDay, StartHour, StartMinute);

        public override bool CanStart => IsStartDay(DateTime.Now) && IsTimeToStart && NotStartedAtThisTimeYet;

        public override TaskValidationStatus IsValid =>
            StartDays.Count > 0 ? TaskValidationStatus.OK : TaskValidationStatus.WeeklyTimesNotSelected;

        public override bool IsSame(BaseScheduler item)
        {
            // Requires the same time and the same StartDays in the same order, so {1, 3} and {3,
            // 1} do not match.
            return item is Weekly other && IsTimeSame(item) && other.StartDays.SequenceEqual(StartDays);
        }
    }
}
