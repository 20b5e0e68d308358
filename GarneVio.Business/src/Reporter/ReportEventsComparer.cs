/*
 * Orders ReportEvent objects newest first by EventDate. Events with equal dates are ordered by
 * their position in a copy of the list given at construction, with later positions first.
 */
using System;
using System.Collections;

namespace GarneVio.Business.Reporter
{
	public class ReportEventsComparer : IComparer
	{
		private IList List { get; set; }

        public ReportEventsComparer(IList list) 
        {
			this.List = new ArrayList(list);
        }

		#region IComparer Members

		int IComparer.Compare(object x, object y)
		{
			ReportEvent master = (ReportEvent)x;
			ReportEvent slave = (ReportEvent)y;

			if (master.EventDate == slave.EventDate)
			{
				if (master == slave)
				{
					return 0;
				}
				// IndexOf returns -1 for an event that is not in the copied list, so such an event
				// sorts after listed events with the same date.
				int masterIndex = List.IndexOf(master);
				int slaveIndex = List.IndexOf(slave);
				if (masterIndex == slaveIndex)
				{
					return 0;
				}
				if (masterIndex < slaveIndex)
				{
					return 1;
				}
				return -1;
			}
			if (master.EventDate < slave.EventDate)
			{
				return 1;
			}
			return -1;
		}

		#endregion
	}
}
