/*
 * Abstract base for task schedulers. Its timestamps are read from and written to the
 * BaseSchedulerDo supplied by each subclass, so this object holds no timing state of its own.
 * Subclasses define start, expiry, validity and next-due rules. The base adds helpers for
 * minute-level repeat checks, day-of-week numbering and schedule-type comparison.
 */
using System;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.DomainObjects.ScheduleTime.Base;
using GarneVio.Entities.Tasks;

namespace GarneVio.Business.Scheduler.Schedulers.Base
{
    [Serializable]
    public abstract class BaseScheduler
    {
        #region Public Properties

        public DateTime LastSchedulingModified
        {
            get { return BaseSchedulerDo.LastSchedulingModified; }
            set { BaseSchedulerDo.LastSchedulingModified = value; }
        }

        public DateTime LastStart
        {
            get { return BaseSchedulerDo.LastStart; }
            set { BaseSchedulerDo.LastStart = value; }
        }

        public DateTime TaskCreateTime
        {
            get { return BaseSchedulerDo.TaskCreateTime; }
            set { BaseSchedulerDo.TaskCreateTime = value; }
        }

        public DateTime LastStartOrTaskCreateTime
        {
            // Year 1 marks an unset LastStart, so a task that never ran reports its creation time.
            get { return LastStart.Year == 1 ? TaskCreateTime : LastStart; }
        }

        public abstract bool CanStart { get; }

        public abstract bool IsExpired { get; }

        public abstract TaskValidationStatus IsValid { get; }

        public abstract DateTime NextDueMoment { get; }

        public abstract ScheduleType ScheduleType { get; }

        public abstract BaseSchedulerDo BaseSchedulerDo { get; set; }

        #endregion Public Properties

        #region Protected Properties

        protected bool NotStartedAtThisTimeYet
        {
            get
            {
                var now = DateTime.Now;
                DiagnosticsService.GetDiagnosticsService(LoggerInstance.main4NetLogger).Log(DiagnosticLevel.Debug, "Base scheduler - NotStartedAtThisTimeYet: LastStart " + LastStart);
                // False only when LastStart falls in the current calendar minute. With a last
                // start of 10:15:05, now 10:15:50 gives false and now 10:16:00 gives true.
                return !((LastStart.Day == now.Day) && (LastStart.Year == now.Year) && (LastStart.Month == now.Month) && (LastStart.Hour == now.Hour) && (LastStart.Minute == now.Minute));
            }
        }

        #endregion Protected Properties

        #region Public Methods

        public abstract bool IsSame(BaseScheduler item);

        #endregion Public Methods

        #region Protected Methods

        protected int GetDayOfWeek(DateTime now)
        {
            int dayOfWeek = (int)now.DayOfWeek;

            // Sunday, which DayOfWeek reports as 0, becomes 7, so Monday is 1 through Sunday 7.
            return dayOfWeek == 0 ? 7 : dayOfWeek;
        }

        protected bool IsTypeSame(BaseScheduler item)
        {
            // Compares only the schedule type, not its settings.
            return ScheduleType == item.ScheduleType;
        }

        #endregion Protected Methods
    }
}
