/*
 * Holds a weekly start-time schedule that adds a list of start days to the start-time settings
 * inherited from StartTimeSchedulerDo.
 */
using System;
using System.Collections.Generic;

using System.Runtime.InteropServices;
using System.Xml.Serialization;

using GarneVio.DomainObjects.ScheduleTime.Base;

namespace GarneVio.DomainObjects.ScheduleTime
{
    [Serializable]
    [XmlType(TypeName = "WeeklyScheduler")]
    [ComVisible(false)]
    public class WeeklySchedulerDo : StartTimeSchedulerDo
    {
        public WeeklySchedulerDo()
        {
            // Starts empty so callers never meet a null list.
            StartDays = new List<int>( );
        }

        [ComVisible(false)]
        public List<int> StartDays { get; set; }
    }
}
