/*
 * Resolves the two folders the updater works on and builds the client's file paths from them. The
 * application folder is the given argument, else the registry value, else the running program's
 * base directory. The settings folder is the argument, else a folder under the common application
 * data. Both are fixed in the constructor, and each path property joins one of them with a fixed
 * file name on every read.
 */
using System;
using GarneVio.Updater.Shared;
using Microsoft.Win32;

namespace ClientUpdater.Common
{
    /// <summary>
    /// Where the installed client (programs and their configs) and its settings live.
    /// </summary>
    public sealed class LocationHelper
    {
        public LocationHelper() : this(null, null)
        {
        }

        /// <param name="applicationFolder">null: the registry's InstallationPath, else this program's folder.</param>
        /// <param name="settingsFolder">null: OnlineBackupClient under the common application data.</param>
        public LocationHelper(string applicationFolder, string settingsFolder)
        {
            // The registry is read only when no folder was passed. An empty string is not null, so
            // it is kept as is.
            ApplicationFolder = applicationFolder ?? InstallationPath ?? AppDomain.CurrentDomain.BaseDirectory;
            ClientApplicationDataFolder = settingsFolder ?? IOHelper.CombinePath(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "OnlineBackupClient");
        }

        private static string InstallationPath
        {
            get
            {
                // Opens the key read-only under HKLM. A missing key gives null, and so does a
                // value that is not a string, through the as cast.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\OnlineBackupClient"))
                    return key == null ? null : key.GetValue("InstallationPath") as string;
            }
        }

        public string ApplicationFolder { get; private set; }

        public string ClientApplicationDataFolder { get; private set; }

        public string ServiceSettingsFilePath => IOHelper.CombinePath(ClientApplicationDataFolder, "ServiceSettings.xml");

        public string ClientSettingsFilePath => IOHelper.CombinePath(ClientApplicationDataFolder, "ClientSettings.xml");

        public string ReportsFilePath => IOHelper.CombinePath(ClientApplicationDataFolder, "Reports.xml");

        public string ScheduleFilePath => IOHelper.CombinePath(ClientApplicationDataFolder, "Schedule.xml");

        /// <summary>
        /// The .exe.config paths below sit under ApplicationFolder, while the XML files above sit
        /// under ClientApplicationDataFolder.
        /// </summary>
        public string ClientExeConfigFilePath => IOHelper.CombinePath(ApplicationFolder, "OnlineBackupClient.exe.config");

        public string ServiceExeConfigFilePath => IOHelper.CombinePath(ApplicationFolder, "OnlineBackupService.exe.config");

        public string ConsoleExeConfigFilePath => IOHelper.CombinePath(ApplicationFolder, "GarneVio.Console.exe.config");
    }
}
