/*
 * Two WinForms controls. One is a panel that draws a rectangular border over its normal painting.
 * The other is a list view that raises DeleteAction when Delete is pressed. Setting BorderColor
 * repaints at once, while BorderWidth takes effect only at the next paint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GarneVio.Client.Common.Controls
{
    /// <summary>A panel with a one-pixel border of its own colour.</summary>
    public class CustomPanel : PaintPanel
    {
        private Color borderColor = Color.Transparent;

        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; Invalidate(); }
        }

        public int BorderWidth { get; set; } = 1;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (BorderWidth <= 0) return;
            using (var pen = new Pen(borderColor, BorderWidth))
            {
                // The rectangle ends at Width - 1 and Height - 1 so a one-pixel pen stays inside
                // the control; wider pens are centred on that line and half spills past the edge.
                // The default Transparent colour draws nothing visible.
                e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
            }
        }
    }

    /// <summary>A list view that reports the Delete key as DeleteAction.</summary>
    public class CustomListView : ListView
    {
        public event Action DeleteAction;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Fires after the base handling, and only when someone has subscribed.
            if (e.KeyCode == Keys.Delete && DeleteAction != null) DeleteAction();
        }
    }
}
