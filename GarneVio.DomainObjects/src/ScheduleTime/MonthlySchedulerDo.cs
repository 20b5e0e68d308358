/*
 * Extends the start-time scheduler with a week number and a day number for monthly runs, on top of
 * the inherited hour and minute.
 */
using System;
using System.Xml.Serialization;
using GarneVio.DomainObjects.ScheduleTime.Base;
using System.Runtime.InteropServices;

namespace GarneVio.DomainObjects.ScheduleTime
{
    [Serializable]
    [XmlType(TypeName = "MonthlyScheduler")]
    [ComVisible(false)]
    public class MonthlySchedulerDo : StartTimeSchedulerDo
    {
        /// <summary>
        /// Both fields default to zero, and the setters apply no range check and no rule tying
        /// StartWeek to StartDay, so either or both may be set.
        /// </summary>
        private int _startWeek;
        private int _startDay;

        /// <summary>
        /// Gets or sets the start week.
        /// </summary>
        [ComVisible(false)]
        public int StartWeek
        {
            [ComVisible(false)]
            get => _startWeek;
            [ComVisible(false)]
            set => _startWeek = value;
        }

        /// <summary>
        /// Gets or sets the start day.
        /// </summary>
        [ComVisible(false)]
        public int StartDay
        {
            [ComVisible(false)]
            get => _startDay;
            [ComVisible(false)]
            set => _startDay = value;
        }

    }

}
