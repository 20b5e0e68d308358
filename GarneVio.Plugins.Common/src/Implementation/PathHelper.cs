/*
 * Rebuilds an existing Windows path with the casing stored on disk. It walks the path one
 * backslash-separated part at a time and asks each directory for the next part. Paths that do not
 * exist, or whose rebuilt form does not match the input ignoring case, are returned unchanged.
 */
using System;
using System.Linq;
using System.IO;

namespace GarneVio.Plugins.Common.Implementation
{
    public static class PathHelper
    {
        public static string GetCaseSensitivePath(string dirOrFile)
        {
            if (!File.Exists(dirOrFile) && !Directory.Exists(dirOrFile))
            {
                return dirOrFile;
            }

            string path = string.Empty;

            var separator = new[] { @"\" };
            string[] dirParts = dirOrFile.Split(separator, StringSplitOptions.None);

            foreach (string dirPart in dirParts)
            {
                // The first part, for example a drive such as c:, is kept as typed. A path with no
                // separator leaves path empty, so the input is returned.
                if (string.IsNullOrEmpty(path))
                {
                    if (dirParts.Count() != 1)
                    {
                        path = dirPart + @"\";
                    }

                    continue;
                }

                // Each part is used as a search pattern inside the path built so far, and the
                // first match comes back as a full path in on-disk casing. A part with no match is
                // skipped.
                string[] fileSystemEntries = Directory.GetFileSystemEntries(path, dirPart);

                if (fileSystemEntries.Any())
                {
                    path = Directory.GetFileSystemEntries(path, dirPart)[0];
                }
            }

            // Example: with folders stored as Windows and System32, c:\windows\system32 becomes
            // c:\Windows\System32, kept because it equals the input ignoring case. Any other
            // result falls back to the input.
            path = string.IsNullOrEmpty(path) || !path.Equals(dirOrFile, StringComparison.InvariantCultureIgnoreCase) ? dirOrFile : path;

            return path;
        }
    }
}
