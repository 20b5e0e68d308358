/*
 * Root list of tasks, bound by XmlRoot to the ArrayOfScheduleTask element.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GarneVio.ScheduleTask4Fromat
{
    [Serializable]
    [XmlRoot("ArrayOfScheduleTask")]
    public class ScheduleTasks : List<ScheduleTask>
    {
    }
}
