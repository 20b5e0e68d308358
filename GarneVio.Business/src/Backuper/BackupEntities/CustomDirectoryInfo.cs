/*
 * A folder as a backup resource, built from its full path. Each property and method makes a fresh
 * DirectoryInfo from FullName, so results reflect the disk at the time of the call. Listing wraps
 * every found file and folder as a CustomFileInfo or CustomDirectoryInfo.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace GarneVio.Business.Backuper.BackupEntities
{
    [Serializable]
    [DataContract]
    public class CustomDirectoryInfo : CustomFileSystemInfo
    {
        public CustomDirectoryInfo() { }

        public CustomDirectoryInfo(string path) : base(path) { }

        protected override FileSystemInfo Info { get { return new DirectoryInfo(FullName); } }

        /// <summary>The folder's path on the server side (before the drive colon is replaced).</summary>
        public string ServerPath { get { return OriginalPath; } }

        /// <summary>
        /// Existence is checked first. A folder counts as a junction here when it carries the
        /// reparse point attribute.
        /// </summary>
        public bool IsJunction { get { return Exists && (Attributes & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint; } }

        public CustomDirectoryInfo Parent
        {
            get
            {
                var parent = new DirectoryInfo(FullName).Parent;
                // Null for a root folder, whose DirectoryInfo has no parent.
                return parent == null ? null : new CustomDirectoryInfo(parent.FullName);
            }
        }

        public void Create()
        {
            System.IO.Directory.CreateDirectory(FullName);
        }

        public CustomFileInfo[] GetFiles(string searchPattern = "*")
        {
            return new DirectoryInfo(FullName).GetFiles(searchPattern).Select(f => new CustomFileInfo(f.FullName)).ToArray();
        }

        public CustomDirectoryInfo[] GetDirectories()
        {
            return new DirectoryInfo(FullName).GetDirectories().Select(d => new CustomDirectoryInfo(d.FullName)).ToArray();
        }
    }
}
