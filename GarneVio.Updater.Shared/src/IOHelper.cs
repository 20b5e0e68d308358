/*
 * Static helpers that join two path parts and delete a file if present.
 */
using System.IO;

namespace GarneVio.Updater.Shared
{
    public static class IOHelper
    {
        public static string CombinePath(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }

        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                // Resetting attributes lets a read-only file be deleted.
                File.SetAttributes(path, FileAttributes.Normal);
                File.Delete(path);
            }
        }
    }
}
