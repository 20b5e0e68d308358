/*
 * Pulls a shortcut's local target path straight from the bytes of the link file. It skips the
 * fixed header and any item-ID list, then follows the offset stored in the LinkInfo block.
 */
using System;
using System.IO;
using System.Text;

namespace GarneVio.Client.Explorer
{
    /// <summary>A shell link (.lnk) file; reads the local path of its target from the link's LinkInfo block.</summary>
    public class ShellShortcut : IDisposable
    {
        private readonly string path;

        public ShellShortcut(string path)
        {
            this.path = path;
        }

        public string GetLinkPath()
        {
            byte[] data = File.ReadAllBytes(path);
            int flags = BitConverter.ToInt32(data, 0x14), offset = 0x4C;
            if ((flags & 1) != 0)
                offset += 2 + BitConverter.ToUInt16(data, offset);
            if ((flags & 2) == 0)
                return string.Empty;
            // The path starts at the LinkInfo start plus the offset read 16 bytes into it, and
            // ends at the next zero byte.
            int start = offset + BitConverter.ToInt32(data, offset + 16), end = Array.IndexOf(data, (byte)0, start);
            return Encoding.Default.GetString(data, start, end - start);
        }

        public void Dispose()
        {
        }
    }
}
