/*
 * Resource entry for a computer; the two-argument constructor fills the inherited Data and
 * Description, and Description stays null when omitted.
 */
using System;

namespace GarneVio.ScheduleTask4Fromat.Base
{
    [Serializable]
    public class ComputerResource : BaseResource
    {
        public ComputerResource()
        { }

        public ComputerResource(string data, string description = null)
        {
            Data = data;
            Description = description;
        }
    }

}
