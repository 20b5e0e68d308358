using System;
using System.Xml.Serialization;
using GarneVio.DomainObjects.ScheduleTime.Base;
using System.Runtime.InteropServices;

namespace GarneVio.DomainObjects.ScheduleTime
{
    [Serializable]
    [XmlType(TypeName = "OnceScheduler")]
    [ComVisible(false)]
    public class OnceSchedulerDo : StartTimeSchedulerDo
    {
        private bool _runOnceDone;
        private int _startYear;
        private int _startMonth;
        private int _startDay;
        
        public OnceSchedulerDo()
        {
            StartYear = 1;
            StartMonth = 1;
            StartDay = 1;
        }

        /// <summary>
        /// Gets or sets the run once done.
        /// </summary>
        [ComVisible(false)]
        public bool RunOnceDone
        {
            [ComVisible(false)]
            get => _runOnceDone;
            [ComVisible(false)]
            set => _runOnceDone = value;
        }

        /// <summary>
        /// Gets or sets the start year.
        /// </summary>
        [ComVisible(false)]
        public int StartYear
        {
            [ComVisible(false)]
            get => _startYear;
            [ComVisible(false)]
            set => _startYear = value;
        }

        /// <summary>
        /// Gets or sets the start month.
        /// </summary>
        [ComVisible(false)]
        public int StartMonth
        {
            [ComVisible(false)]
            get => _startMonth;
            [ComVisible(false)]
            set => _startMonth = value;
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
