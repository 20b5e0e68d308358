// Stands in for AlphaFS (Alphaleonis.Win32.Filesystem) on machines without the Win32 file API:
// the static File, Directory and Path members the product calls, handed on to System.IO.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using IO = System.IO;

namespace Alphaleonis.Win32.Filesystem
{
    public static class Path
    {
        public static readonly char DirectorySeparatorChar = IO.Path.DirectorySeparatorChar;
        public static readonly char VolumeSeparatorChar = IO.Path.VolumeSeparatorChar;
        public static readonly string DirectorySeparator = DirectorySeparatorChar.ToString();
        private const string LongPrefix = @"\\?\", LongUncPrefix = @"\\?\UNC\";

        public static string Combine(params string[] paths) => IO.Path.Combine(paths);
        public static string GetDirectoryName(string path) => IO.Path.GetDirectoryName(path);
        public static string GetFileName(string path) => IO.Path.GetFileName(path);
        public static string GetFileNameWithoutExtension(string path) => IO.Path.GetFileNameWithoutExtension(path);
        public static string GetExtension(string path) => IO.Path.GetExtension(path);
        public static string GetPathRoot(string path) => IO.Path.GetPathRoot(path);
        public static string GetTempFileName() => IO.Path.GetTempFileName();
        public static bool IsLongPath(string path) => path != null && path.StartsWith(LongPrefix, StringComparison.Ordinal);

        public static string GetRegularPath(string path)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            if (path.StartsWith(LongUncPrefix, StringComparison.OrdinalIgnoreCase)) return @"\\" + path.Substring(LongUncPrefix.Length);
            return IsLongPath(path) ? path.Substring(LongPrefix.Length) : path;
        }

        // Long (\\?\) paths exist only in the Win32 API; System.IO takes the regular form.
        public static string GetLongPath(string path) => GetRegularPath(path);
    }

    public static class File
    {
        public static bool Exists(string path) => IO.File.Exists(path);
        public static void Delete(string path) => IO.File.Delete(path);
        public static void Copy(string source, string destination) => IO.File.Copy(source, destination);
        public static void Move(string source, string destination) => IO.File.Move(source, destination);
        public static FileStream Open(string path, FileMode mode, FileAccess access, FileShare share) => IO.File.Open(path, mode, access, share);
        public static string ReadAllText(string path, Encoding encoding) => IO.File.ReadAllText(path, encoding);

        /// <summary>
        /// Reads the target with libc readlink, so only symbolic links resolve. This stub fills
        /// PrintName alone, unlike AlphaFS, whose LinkTargetInfo also carries SubstituteName.
        /// </summary>
        public static LinkTargetInfo GetLinkTargetInfo(string path)
        {
            var buffer = new byte[4096];
            var length = readlink(Path.GetRegularPath(path), buffer, buffer.Length);
            if (length < 0) throw new IOException("Not a reparse point: " + path);
            var target = Encoding.UTF8.GetString(buffer, 0, length);
            return new LinkTargetInfo { PrintName = target };
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int readlink(string path, byte[] buffer, int size);
    }

    public static class Directory
    {
        public static bool Exists(string path) => IO.Directory.Exists(path);
        public static DirectoryInfo CreateDirectory(string path) => new DirectoryInfo(IO.Directory.CreateDirectory(path));
        public static void Delete(string path) => IO.Directory.Delete(path);
        public static void Delete(string path, bool recursive) => IO.Directory.Delete(path, recursive);
        public static string GetDirectoryRoot(string path) => IO.Directory.GetDirectoryRoot(path);
    }

    public class LinkTargetInfo
    {
        public string PrintName { get; internal set; }
    }
}
