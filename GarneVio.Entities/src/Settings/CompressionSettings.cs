/*
 * Compression switch, size bounds, and the extensions held as one delimited string.
 */
using System;
using System.Linq;

namespace GarneVio.Entities.Settings
{
    [Serializable]
    public class CompressionSettings
    {
        public bool Enabled = true;
        public string Extensions = ".zip;.rar;.7z;.gz;.cab;.jpg;.jpeg;.png;.mp3;.mp4;.avi";
        public long MinimumSize;
        public long MaximumSize;

        public string[] GetExtensionsBlackList()
        {
            // Splits on ; , or space, drops empty parts and adds a missing dot: "zip, .rar" gives
            // ".zip" and ".rar"; null gives an empty array.
            return (Extensions ?? string.Empty).Split(new[] { ';', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(e => e.StartsWith(".") ? e : "." + e).ToArray();
        }
    }
}
