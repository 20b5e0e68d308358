/*
 * Scans calendar days around now for the start moments of a day-based schedule, given a day test
 * and a start time.
 */
using System;

namespace GarneVio.ScheduleTask4Fromat.Schedulers
{
    /// <summary>
    /// Finds the start moments of a day-based schedule around now.
    /// </summary>
    internal static class DueMoments
    {
        public static DateTime Next(Func<DateTime, bool> dayMatches, int hour, int minute)
        {
            DateTime now = DateTime.Now;
            for (int day = 0; day <= 62; day++)
            {
                DateTime moment = now.Date.AddDays(day).AddHours(hour).AddMinutes(minute);
                // A start that has already passed today does not count: at 18:45, an 18:30 start
                // moves to the next matching day.
                if (moment >= now && dayMatches(moment))
                    return moment;
            }
            return DateTime.MaxValue;
        }

        public static DateTime Last(Func<DateTime, bool> dayMatches, int hour, int minute)
        {
            DateTime now = DateTime.Now;
            for (int day = 0; day <= 62; day++)
            {
                DateTime moment = now.Date.AddDays(-day).AddHours(hour).AddMinutes(minute);
                // Only moments strictly before now count, so a moment equal to now is left to
                // Next.
                if (moment < now && dayMatches(moment))
                    return moment;
            }
            return DateTime.MinValue;
        }
    }
}
