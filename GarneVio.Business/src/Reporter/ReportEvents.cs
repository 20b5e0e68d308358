/*
 * An ArrayList whose new indexer returns ReportEvent, so reading a slot that holds any other
 * object throws InvalidCastException.
 */
using System.Collections;

namespace GarneVio.Business.Reporter
{
    [System.Serializable]
    public class ReportEvents : ArrayList
    {
        public ReportEvents()
        {
        }

        public new ReportEvent this[int index]
        {
            get
            {
                return (ReportEvent)base[index];
            }
            set
            {
                base[index] = value;
            }
        }
    }
}
