/*
 * Shared start-time logic for schedulers that fire at one chosen hour and minute. The hour and
 * minute live on the data object, which must be a StartTimeSchedulerDo, and are compared with the
 * local clock or with another scheduler.
 */
using System;
using GarneVio.DomainObjects.ScheduleTime.Base;

namespace GarneVio.Business.Scheduler.Schedulers.Base
{
    [Serializable]
    public abstract class StartTimeScheduler : BaseScheduler
    {
        protected bool IsTimeToStart
        {
            get
            {
                // Only hour and minute are compared, so this is true for the whole matching minute
                // on any day.
                var now = DateTime.Now;
                return (now.Hour == StartHour) && (now.Minute == StartMinute);
            }
        }

        protected bool IsTimeSame(StartTimeScheduler item)
        {
            return StartMinute == item.StartMinute && StartHour == item.StartHour;
        }

        public int StartHour
        {
            get { return ((StartTimeSchedulerDo)BaseSchedulerDo).StartHour; }
            set { ((StartTimeSchedulerDo)BaseSchedulerDo).StartHour = value; }
        }

        public int StartMinute
        {
            get { return ((StartTimeSchedulerDo)BaseSchedulerDo).StartMinute; }
            set { ((StartTimeSchedulerDo)BaseSchedulerDo).StartMinute = value; }
        }
    }
}
