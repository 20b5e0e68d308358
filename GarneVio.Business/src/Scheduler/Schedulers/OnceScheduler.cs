/*
 * Schedules a single run at a fixed date and time, built from StartYear, StartMonth, StartDay and
 * the base start hour and minute. RunOnceDone is stored with the date on the OnceSchedulerDo. Once
 * it is set, CanStart stays false and NextDueMoment switches to the last start or creation time.
 */
using System;
using GarneVio.Business.Scheduler.Schedulers.Base;
using GarneVio.DomainObjects.ScheduleTime;
using GarneVio.DomainObjects.ScheduleTime.Base;
using GarneVio.Entities.Tasks;

namespace GarneVio.Business.Scheduler.Schedulers
{
	[Serializable]
	public class OnceScheduler : StartTimeScheduler
    {
        #region Fields

        OnceSchedulerDo onceSchedulerDo;

	    #endregion Fields

        #region Constructors

        public OnceScheduler()
		{
            onceSchedulerDo = new OnceSchedulerDo();
		}
	 
		#endregion Constructors

        #region Override Properties

        public override BaseSchedulerDo BaseSchedulerDo
        {
            get { return onceSchedulerDo; }
            set { onceSchedulerDo = (OnceSchedulerDo)value; }
		}

		public override bool CanStart
		{
			get
			{
				var now = DateTime.Now;
				// Fires only during the matching minute of the chosen day, and only while the run
				// is not done.
				return !RunOnceDone && (StartYear == now.Year) && (StartMonth == now.Month) &&(StartDay == now.Day) &&
					    IsTimeToStart && NotStartedAtThisTimeYet;
			}
		}

		public override bool IsExpired
		{
			// Before the run, this means the selected moment has passed; after it, the last start
			// or creation time is compared with now.
			get { return NextDueMoment < DateTime.Now; }
		}

		public override TaskValidationStatus IsValid
		{
			get
			{
				// A moment equal to now already counts as in the past.
				return (SelectedRunDate <= DateTime.Now) ? TaskValidationStatus.OnceBackupInThePast : TaskValidationStatus.OK;
			}
		}

		public override DateTime NextDueMoment
		{
			get { return !RunOnceDone ? SelectedRunDate : LastStartOrTaskCreateTime; }
		}
		#endregion Override Properties

        #region Public Properties

        public int StartYear
        {
            get { return onceSchedulerDo.StartYear; }
            set { onceSchedulerDo.StartYear = value; }
        }

        public int StartMonth
        {
            get { return onceSchedulerDo.StartMonth; }
            set { onceSchedulerDo.StartMonth = value; }
        }

        public int StartDay
        {
            get { return onceSchedulerDo.StartDay; }
            set { onceSchedulerDo.StartDay = value; }
        }

        public bool RunOnceDone
        {
            get { return onceSchedulerDo.RunOnceDone; }
            set { onceSchedulerDo.RunOnceDone = value; }
        }

        #endregion Public Properties

        #region Public Override Properties

        public override ScheduleType ScheduleType
        {
            get { return ScheduleType.Once; }
        }

        #endregion Public Override Properties

        #region Public Properties

        public DateTime SelectedRunDate
        {
            // Seconds are zero. The DateTime constructor throws ArgumentOutOfRangeException when
            // the stored parts do not form a real date, such as day 31 in April or year 0.
            get { return new DateTime(StartYear, StartMonth, StartDay, StartHour, StartMinute, 0); }
        }

        #endregion Public Properties

        #region Public Override Methods

        public override bool IsSame(BaseScheduler item)
        {
            var result = IsTypeSame(item);

            if (result == false)
                return false;

            var onceScheduler = (OnceScheduler)item;

            // Only the run moment is compared; RunOnceDone is ignored.
            result = SelectedRunDate == onceScheduler.SelectedRunDate;

            return result;
        }
        #endregion Public Override Methods
    }
}
