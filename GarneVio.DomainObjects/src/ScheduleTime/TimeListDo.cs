/*
 * Keeps times of day in chronological order by re-sorting the whole list after each Add or
 * AddRange call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace GarneVio.DomainObjects.ScheduleTime
{
    [Serializable]
    [ComVisible(false)]
    public class TimeListDo : List<TimeDo>
    {
        private sealed class TimeDoComparer : IComparer<TimeDo>
        {
            private const int hourFactor = 397;

            [ComVisible(false)]
            public int Compare(TimeDo x, TimeDo y)
			{
				// Key is hour*397+minute; for minutes under 397, 0:59 gives 59 and 1:05 gives 402,
				// so the hour decides first.
				return (x.Hour * hourFactor + x.Minute).CompareTo(y.Hour * hourFactor + y.Minute);
			}
        }

        [ComVisible(false)]
        public new void Add(TimeDo task)
        {
            base.Add(task);
            Sort(new TimeDoComparer());
        }

        [ComVisible(false)]
        public new void AddRange(IEnumerable<TimeDo> collection)
        {
            base.AddRange(collection);
            Sort(new TimeDoComparer());
        }
    }
}
