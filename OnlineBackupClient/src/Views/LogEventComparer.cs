using System;
using System.Collections;
using System.Windows.Forms;
using GarneVio.KnownObjects;

namespace GarneVio.Client.Views
{
    internal class LogEventComparer : IComparer
    {
        public SortOrder Order { get; set; }

        public int SortColumn { get; set; }

        public LogEventComparer()
        {
            Order = SortOrder.Ascending;
            SortColumn = 0;
        }

        public LogEventComparer(SortOrder sortOrder, int columnToSort)
        {
            Order = sortOrder;
            SortColumn = columnToSort;
        }
        
        /// <summary>
        /// Compares two ListViewItems based on the SortOrder, SortColumn, and the return value.
        /// </summary>
        /// <param name="x"> First item to compare </param>
        /// <param name="y"> Second item to compare </param>
        /// <returns> The result of the comparison.</returns>
        public int Compare(object x, object y)
        {
            int returnVal;
            var listItem1 = (ListViewItem)x;
            var listItem2 = (ListViewItem)y;

            if (SortColumn == 1 || SortColumn == 2)
            {
                LogEvent logEvent1 = (LogEvent)listItem1.Tag;
                LogEvent logEvent2 = (LogEvent)listItem2.Tag;
                returnVal = SortColumn == 1 ? 
                                    DateTime.Compare(logEvent1.EventDate, logEvent2.EventDate) :
                                    TimeSpan.Compare(logEvent1.EventDate.TimeOfDay, logEvent2.EventDate.TimeOfDay);
            }else{
            // Do the comparison
            returnVal = String.Compare(listItem1.SubItems[SortColumn].Text, listItem2.SubItems[SortColumn].Text);
            }

            if (Order == SortOrder.Descending)
                returnVal *= -1;

            return returnVal;
        }
    }
}
