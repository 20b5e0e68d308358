/*
 * Holds the client's shared look: fixed RGB colours for form backgrounds, status rows and text,
 * two fonts, and a custom colour read from reseller resources. A static constructor sets every
 * value once, on first use of the class, and the private setters keep other code from changing
 * them.
 */
using System;
using System.Drawing;
using System.Linq;
using GarneVio.Resources;

namespace GarneVio.Client.Facade
{
    public static class Style
    {
        static Style()
        {
            MainFormColor = Color.FromArgb(100, 104,107);
            TopFormColor = Color.FromArgb(215,219,220);
            SuccessfullyCompletedColor = Color.FromArgb(223, 246, 221);
            MigratedToBaasColor = Color.FromArgb(0, 32, 77);
            FailedColor = Color.FromArgb(247, 220, 220);
            WarningColor = Color.FromArgb(245, 240, 221);
            TextColor = Color.FromArgb(51, 51, 51);
            // Both fonts are built on this one family.
            var fontFamily = GetFontFamily();
            
            // Sizes are in pixels, 16 for headings and 13 for body text.
            H1Font = new Font(fontFamily, 16f, GraphicsUnit.Pixel);
            TextFont = new Font(fontFamily, 13f, GraphicsUnit.Pixel);
            CustomColor = ResellerResources.Instance.GetColor("Client.CustomColor");
        }

        public static Color MainFormColor { get; private set; }

        public static Color SuccessfullyCompletedColor { get; private set; }

        public static Color MigratedToBaasColor { get; private set; }

        public static Color FailedColor { get; private set; }

        public static Color WarningColor { get; private set; }
        
        public static Color TopFormColor { get; private set; }

        public static Font H1Font { get; private set; }

        public static Font TextFont { get; private set; }

        public static Color TextColor { get; private set; }

        public static Color CustomColor { get; private set; }

        private static FontFamily GetFontFamily()
        {
            FontFamily fontFamilyUsed = null;
            var fontNames = new[] { "Segoe UI", "Tahoma" };
            // Tries Segoe UI, then Tahoma, comparing names case-insensitively and stopping at the
            // first installed match; if neither is installed, the first installed family is used.
            for (int i = 0; fontFamilyUsed == null && i < fontNames.Length; i++)
                fontFamilyUsed = FontFamily.Families.FirstOrDefault(fontFamily => fontFamily.Name.Equals(fontNames[i], StringComparison.OrdinalIgnoreCase));
            return fontFamilyUsed ?? FontFamily.Families.First();
        }
    }
}
