/*
 * Runs a task once, on RunOnceDate's day at the base start time. After RunOnceDone is set, it
 * reports its last start, or its creation time, as the due moment, and expiry is that moment lying
 * before now.
 */
using System;
using GarneVio.ScheduleTask4Fromat.Code;

namespace GarneVio.ScheduleTask4Fromat.Schedulers
{
    [Serializable]
    public class Once : BaseScheduler
    {
        public DateTime RunOnceDate { get; set; }

        public bool RunOnceDone { get; set; }

        public override ScheduleType ScheduleType => ScheduleType.Once;

        /// <summary>
        /// Only the date part of RunOnceDate is used; its time of day is replaced by StartHour and
        /// StartMinute.
        /// </summary>
        private DateTime SelectedRunDate => RunOnceDate.Date.AddHours(StartHour).AddMinutes(StartMinute);

        public override bool IsExpired => NextDueMoment < DateTime.Now;

        public override DateTime NextDueMoment => RunOnceDone ? LastStartOrTaskCreateTime : SelectedRunDate;

        public override bool CanStart => !RunOnceDone && RunOnceDate.Date == DateTime.Today && IsTimeToStart && NotStartedAtThisTimeYet;

        public override TaskValidationStatus IsValid =>
            SelectedRunDate <= DateTime.Now ? TaskValidationStatus.OnceBackupInThePast : TaskValidationStatus.OK;

        public override bool IsSame(BaseScheduler item)
        {
            return item is Once other && other.SelectedRunDate == SelectedRunDate;
        }
    }
}
