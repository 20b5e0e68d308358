/*
 * Adds an hour and minute to the timestamps of BaseSchedulerDo, as the abstract base for the
 * monthly, multiple-daily and once schedulers.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace GarneVio.DomainObjects.ScheduleTime.Base
{
    [Serializable]
    [XmlType(TypeName = "StartTimeScheduler")]
    [ComVisible(false)]
    public abstract class StartTimeSchedulerDo : BaseSchedulerDo
    {
        /// <summary>
        /// Both fields default to zero, so a new scheduler reads 00:00, and the setters store any
        /// int, such as 25 or -1, without a check.
        /// </summary>
        private int _startHour;
        private int _startMinute;

        /// <summary>
        /// Gets or sets the start hour.
        /// </summary>
        [ComVisible(false)]
        public int StartHour
        {
            [ComVisible(false)]
            get { return _startHour; }
            [ComVisible(false)]
            set { _startHour = value; }
        }

        /// <summary>
        /// Gets or sets the start minute.
        /// </summary>
        [ComVisible(false)]
        public int StartMinute
        {
            [ComVisible(false)]
            get { return _startMinute; }
            [ComVisible(false)]
            set { _startMinute = value; }
        }

    }
}
