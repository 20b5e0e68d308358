/*
 * Panel that turns on user painting, all painting in WM_PAINT and double buffering, to reduce
 * flicker.
 */
using System.Windows.Forms;

namespace GarneVio.Client.Common.Controls
{
    public class PaintPanel : Panel
    {
        public PaintPanel()
        {
            SetStyle(ControlStyles.UserPaint
                     | ControlStyles.AllPaintingInWmPaint
                     | ControlStyles.DoubleBuffer, true);
        }
    }
}
