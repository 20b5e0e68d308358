using System.Drawing;

namespace GarneVio.Client.Explorer.Resources
{
    /// <summary>The explorer's own pictures; the art is missing, so each is a blank placeholder.</summary>
    internal static class Resource
    {
        internal static Bitmap refresh_active { get { return new Bitmap(16, 16); } }
        internal static Bitmap refresh_hover { get { return new Bitmap(16, 16); } }
    }
}
