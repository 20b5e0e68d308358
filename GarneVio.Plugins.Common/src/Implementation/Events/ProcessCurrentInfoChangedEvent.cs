/*
 * Immutable progress snapshot for the item being processed: its path, name, size and size done,
 * all fixed by the constructor and passed along as an IProcessEvent.
 */
using GarneVio.Plugins.Common.Interfaces;

namespace GarneVio.Plugins.Common.Implementation.Events
{
    public class ProcessCurrentInfoChangedEvent : IProcessEvent
    {
        public string CurrentPath { get; private set; }
        public string CurrentName { get; private set; }
        public long CurrentSize { get; private set; }
        public long CurrentSizeDone { get; private set; }

        public ProcessCurrentInfoChangedEvent(string path, string name, long size, long sizeDone)
        {
            CurrentPath = path;
            CurrentName = name;
            CurrentSize = size;
            CurrentSizeDone = sizeDone;
        }
    }
}
