using System;
using System.Collections;
using System.Windows.Forms;
using GarneVio.Business.Reporter;

namespace GarneVio.Client.Views
{
    internal class ReportEventComparer : IComparer
    {
        public ReportEventComparer(SortOrder sortOrder, int columnToSort)
        {
            Order = sortOrder;
            SortColumn = columnToSort;
        }

        public SortOrder Order { get; set; }

        public int SortColumn { get; set; }

        /// <summary>
        /// Compares two ListViewItems based on the SortOrder, SortColumn, and the return value.
        /// </summary>
        /// <param name="x"> First item to compare </param>
        /// <param name="y"> Second item to compare </param>
        /// <returns> The result of the comparison.</returns>
        public int Compare(object x, object y)
        {
            int returnVal;
            var item1 = (ListViewItem)x;
            var item2 = (ListViewItem)y;
          
            if (SortColumn == 2 || SortColumn == 3)
            {
                var reportEvent1 = (ReportEvent)item1.Tag;
                var reportEvent2 = (ReportEvent)item2.Tag;

                returnVal = SortColumn == 2
                                ? DateTime.Compare(reportEvent1.EventDate, reportEvent2.EventDate)
                                : TimeSpan.Compare(reportEvent1.EventDate.TimeOfDay, reportEvent2.EventDate.TimeOfDay);
            }
            else
            {
                // Do the comparison
                returnVal = String.Compare(item1.SubItems[SortColumn].Text, item2.SubItems[SortColumn].Text);
            }

            if (Order == SortOrder.Descending)
                returnVal *= -1;

            return returnVal;
        }
    }
}
