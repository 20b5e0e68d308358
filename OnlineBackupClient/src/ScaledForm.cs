/*
 * Base form that, on Load, rescales its direct child controls by the ratio between the auto-scale
 * size of an 8.25-point font in the form's font family and that of the form's own font.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GarneVio.Client
{
    /// <summary>
    /// Summary description for ScaledForm.
    /// </summary>
    public class ScaledForm : System.Windows.Forms.Form
    {
        public ScaledForm()
        {
            Load += LoadForm;    
        }

        private void LoadForm(object sender, EventArgs e)
        {
            MakeScale();
        }

        public void MakeScale()
        {
            float  fontSize = (float)8.25;
            Font sf = new Font(Font.Name, fontSize);

            SizeF saSize = GetAutoScaleSize(sf);
            sf.Dispose();
            SizeF formsSize = GetAutoScaleSize(Font);

            // For example, if the form font's scale width is twice the reference width, wScale is
            // 0.5 and controls shrink by half.
            float wScale = saSize.Width / formsSize.Width;
            float hScale = saSize.Height / formsSize.Height;

            foreach (Control c in Controls)
            {
                // Controls are scaled only when a ratio differs from 1.
                if (wScale != 1 || hScale != 1) 
                {
                    c.Scale(wScale, hScale);
                }
            }
        }
    }
}
