/*
 * Stores log events through IOHelper's serialization helpers; Load returns an empty collection
 * instead of null when nothing is deserialized.
 */
using GarneVio.Client.Shared.IO;
using GarneVio.KnownObjects;
using GarneVio.Resources;

namespace GarneVio.Logging
{
    public class LogsSaver : ILogsSaver
    {
        public void Save(LogEvents events, string fileName)
        {
            IOHelper.SaveSerialized(events, fileName);
        }

        public LogEvents Load(string fileName)
        {
            return IOHelper.LoadSerialized<LogEvents>(fileName) ?? new LogEvents();
        }
    }
}
