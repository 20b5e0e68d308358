/*
 * Extension methods: raising an event only when it has subscribers, and placing a schedule time on a day.
 */
using System;
using GarneVio.DomainObjects.ScheduleTime;

namespace GarneVio.Client.Shared.Extentions
{
    public static class Extensions
    {
        public static void SafeInvoke<T>(this EventHandler<T> handler, object sender, T args) where T : EventArgs
        {
            if (handler != null) handler(sender, args);
        }

        public static DateTime ToDateTime(this TimeDo time, DateTime day)
        {
            return new DateTime(day.Year, day.Month, day.Day, time.Hour, time.Minute, 0);
        }
    }
}
