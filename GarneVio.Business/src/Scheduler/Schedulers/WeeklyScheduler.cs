/*
 * Schedules a task on a set of weekdays at one hour and minute, with the day numbers kept in
 * StartDays on a WeeklySchedulerDo. CanStart checks today's GetDayOfWeek value against StartDays,
 * together with the base time check. DetermineDueMoment places each listed day in the current week
 * to find the next upcoming moment and the latest past moment since creation. NextDueMoment and
 * IsExpired each use one of these.
 */
using System;
using System.Collections.Generic;
using GarneVio.Business.Scheduler.Schedulers.Base;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.DomainObjects.ScheduleTime;
using GarneVio.DomainObjects.ScheduleTime.Base;
using GarneVio.Entities.Tasks;


namespace GarneVio.Business.Scheduler.Schedulers
{
    [Serializable]
    public class WeeklyScheduler : StartTimeScheduler
    {
        #region Fields

        private WeeklySchedulerDo weeklyScheduleDo;

        #endregion Fields

        #region Constructors

        public WeeklyScheduler()
        {
            weeklyScheduleDo = new WeeklySchedulerDo();
        }

        #endregion Constructors

        #region Public Override Properties

        public override BaseSchedulerDo BaseSchedulerDo
        {
            get { return weeklyScheduleDo; }
            set { weeklyScheduleDo = (WeeklySchedulerDo)value; }
        }

        public override bool CanStart
        {
            get
            {
                DiagnosticsService.GetDiagnosticsService(LoggerInstance.main4NetLogger).Log(DiagnosticLevel.Debug,
                                                                                        "Weekly schedule - Get IsTimeToStart: " +
                                                                                        IsTimeToStart +
                                                                                        " GetDayOfWeek: " +
                                                                                        GetDayOfWeek(DateTime.Now) +
                                                                                        "NotStartedAtThisTimeYet: " +
                                                                                        NotStartedAtThisTimeYet);
                // True only during the matching minute on a listed day, and not again once started
                // at this time.
                return StartDays.Contains(GetDayOfWeek(DateTime.Now)) && IsTimeToStart && NotStartedAtThisTimeYet;
            }
        }

        public override bool IsExpired
        {
            get
            {
                // Positive when a listed day came due after the last start. With no due moment
                // since creation, LastDueMoment is DateTime.MinValue and this is false.
                TimeSpan timeDiff = LastDueMoment.Subtract(LastStart);
                return (timeDiff.TotalMinutes > 0);
            }
        }

        public override TaskValidationStatus IsValid
        {
            get
            {
                // At least one day is required.
                return StartDays.Count > 0 ? TaskValidationStatus.OK : TaskValidationStatus.WeeklyTimesNotSelected;
            }
        }

        public override DateTime NextDueMoment
        {
            get { return DetermineDueMoment(false); }
        }

        #endregion Public Override Properties

        #region Override Properties

        public override ScheduleType ScheduleType
        {
            get { return ScheduleType.Weekly; }
        }

        #endregion Override Properties

        #region Public Properties

        public List<int> StartDays
        {
            get { return weeklyScheduleDo.StartDays; }
            set { weeklyScheduleDo.StartDays = value; }
        }

        #endregion Public Properties

        private DateTime LastDueMoment
        {
            get { return DetermineDueMoment(true); }
        }

        #region Public Override Methods

        public override bool IsSame(BaseScheduler item)
        {
            var result = IsTypeSame(item);
            if (result == false)
                return false;

            var weeklyScheduler = (WeeklyScheduler)item;
            // The lists are compared by position, so the same days in a different order are not
            // the same; the start time must also match.
            if (weeklyScheduler.StartDays.Count == StartDays.Count)
            {
                for (int i = 0; i < StartDays.Count; i++)
                    result = result && weeklyScheduler.StartDays[i] == StartDays[i];
            }
            else
            {
                result = false;
            }
            return result && IsTimeSame(weeklyScheduler);
        }

        #endregion Public Override Methods

        #region Private Methods

        private DateTime ConvertToStartDateTime(DateTime date)
        {
            // Drops the time of day, which previousWeek inherits from now.
            var dateWithoutTime = date.Date;
            return dateWithoutTime.AddHours(StartHour).AddMinutes(StartMinute);
        }

        private DateTime DetermineDueMoment(bool last)
        {
            var currentDayOfWeek = GetDayOfWeek(DateTime.Now);
            
            // Day 0 of the current week, in the same numbering as StartDays, still carrying the
            // current time of day.
            var previousWeek = DateTime.Now.AddDays(-currentDayOfWeek);
            var nextWeek = previousWeek.AddDays(7);
            
            var lastDueMoment = DateTime.MinValue;
            var nextDueMoment = DateTime.MaxValue;
            foreach (var scheduleDay in StartDays)
            {
                var startDateTime = ConvertToStartDateTime(previousWeek.AddDays(scheduleDay));
                // The first listed day whose moment this week is not yet past becomes next, so it
                // is the nearest only when StartDays is ascending.
                if (nextDueMoment == DateTime.MaxValue && startDateTime >= DateTime.Now)
                {
                    nextDueMoment = startDateTime;
                }
                // Days later in the week, or a moment not yet reached today, belong to the
                // previous week for the last-due search. Example: today is day 3 at 10:00 and the
                // days are {1,5} at 09:00. Day 1 gives two days ago at 09:00 as last; day 5 gives
                // two days ahead as next, then moves seven days back.
                if (currentDayOfWeek < scheduleDay || startDateTime >= DateTime.Now)
                {
                    startDateTime = startDateTime.AddDays(-7);
                }
                // Keeps the latest moment that is after task creation and before now.
                if (startDateTime > TaskCreateTime && startDateTime < DateTime.Now && startDateTime > lastDueMoment)
                {
                    lastDueMoment = startDateTime;
                }
            }

            // Every listed day this week has passed, so next is the first listed day of the
            // following week. With StartDays empty, the index throws ArgumentOutOfRangeException,
            // a case IsValid reports as WeeklyTimesNotSelected.
            if (nextDueMoment == DateTime.MaxValue)
            {
                nextDueMoment = ConvertToStartDateTime(nextWeek.AddDays(StartDays[0]));
            }

            return last ? lastDueMoment : nextDueMoment;
        }
        #endregion Private Methods
    }
}
