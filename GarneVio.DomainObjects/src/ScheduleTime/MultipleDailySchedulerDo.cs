/*
 * Holds a list of times of day for a scheduler in a TimeListDo, whose Add and AddRange keep the
 * entries sorted.
 */
using System;
using System.Xml.Serialization;
using GarneVio.DomainObjects.ScheduleTime.Base;
using System.Runtime.InteropServices;

namespace GarneVio.DomainObjects.ScheduleTime
{
    [Serializable]
    [XmlType(TypeName = "MultipleDailyScheduler")]
    [ComVisible(false)]
    public class MultipleDailySchedulerDo : StartTimeSchedulerDo
    {
        private TimeListDo _multiTimes;

        /// <summary>
        /// Creating the list here means MultiTimes is non-null for a new instance, though the
        /// setter still accepts null.
        /// </summary>
        public MultipleDailySchedulerDo()
        {
            MultiTimes = new TimeListDo();
        }

        /// <summary>
        /// Gets or sets the multi times.
        /// </summary>
        [ComVisible(false)]
        public TimeListDo MultiTimes
        {
            [ComVisible(false)]
            get => _multiTimes;
            [ComVisible(false)]
            set => _multiTimes = value;
        }
    }
}
