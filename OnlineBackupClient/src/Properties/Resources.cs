/*
 * Supplies the client's small icons at 16 pixels and its large status images at 48, each made
 * afresh by Blank every time its property is read.
 */
using System.Drawing;

namespace GarneVio.Client.Properties
{
    /// <summary>The client's own images; the art is missing, so each is a blank placeholder.</summary>
    internal static class Resources
    {
        /// <summary>
        /// Width and height both take size, so Blank(16) yields a 16 by 16 bitmap with nothing
        /// drawn, and each property read returns a new object.
        /// </summary>
        private static Bitmap Blank(int size) { return new Bitmap(size, size); }

        internal static Bitmap error_icon_small { get { return Blank(16); } }
        internal static Bitmap warninig_icon_small { get { return Blank(16); } }
        internal static Bitmap success_icon_small { get { return Blank(16); } }
        internal static Bitmap information_icon_small { get { return Blank(16); } }
        internal static Bitmap report_icon_small { get { return Blank(16); } }
        internal static Bitmap status_good { get { return Blank(48); } }
        internal static Bitmap status_error { get { return Blank(48); } }
        internal static Bitmap status_warning { get { return Blank(48); } }
        internal static Bitmap status_migrated { get { return Blank(48); } }
    }
}
