/*
 * Event payload that carries one schedule plugin task to the handlers.
 */
using GarneVio.Business.Scheduler.Abstract;

namespace GarneVio.Client.Wpf.Backup
{
    public class TaskUpdatedEventArgs
    {
        public AbstractSchedulePluginTask Task { get; set; }
    }
}
