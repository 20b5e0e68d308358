/*
 * Immutable event carrying the done item count and done size, both set once in the constructor.
 */
using GarneVio.Plugins.Common.Interfaces;

namespace GarneVio.Plugins.Common.Implementation.Events
{
    public class ProcessDoneInfoChangedEvent : IProcessEvent
    {
        public int DoneCount { get; private set; }
        public long DoneSize { get; private set; }

        public ProcessDoneInfoChangedEvent(int doneCount, long doneSize)
        {
            DoneCount = doneCount;
            DoneSize = doneSize;
        }
    }
}
