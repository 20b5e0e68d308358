/*
 * Immutable event carrying the total item count and total size, both set once in the constructor.
 */
using GarneVio.Plugins.Common.Interfaces;

namespace GarneVio.Plugins.Common.Implementation.Events
{
    public class ProcessTotalInfoChangedEvent : IProcessEvent
    {
        public int TotalCount { get; private set; }
        public long TotalSize { get; private set; }

        public ProcessTotalInfoChangedEvent(int totalCount, long totalSize)
        {
            TotalCount = totalCount;
            TotalSize = totalSize;
        }
    }
}
