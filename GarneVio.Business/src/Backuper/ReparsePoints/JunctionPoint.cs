using System;
using System.IO;

namespace GarneVio.Business.Backuper.ReparsePoints
{
    /// <summary>
    /// Junctions (directory reparse points) and their targets.
    /// </summary>
    public static class JunctionPoint
    {
        public static bool IsJunction(string path)
        {
            return Directory.Exists(path) && (new DirectoryInfo(path).Attributes & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint;
        }

        /// <summary>
        /// The folder the junction points to; the path itself when it is no junction, null when the target cannot be read.
        /// </summary>
        public static string GetTarget(string path)
        {
            if (!IsJunction(path))
            {
                return path;
            }

            try
            {
                return Alphaleonis.Win32.Filesystem.File.GetLinkTargetInfo(path).PrintName;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
