/*
 * Operating-system helpers: the client's data folder, path joining and comparison, OS version,
 * privileges, shutdown, shell dialogs and the mail clients' folders. Calls that only Windows has
 * answer "no" elsewhere.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GarneVio.Client.Shared.SystemCore.Enums;
using Microsoft.Win32;

namespace GarneVio.Client.Shared.SystemCore.Win32
{
    public static class Win32Helper
    {
        private const string ClientDataFolderName = "OnlineBackup";

        public static bool IsWinNTFamily()
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT;
        }

        public static bool IsWin64
        {
            // Reports the operating system's bitness, so it is true for a 32-bit process on 64-bit
            // Windows too.
            get { return Environment.Is64BitOperatingSystem; }
        }

        public static bool CanShutDownComputer
        {
            get { return IsWinNTFamily(); }
        }

        /// <summary>Folder holding the settings, logs and schedule that the service and the client share.</summary>
        public static string GetClientApplicationData()
        {
            // Built from the machine-wide common application data folder rather than a per-user
            // one, so the service and the client resolve the same path, e.g.
            // C:\ProgramData\OnlineBackup.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ClientDataFolderName);
        }

        /// <summary>
        /// Needs at least one part, since the first is read unchecked; null or empty later parts
        /// are skipped. Each join trims slashes on both sides and puts one separator between, e.g.
        /// ("C:\data\", "/logs", "", "a.txt") gives C:\data\logs\a.txt on Windows. When the result
        /// so far is empty, the next part is taken as it is.
        /// </summary>
        public static string MapPath(params string[] parts)
        {
            string result = parts[0] ?? string.Empty;
            for (int i = 1; i < parts.Length; i++)
            {
                if (string.IsNullOrEmpty(parts[i])) continue;
                result = result.Length == 0 ? parts[i] : result.TrimEnd('\\', '/') + Path.DirectorySeparatorChar + parts[i].TrimStart('\\', '/');
            }
            return result;
        }

        /// <summary>
        /// Creates every missing level of the path; null or empty counts as success, and any
        /// exception, such as a denied or invalid path, gives false.
        /// </summary>
        public static bool ForceDirectories(string path)
        {
            try
            {
                if (!string.IsNullOrEmpty(path) && !Directory.Exists(path)) Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string NormalizePath(string path)
        {
            // Null becomes empty, forward slashes become backslashes and trailing ones are
            // dropped, so "C:/Data/" and "c:\data" compare equal; a root such as "C:\" becomes
            // "C:".
            return (path ?? string.Empty).Replace('/', '\\').TrimEnd('\\');
        }

        public static bool IsSamePath(string path1, string path2)
        {
            return string.Equals(NormalizePath(path1), NormalizePath(path2), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>True when path is parentPath itself or lies under it.</summary>
        public static bool IsSubPath(string path, string parentPath)
        {
            string child = NormalizePath(path), parent = NormalizePath(parentPath);
            // The backslash added to the parent stops a sibling with a longer name from matching:
            // C:\data2 is not under C:\data, while C:\data\x is; a parent of C:\ is first cut to
            // C: and then matches C:\x.
            return string.Equals(child, parent, StringComparison.OrdinalIgnoreCase)
                || child.StartsWith(parent + "\\", StringComparison.OrdinalIgnoreCase);
        }

        public static string LoadStringFromFile(string fileName)
        {
            // A missing file or an IOException gives an empty string; other exceptions, such as
            // UnauthorizedAccessException, reach the caller.
            try { return File.Exists(fileName) ? File.ReadAllText(fileName) : string.Empty; }
            catch (IOException) { return string.Empty; }
        }

        private static bool IsServer
        {
            get
            {
                // ProductType is WinNT on workstations; any other value counts as a server, and a
                // missing value falls back to WinNT, so it reads as a workstation.
                var type = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\ProductOptions", "ProductType", "WinNT") as string;
                return !string.Equals(type, "WinNT", StringComparison.OrdinalIgnoreCase);
            }
        }

        public static OSVersion GetOSVersion()
        {
            OperatingSystem os = Environment.OSVersion;
            // Only the minor version is looked at here: 0 gives 95, 10 gives 98 and 90 gives Me.
            if (os.Platform == PlatformID.Win32Windows)
                return os.Version.Minor == 0 ? OSVersion.Win95 : os.Version.Minor < 90 ? OSVersion.Win98 : OSVersion.WinMe;
            // Any platform other than Win32NT and Win32Windows, Unix included, ends here.
            if (os.Platform != PlatformID.Win32NT) return OSVersion.UnknownWin32;
            bool server = IsServer;
            // Major and minor are folded into one key, e.g. 6.1 gives 61, which is Windows 7 or,
            // on a server, 2008 R2; versions outside the table give UnknownNT.
            switch (os.Version.Major * 10 + os.Version.Minor)
            {
                case 40: return OSVersion.WinNT;
                case 50: return OSVersion.Win2000;
                case 51: return OSVersion.WinXP;
                case 52: return OSVersion.Win2003;
                case 60: return server ? OSVersion.Win2008 : OSVersion.WinVista;
                case 61: return server ? OSVersion.Win2008R2 : OSVersion.Win7;
                case 62: return server ? OSVersion.Win2012 : OSVersion.Win8;
                case 63: return server ? OSVersion.Win2012R2 : OSVersion.Win8Dot1;
                default: return OSVersion.UnknownNT;
            }
        }

        public static FullOSVersion FullOsVersion
        {
            get
            {
                // Win2000 checks IsServer again and XP splits on 64-bit; NT 4, Windows 9x and
                // every unknown version map to Unknown.
                switch (GetOSVersion())
                {
                    case OSVersion.Win2000: return IsServer ? FullOSVersion.Win2000Server : FullOSVersion.Win2000Professional;
                    case OSVersion.WinXP: return IsWin64 ? FullOSVersion.XpProfessional64 : FullOSVersion.XpProfessional;
                    case OSVersion.Win2003: return FullOSVersion.Server2003;
                    case OSVersion.WinVista: return FullOSVersion.Vista;
                    case OSVersion.Win2008: return FullOSVersion.Server2008;
                    case OSVersion.Win7: return FullOSVersion.Seven;
                    case OSVersion.Win2008R2: return FullOSVersion.Server2008R2;
                    case OSVersion.Win8: return FullOSVersion.Eight;
                    case OSVersion.Win8Dot1: return FullOSVersion.EightDotOne;
                    case OSVersion.Win2012: return FullOSVersion.Server2012;
                    case OSVersion.Win2012R2: return FullOSVersion.Server2012R2;
                    default: return FullOSVersion.Unknown;
                }
            }
        }

        public static string GetOsName()
        {
            // Off the NT family the registry is not read; a missing ProductName falls back to the
            // runtime's version string.
            var name = IsWinNTFamily() ? Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName", null) as string : null;
            return name ?? Environment.OSVersion.VersionString;
        }

        public static bool IsInDomain()
        {
            // A non-empty domain name for the local computer counts as domain membership; any
            // failure to read it gives false.
            try { return !string.IsNullOrEmpty(IPGlobalProperties.GetIPGlobalProperties().DomainName); }
            catch (Exception) { return false; }
        }

        #region Privileges and shutdown

        /// <summary>
        /// Native TOKEN_PRIVILEGES holding exactly one privilege; Pack = 4 keeps the 8-byte Luid
        /// right after Count, at offset 4, as in the native layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct TokenPrivilege
        {
            public int Count;
            public long Luid;
            public int Attributes;
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr process, int access, out IntPtr token);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LookupPrivilegeValue(string system, string name, out long luid);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool AdjustTokenPrivileges(IntPtr token, bool disableAll, ref TokenPrivilege newState, int length, IntPtr previous, IntPtr returnLength);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool ExitWindowsEx(int flags, int reason);

        public static bool SetPrivilege(string privilege, bool enable)
        {
            if (!IsWinNTFamily()) return false;
            IntPtr token;
            // TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY
            if (!OpenProcessToken(Process.GetCurrentProcess().Handle, 0x20 | 0x8, out token)) return false;
            try
            {
                // Attributes 2 is SE_PRIVILEGE_ENABLED; 0 removes the enabled state.
                var tp = new TokenPrivilege { Count = 1, Attributes = enable ? 2 : 0 };
                // The steps run in order and stop at the first failure. AdjustTokenPrivileges can
                // succeed without granting a privilege the account does not hold, leaving
                // ERROR_NOT_ALL_ASSIGNED as the last error, which the final check turns into
                // false.
                return LookupPrivilegeValue(null, privilege, out tp.Luid)
                    && AdjustTokenPrivileges(token, false, ref tp, 0, IntPtr.Zero, IntPtr.Zero)
                    && Marshal.GetLastWin32Error() == 0;
            }
            finally
            {
                Win32Native.CloseHandle(token);
            }
        }

        public static bool SetPrivileges(string[] privileges, bool[] values)
        {
            bool result = true;
            // Every privilege is attempted even after one fails, since &= does not short-circuit;
            // values must be at least as long as privileges.
            for (int i = 0; i < privileges.Length; i++) result &= SetPrivilege(privileges[i], values[i]);
            return result;
        }

        public static bool ShutdownSystem(bool force)
        {
            // Shuts down and powers off; force adds the flag that closes applications without
            // waiting for them.
            return ShutdownSystem(ShutdownFlags.SHUTDOWN | ShutdownFlags.POWEROFF | (force ? ShutdownFlags.FORCE : 0));
        }

        public static bool ShutdownSystem(ShutdownFlags flags)
        {
            if (!IsWinNTFamily()) return false;
            // The shutdown privilege is requested first; its result is not checked, and
            // ExitWindowsEx alone decides the return value.
            SetPrivilege(SystemPriviliges.SeShutdownPrivilege, true);
            return ExitWindowsEx((int)flags, 0);
        }

        #endregion

        #region Volumes

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool GetVolumePathNamesForVolumeNameW(string volumeName, char[] names, int length, out int returnLength);

        /// <summary>Mount points (e.g. "C:\") of a volume given by its GUID name (\\?\Volume{...}\).</summary>
        public static IList<string> GetVolumePathNames(string volumeName)
        {
            var result = new List<string>();
            if (!IsWinNTFamily()) return result;
            int length;
            // A first try uses 1024 characters; if it fails, length holds the size needed and the
            // call is repeated once with that buffer, a second failure throwing Win32Exception.
            var buffer = new char[1024];
            if (!GetVolumePathNamesForVolumeNameW(volumeName, buffer, buffer.Length, out length))
            {
                buffer = new char[length];
                if (!GetVolumePathNamesForVolumeNameW(volumeName, buffer, buffer.Length, out length))
                    throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            // The buffer holds the mount points separated by NUL characters with an extra NUL at
            // the end; splitting and dropping empty entries keeps just the paths.
            result.AddRange(new string(buffer, 0, length).Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries));
            return result;
        }

        #endregion

        #region Shell

        public static void Navigate(string url)
        {
            // Hands the text to the shell to open, such as a URL in the default browser; any
            // failure is ignored.
            try { Process.Start(url); }
            catch (Exception) { }
        }

        public static string BrowseForFolder(string description)
        {
            return BrowseForFolder(description, string.Empty);
        }

        public static string BrowseForFolder(string description, string selectedPath)
        {
            using (var dialog = new FolderBrowserDialog { Description = description, SelectedPath = selectedPath ?? string.Empty })
            {
                // Cancelling gives an empty string, unlike BrowseForFolderClass, which returns the
                // dialog's path either way.
                return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : string.Empty;
            }
        }

        public static string BrowseForFile(string initialDirectory, string filter, string fileName)
        {
            // Null directory and file name become empty; the filter uses the dialog's "Text|*.txt"
            // form, and cancelling gives an empty string.
            using (var dialog = new System.Windows.Forms.OpenFileDialog { InitialDirectory = initialDirectory ?? string.Empty, Filter = filter, FileName = fileName ?? string.Empty })
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : string.Empty;
            }
        }

        public static string GetFavorites()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
        }

        #endregion

        #region Mail clients

        private static string LocalAppData(string subFolder)
        {
            // Per-user local application data, e.g. C:\Users\name\AppData\Local\Microsoft\Outlook
            // for the Outlook folder.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), subFolder);
        }

        public static string GetMSOutlookFolder()
        {
            return LocalAppData(@"Microsoft\Outlook");
        }

        public static bool MSOutlookExist()
        {
            return Directory.Exists(GetMSOutlookFolder());
        }

        public static string GetMSWindowsMailFolder()
        {
            return LocalAppData(@"Microsoft\Windows Mail");
        }

        public static bool MSWindowsMailExist()
        {
            return Directory.Exists(GetMSWindowsMailFolder());
        }

        public static string GetMSOutlookExpressFolder()
        {
            string root = @"HKEY_CURRENT_USER\" + RegistryConstants.Identities;
            var user = Registry.GetValue(root, "Default User ID", null) as string;
            // The default identity's id, read from the identities key, picks the subkey whose
            // Store Root names the store folder; if either value is missing, the lookup stops with
            // null.
            var store = user == null ? null : Registry.GetValue(root + "\\" + user + "\\" + RegistryConstants.OutlookRoot + @"Outlook Express\5.0", "Store Root", null) as string;
            // Store Root may hold environment variables such as %UserProfile%, which are expanded;
            // a missing value gives an empty string.
            return store == null ? string.Empty : Environment.ExpandEnvironmentVariables(store);
        }

        public static bool MSOutlookExpressExist()
        {
            string folder = GetMSOutlookExpressFolder();
            return folder.Length > 0 && Directory.Exists(folder);
        }

        #endregion
    }
}
