/*
 * The Windows calls behind the change journal: volume and file handles, DeviceIoControl with the
 * journal control codes, the journal's state record and a file's reference number.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using GarneVio.Client.Shared.SystemCore.Win32;

namespace GarneVio.Client.Shared.Technologies.UsnJournal.NativeWin32
{
    public static class Win32Api
    {
        /// <summary>
        /// Control codes for DeviceIoControl on a volume handle: read records, create the journal,
        /// and query its state into USN_JOURNAL_DATA.
        /// </summary>
        public const uint FSCTL_READ_USN_JOURNAL = 0x000900bb;
        public const uint FSCTL_CREATE_USN_JOURNAL = 0x000900e7;
        public const uint FSCTL_QUERY_USN_JOURNAL = 0x000900f4;

        /// <summary>
        /// The journal's state as the query returns it: UsnJournalID changes when the journal is
        /// recreated, FirstUsn is the oldest record still held and NextUsn the position the next
        /// record will get.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct USN_JOURNAL_DATA
        {
            public ulong UsnJournalID;
            public long FirstUsn;
            public long NextUsn;
            public long LowestValidUsn;
            public long MaxUsn;
            public ulong MaximumSize;
            public ulong AllocationDelta;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CREATE_USN_JOURNAL_DATA
        {
            public ulong MaximumSize;
            public ulong AllocationDelta;
        }

        /// <summary>
        /// Request for a read: records from StartUsn on, keeping only those whose reasons meet
        /// ReasonMask, and only for the journal whose id is given.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct READ_USN_JOURNAL_DATA
        {
            public long StartUsn;
            public uint ReasonMask;
            public uint ReturnOnlyOnClose;
            public ulong Timeout;
            public ulong BytesToWaitFor;
            public ulong UsnJournalID;
        }

        /// <summary>
        /// Only FileIndexHigh and FileIndexLow are used, joined into the file reference number.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct BY_HANDLE_FILE_INFORMATION
        {
            public uint FileAttributes;
            public long CreationTime, LastAccessTime, LastWriteTime;
            public uint VolumeSerialNumber, FileSizeHigh, FileSizeLow, NumberOfLinks, FileIndexHigh, FileIndexLow;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool DeviceIoControl(IntPtr device, uint controlCode, IntPtr inBuffer, int inSize, IntPtr outBuffer, int outSize, out int bytesReturned, IntPtr overlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetFileInformationByHandle(IntPtr file, out BY_HANDLE_FILE_INFORMATION info);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool GetVolumeInformation(string rootPath, StringBuilder volumeName, int volumeNameSize, out uint serialNumber,
            out uint maximumComponentLength, out FileSystemFlags flags, StringBuilder fileSystemName, int fileSystemNameSize);

        /// <summary>Opens a file or directory (or "\\.\C:" for a volume) for reading its metadata.</summary>
        public static IntPtr OpenHandle(string path, uint access)
        {
            // Sharing read and write lets other programs keep using the file; backup semantics is
            // what lets a directory or volume path open.
            return Win32Native.CreateFile(path, access, Win32Native.FILE_SHARE_READ | Win32Native.FILE_SHARE_WRITE, 0,
                Win32Native.OPEN_EXISTING, Win32Native.FILE_FLAG_BACKUP_SEMANTICS, 0);
        }

        public static bool IsValid(IntPtr handle)
        {
            // CreateFile reports failure as -1; zero is rejected as well, so an unset handle never
            // passes.
            return handle != IntPtr.Zero && handle.ToInt64() != Win32Native.INVALID_HANDLE_VALUE;
        }

        /// <summary>The file reference number of a file or directory, or 0 when it can't be read.</summary>
        public static ulong GetFileId(string path)
        {
            try
            {
                // Access 0 asks for no read or write rights, only enough to query the file's
                // information.
                IntPtr handle = OpenHandle(path, 0);
                if (!IsValid(handle)) return 0;
                try
                {
                    BY_HANDLE_FILE_INFORMATION info;
                    // The two halves form one 64-bit number, e.g. high 0x1 and low 0x2 give
                    // 0x100000002; a failed query gives 0.
                    return GetFileInformationByHandle(handle, out info) ? ((ulong)info.FileIndexHigh << 32) | info.FileIndexLow : 0;
                }
                finally
                {
                    // The handle is closed whether or not the query succeeded.
                    Win32Native.CloseHandle(handle);
                }
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                // Only a missing kernel32 or entry point maps to 0; any other exception reaches
                // the caller.
                return 0;
            }
        }
    }
}
