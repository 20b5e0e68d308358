/*
 * Win32 entry points and constants that the product calls directly (files, network drives, processes,
 * system metrics, restart registration, delayed moves, error texts).
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace GarneVio.Client.Shared.SystemCore.Win32
{
    public static class Win32Native
    {
        /// <summary>
        /// Access rights for CreateFile; NtfsUsnJournal opens volumes with GENERIC_READ and adds
        /// GENERIC_WRITE when it creates a journal.
        /// </summary>
        public const uint GENERIC_READ = 0x80000000, GENERIC_WRITE = 0x40000000;
        public const uint FILE_SHARE_NONE = 0, FILE_SHARE_READ = 1, FILE_SHARE_WRITE = 2;
        public const uint CREATE_ALWAYS = 2, OPEN_EXISTING = 3;
        /// <summary>
        /// Lets CreateFile open a directory or volume handle, which Win32Api.OpenHandle relies on
        /// to read a folder's identity.
        /// </summary>
        public const uint FILE_FLAG_BACKUP_SEMANTICS = 0x02000000;
        /// <summary>
        /// CreateFile's failure value; Win32Api.IsValid compares handles against it through
        /// ToInt64.
        /// </summary>
        public const int INVALID_HANDLE_VALUE = -1;

        /// <summary>
        /// Index for which GetSystemMetrics answers nonzero when the session is a Remote Desktop
        /// one.
        /// </summary>
        public enum SystemMetrics { SM_REMOTESESSION = 0x1000 }

        /// <summary>
        /// Flags for MoveFileEx; MovefileDelayUntilReboot defers the move until the next restart
        /// instead of doing it now.
        /// </summary>
        [Flags]
        public enum MoveFileFlags { MovefileReplaceExisting = 1, MovefileCopyAllowed = 2, MovefileDelayUntilReboot = 4, MovefileWriteThrough = 8 }

        [Flags]
        public enum FormatMessageFlags { FORMAT_MESSAGE_IGNORE_INSERTS = 0x200, FORMAT_MESSAGE_FROM_SYSTEM = 0x1000 }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct NetResource
        {
            public int iScope, iType, iDisplayType, iUsage;
            public string sLocalName, sRemoteName, sComment, sProvider;
        }

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr CreateFile(string fileName, uint desiredAccess, uint shareMode, int securityAttributes, uint creationDisposition, uint flagsAndAttributes, int templateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr handle);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool TerminateProcess(uint hProcess, int exitCode);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool MoveFileEx(string existingFileName, string newFileName, MoveFileFlags flags);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern int FormatMessage(FormatMessageFlags flags, IntPtr source, int messageId, int languageId, StringBuilder buffer, int size, string[] arguments);

        /// <summary>
        /// Returns an HRESULT, zero when the restart command line was registered.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegisterApplicationRestart(string commandLine, int flags);

        [DllImport("user32.dll", EntryPoint = "GetSystemMetrics")]
        private static extern int NativeGetSystemMetrics(SystemMetrics index);

        /// <summary>
        /// Off the NT family the native call is skipped and 0 comes back, so SM_REMOTESESSION then
        /// reads as a local session.
        /// </summary>
        public static int GetSystemMetrics(SystemMetrics index)
        {
            return Win32Helper.IsWinNTFamily() ? NativeGetSystemMetrics(index) : 0;
        }

        /// <summary>
        /// Returns 0 when the connection is made, otherwise a Win32 error code, so callers read the
        /// result rather than the last error.
        /// </summary>
        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        public static extern int WNetAddConnection2W(ref NetResource netResource, string password, string userName, int flags);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        public static extern int WNetCancelConnection2W(string name, int flags, int force);
    }
}
