/*
 * Derives expiry, next start and start permission from a list of daily times; the base StartHour
 * and StartMinute play no part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using GarneVio.ScheduleTask4Fromat.Code;

namespace GarneVio.ScheduleTask4Fromat.Schedulers
{
    [Serializable]
    public class Time
    {
        /// <summary>
        /// XmlAttribute stores Hour and Minute as attributes of each time element.
        /// </summary>
        [XmlAttribute]
        public int Hour { get; set; }

        [XmlAttribute]
        public int Minute { get; set; }
    }

    /// <summary>
    /// Runs every day at each of MultiTimes.
    /// </summary>
    [Serializable]
    public class MultipleDaily : BaseScheduler
    {
        public List<Time> MultiTimes { get; set; } = new List<Time>();

        public override ScheduleType ScheduleType => ScheduleType.MultiDay;

        private IEnumerable<DateTime> Moments(DateTime day) =>
            MultiTimes.Select(time => day.Date.AddHours(time.Hour).AddMinutes(time.Minute)).OrderBy(moment => moment);

        /// <summary>
        /// Takes the latest moment already passed over yesterday and today; with none, MinValue
        /// cannot exceed the last start, so the schedule is not expired.
        /// </summary>
        public override bool IsExpired =>
            Moments(DateTime.Today.AddDays(-1)).Concat(Moments(DateTime.Today)).Where(moment => moment < DateTime.Now)
                .DefaultIfEmpty(DateTime.MinValue).Max() > LastStartOrTaskCreateTime;

        /// <summary>
        /// For times 08:00 and 20:00 at 21:00, both of today's have passed, so tomorrow's 08:00 is
        /// returned; with no times the result is MaxValue.
        /// </summary>
        public override DateTime NextDueMoment =>
            Moments(DateTime.Today).Concat(Moments(DateTime.Today.AddDays(1))).Where(moment => moment >= DateTime.Now)
                .DefaultIfEmpty(DateTime.MaxValue).First();

        public override bool CanStart =>
            MultiTimes.Any(time => time.Hour == DateTime.Now.Hour && time.Minute == DateTime.Now.Minute) && NotStartedAtThisTimeYet;

        public override TaskValidationStatus IsValid =>
            MultiTimes.Count > 0 ? TaskValidationStatus.OK : TaskValidationStatus.MultipleDailyTimeNotSelected;

        public override bool IsSame(BaseScheduler item)
        {
            // Compares minutes of the day in list order, such as 1230 for 20:30, so the same times
            // stored in another order do not match.
            return item is MultipleDaily other && other.MultiTimes.Select(t => t.Hour * 60 + t.Minute)
                .SequenceEqual(MultiTimes.Select(t => t.Hour * 60 + t.Minute));
        }
    }
}
