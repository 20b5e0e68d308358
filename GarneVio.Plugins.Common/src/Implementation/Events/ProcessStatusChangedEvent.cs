/*
 * Immutable event carrying one process status, set once in the constructor.
 */
using GarneVio.Plugins.Common.Enums;
using GarneVio.Plugins.Common.Interfaces;

namespace GarneVio.Plugins.Common.Implementation.Events
{
    public class ProcessStatusChangedEvent : IProcessEvent
    {
        public ProcessStatusChangedEvent(ProcessStatus status)
        {
            Status = status;
        }

        public ProcessStatus Status { get; private set; }
    }
}
