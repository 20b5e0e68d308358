using System;
using System.Collections;

namespace GarneVio.Business.Reporter
{
	public class ReportEventsComparer : IComparer
	{
		private IList List { get; set; }

        public ReportEventsComparer(IList list) 
        {
			this.List = list;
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
				if (List.IndexOf(master) < List.IndexOf(slave))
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
