/*
 * Product state kept in the registry under HKLM\SOFTWARE\OnlineBackupClient: whether the user was
 * moved to the newer backup service, and whether that service's client is installed.
 */
using System;
using Microsoft.Win32;

namespace GarneVio.Client.Shared.Helpers
{
    public static class RegistryHelper
    {
        /// <summary>
        /// The same key that ServiceHelper uses for its service-started mark, so both values live
        /// side by side under HKLM.
        /// </summary>
        private const string ProductKey = @"SOFTWARE\OnlineBackupClient";
        private const string UserMigratedValue = "UserMigrated";
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string ZenbevelClientName = "BackupClient";

        /// <summary>
        /// A missing key or a missing value reads as not migrated; any nonzero number counts as
        /// migrated, and a value that Convert.ToInt32 cannot turn into a number throws.
        /// </summary>
        public static bool IsUserMigrated()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ProductKey))
            {
                return key != null && Convert.ToInt32(key.GetValue(UserMigratedValue, 0)) != 0;
            }
        }

        /// <summary>
        /// CreateSubKey opens the key or creates it, then the flag is stored as a DWORD 1 or 0, the
        /// form IsUserMigrated reads back.
        /// </summary>
        public static void SetUserMigrated(bool migrated)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ProductKey))
            {
                key.SetValue(UserMigratedValue, migrated ? 1 : 0, RegistryValueKind.DWord);
            }
        }

        /// <summary>True when an installed product's display name is the newer service's client ("BackupClient").</summary>
        public static bool IsZenbevelInstalled()
        {
            using (RegistryKey uninstall = Registry.LocalMachine.OpenSubKey(UninstallKey))
            {
                if (uninstall == null) return false;
                foreach (string name in uninstall.GetSubKeyNames())
                {
                    using (RegistryKey product = uninstall.OpenSubKey(name))
                    {
                        var displayName = product == null ? null : product.GetValue("DisplayName") as string;
                        // Only spaces are stripped and case is ignored, so a display name of
                        // "Backup Client" or "backupclient" also matches; entries with no string
                        // DisplayName are skipped.
                        if (displayName != null && string.Equals(displayName.Replace(" ", string.Empty), ZenbevelClientName, StringComparison.OrdinalIgnoreCase))
                            return true;
                    }
                }
            }
            return false;
        }
    }
}
