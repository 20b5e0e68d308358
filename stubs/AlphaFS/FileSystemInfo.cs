// Stands in for AlphaFS (Alphaleonis.Win32.Filesystem) on machines without the Win32 file API:
// FileSystemInfo, FileInfo and DirectoryInfo wrap System.IO's own (which are sealed) with the members the product calls.
using System;
using System.IO;
using System.Linq;
using IO = System.IO;

namespace Alphaleonis.Win32.Filesystem
{
    /// <summary>
    /// Every call goes through System.IO, so paths get System.IO's own handling and limits, not
    /// AlphaFS's Win32 long-path calls, and Attributes cannot be set here, unlike AlphaFS.
    /// </summary>
    public abstract class FileSystemInfo
    {
        protected readonly IO.FileSystemInfo Info;
        protected FileSystemInfo(IO.FileSystemInfo info) { Info = info; }

        public FileAttributes Attributes => Info.Attributes;
        public DateTime CreationTime { get => Info.CreationTime; set => Info.CreationTime = value; }
        public DateTime LastWriteTime { get => Info.LastWriteTime; set => Info.LastWriteTime = value; }
        public bool Exists => Info.Exists;
        public string FullName => Info.FullName;
        public string Name => Info.Name;
        public void Refresh() => Info.Refresh();
    }

    public sealed class FileInfo : FileSystemInfo
    {
        public FileInfo(string fileName) : base(new IO.FileInfo(fileName)) { }
        internal FileInfo(IO.FileInfo info) : base(info) { }

        public long Length => ((IO.FileInfo)Info).Length;
        public string DirectoryName => ((IO.FileInfo)Info).DirectoryName;
    }

    public sealed class DirectoryInfo : FileSystemInfo
    {
        private IO.DirectoryInfo Dir => (IO.DirectoryInfo)Info;
        public DirectoryInfo(string path) : base(new IO.DirectoryInfo(path)) { }
        internal DirectoryInfo(IO.DirectoryInfo info) : base(info) { }

        public DirectoryInfo Parent => Dir.Parent == null ? null : new DirectoryInfo(Dir.Parent);
        public FileInfo[] GetFiles() => Dir.GetFiles().Select(f => new FileInfo(f)).ToArray();
        public DirectoryInfo[] GetDirectories() => Dir.GetDirectories().Select(d => new DirectoryInfo(d)).ToArray();
    }
}
