/*
 * Schedules a task at several fixed times each day, held in MultiTimes on a
 * MultipleDailySchedulerDo. CanStart matches the current hour and minute against every time.
 * NextRunDueMoment, through FindNearestLatestTime, finds the first listed time at or after a given
 * moment, and moves to the first time of the following day when none is left. IsExpired passes it
 * the later of the last start and the last scheduling change. Most steps write debug messages
 * through LogMessage.
 */
using System;
using System.Linq;
using GarneVio.Business.Scheduler.Schedulers.Base;
using GarneVio.Client.Shared.Extentions;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.DomainObjects.ScheduleTime;
using GarneVio.DomainObjects.ScheduleTime.Base;
using GarneVio.Entities.Tasks;

namespace GarneVio.Business.Scheduler.Schedulers
{
    [Serializable]
    public class MultipleDailyScheduler : BaseScheduler
    {
        #region Fields

        MultipleDailySchedulerDo multipleDailySchedultDo;
        #endregion Fields

        #region Constructors

        public MultipleDailyScheduler()
        {
            multipleDailySchedultDo = new MultipleDailySchedulerDo();
        }

        #endregion Constructors

        #region Public Override Properties

        public override BaseSchedulerDo BaseSchedulerDo
        {
            get { return multipleDailySchedultDo; }
            set { multipleDailySchedultDo = (MultipleDailySchedulerDo)value; }
        }

        public override bool CanStart
        {
            get
            {
                LogMessage(true, "Calling: CanStart");
                bool canStart = false;
                DateTime now = DateTime.Now;
                // Any matching time sets canStart, yet the loop still visits every entry. Only
                // hour and minute are compared.
                foreach (TimeDo time in MultiTimes)
                {
                    canStart = canStart || ((now.Hour == time.Hour) && (now.Minute == time.Minute));

                }
                LogMessage(true, "CanStart NotStartedAtThisTimeYet: " + NotStartedAtThisTimeYet);
                LogMessage(true, "CanStart result: " + canStart);
                
                // Logged to the main4NetLogger instance, in addition to the root-logger messages
                // above.
                DiagnosticsService.GetDiagnosticsService(LoggerInstance.main4NetLogger).Log(DiagnosticLevel.Debug, "Multiple daily schedule - Get CanStart: result: " + canStart + " NotStartedAtThisTimeYet: " + NotStartedAtThisTimeYet.ToString());
                return (canStart && NotStartedAtThisTimeYet);
            }
        }

        public override bool IsExpired
        {
            get
            {
                LogMessage(true, "Calling: IsExpired");
                // Starts from whichever is later: the last start (or creation) or the last
                // schedule change. Editing the times therefore resets the point from which a run
                // is expected. Example: times 08:00 and 12:00 with a reference moment of 09:00
                // give 12:00 as the expected run.
                var expiryTime = NextRunDueMoment(LastStartOrTaskCreateTime < LastSchedulingModified
                    ? LastSchedulingModified
                    : LastStartOrTaskCreateTime);
                // The task is expired only if that expected run has passed and the creation date
                // and the last schedule change both lie before now.
                bool isExpired = expiryTime < DateTime.Now && TaskCreateTime.Date < DateTime.Now && LastSchedulingModified < DateTime.Now;
                LogMessage(true, "expired: " + isExpired);
                return isExpired;
            }
        }

        public override TaskValidationStatus IsValid
        {
            get
            {
                LogMessage(true, "Calling: IsValid");
                LogMessage(true, "IsValid: " + ((MultiTimes.Count > 0) ? TaskValidationStatus.OK : TaskValidationStatus.MultipleDailyTimeNotSelected));
                
                // At least one time is required.
                return (MultiTimes.Count > 0) ? TaskValidationStatus.OK : TaskValidationStatus.MultipleDailyTimeNotSelected;
            }
        }

        #endregion Public Override Properties

        #region Public Properties

        public TimeListDo MultiTimes
        {
            get { return multipleDailySchedultDo.MultiTimes; }
            set { multipleDailySchedultDo.MultiTimes = value; }
        }

        public override DateTime NextDueMoment
        {
            get { return NextRunDueMoment(DateTime.Now); }
        }

        public override ScheduleType ScheduleType
        {
            get { return ScheduleType.MultiDay; }
        }

        #endregion Public Properties

        #region Public Override Methods

        public override bool IsSame(BaseScheduler item)
        {
            var result = IsTypeSame(item);

            if (result == false)
                return false;

            var multipleDailyScheduler = (MultipleDailyScheduler)item;

            // Counts must match before the elements are compared. Order matters, so the same times
            // listed in a different order are not the same.
            if (MultiTimes.Count == multipleDailyScheduler.MultiTimes.Count)
            {
                for (var i = 0; i < MultiTimes.Count; i++)
                {
                    result = result && (MultiTimes[i] == multipleDailyScheduler.MultiTimes[i]);
                }
            }
            else
            {
                result = false;
            }

            return result;
        }

        #endregion Public Override Methods

        #region Private Methods

        private void LogMessage(bool rootLogger, string message)
        {
            // true goes to the default DiagnosticsService instance and false to the main4NetLogger
            // one; every call in this class passes true.
            if (rootLogger)
            {
                DiagnosticsService.Instance.Log(DiagnosticLevel.Debug, message);
            }
            else
            {
                DiagnosticsService.GetDiagnosticsService(LoggerInstance.main4NetLogger).Log(DiagnosticLevel.Debug, message);
            }
        }
        private DateTime NextRunDueMoment(DateTime momentTime)
        {
            LogMessage(true, "Calling: NextRunDueMoment momentTime=" + momentTime);
            // DateTime.MinValue is returned when MultiTimes is empty.
            var nextMoment = DateTime.MinValue;

            if (MultiTimes.Count > 0)
            {
                nextMoment = FindNearestLatestTime(momentTime);

                // The first listed time on the following day is used; it is the earliest only when
                // MultiTimes is sorted ascending.
                if (nextMoment == DateTime.MinValue)
                {
                    // If last event is done, take first
                    nextMoment = MultiTimes.First().ToDateTime(momentTime.AddDays(1));
                }
            }

            LogMessage(true, "nextMoment: " + nextMoment);
            return nextMoment;
        }

        /// <summary>
        /// Returns the first entry, in list order, whose moment is not earlier than specificTime,
        /// so an equal moment counts as due. DateTime.MinValue means none is left. The result is
        /// the nearest time only when MultiTimes is in ascending order.
        /// </summary>
        private DateTime FindNearestLatestTime(DateTime specificTime)
        {
            foreach (var time in MultiTimes)
            {
                var itemTime = time.ToDateTime(specificTime);
                if (specificTime <= itemTime)
                {
                    return itemTime;
                }
            }
            return DateTime.MinValue;
        }

        #endregion Private Methods
    }
}
