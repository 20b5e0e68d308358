using System;
using GarneVio.ScheduleTask4Fromat.Code;

namespace GarneVio.ScheduleTask4Fromat.Schedulers
{
    [Serializable]
    /// <summary>
    /// Base class for scheduler items
    /// </summary>
    public abstract class BaseScheduler
    {
        public BaseScheduler()
        {
            StartHour = 18;
            StartMinute = 30;
        }

        #region Abstract methods and properties
        /// <summary>
        /// Define schedule type
        /// </summary>
        public abstract GarneVio.ScheduleTask4Fromat.Code.ScheduleType ScheduleType { get; }

        /// <summary>
        /// Define whether schedule item is expired 
        /// </summary>
        public abstract bool IsExpired { get; }

        /// <summary>
        /// Represent time when start conditions were opened
        /// </summary>
        public abstract DateTime NextDueMoment { get; }
        /// <summary>
        /// Whether task can be started
        /// </summary>
        public abstract bool CanStart { get; }        
        
        /// <summary>
        /// Check object on validity
        /// </summary>
        public abstract TaskValidationStatus IsValid { get; }
        #endregion
        
		/// <summary>
		/// Compare scheduler with other one
		/// </summary>
		/// <param name="item">Item to compare with</param>
		/// <returns>True, if schedulers are identical in functional aspect</returns>
        public abstract bool IsSame(BaseScheduler item);

        #region Properties

        public BaseScheduler Clone()
        {
            return (BaseScheduler) MemberwiseClone();
        }

        /// <summary>
        /// Hour the task must be started on
        /// </summary>
        public int StartHour
        {
            get;
            set;
        }

        /// <summary>
        /// Minute the task must be started on
        /// </summary>
        public int StartMinute
        {
            get;
            set;
        }

        /// <summary>
        /// Represent last schedule modification time stamp
        /// </summary>
        public DateTime LastSchedulingModified { get; set; }

        /// <summary>
        /// Represent time stamp of task creation
        /// </summary>
        public DateTime TaskCreateTime { get; set; }

        public DateTime LastStart { get; set; }

        #endregion
        /// <summary>
        /// Time to start
        /// </summary>
        protected bool IsTimeToStart
        {
            get
            {
                return (DateTime.Now.Hour == StartHour && DateTime.Now.Minute == StartMinute);
            }
        }

        protected bool NotStartedAtThisTimeYet
        {
            get
            {
                DateTime now = DateTime.Now;
                bool startedThisMinute = LastStart.Day == now.Day && LastStart.Year == now.Year &&
                              LastStart.Month == now.Month && LastStart.Hour == now.Hour &&
                              LastStart.Minute == now.Minute;
                return !startedThisMinute;
            }
        }

        public DateTime LastStartOrTaskCreateTime
        {
            get 
            {
                return LastStart.Year == 1 ? TaskCreateTime : LastStart;
            }
        }

        protected int GetDayOfWeek(DateTime now)
        {
            int dayOfWeek = (int) now.DayOfWeek;
            if (dayOfWeek == 0)
                return 7;
            return dayOfWeek;
        }

        protected bool IsTypeSame(BaseScheduler item)
        {
            return ScheduleType == item.ScheduleType;
        }

        protected bool IsTimeSame(BaseScheduler item)
        {
            return StartMinute == item.StartMinute && StartHour == item.StartHour;
        }
    }
}
