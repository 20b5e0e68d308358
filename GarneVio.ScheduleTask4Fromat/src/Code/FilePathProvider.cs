/*
 * Keeps the settings folder and the full paths of the XML settings files in process-wide static
 * properties. Init derives every path from one folder with Path.Combine, so it must run before any
 * path is read; until then each property is null. The setters let a caller redirect a single file
 * after Init, but a later Init call overwrites all of them again.
 */
using System.IO;

namespace GarneVio.ScheduleTask4Fromat.Code
{
    /// <summary>
    /// Provide access to global setting paths
    /// </summary>
    public static class FilePathProvider
    {
        /// <summary>
        /// Example: Init with C:\Settings sets SchedulerFilePath to C:\Settings\Schedule.xml and
        /// BackupProfilesFilePath to C:\Settings\Profiles.xml. A null folder is first stored in
        /// SettingsFolder, then makes the first Path.Combine throw, which leaves the other paths as
        /// they were.
        /// </summary>
        public static void Init(string settingsFolder)
        {
            SettingsFolder = settingsFolder;
            ServiceSettingsFilePath = Path.Combine(settingsFolder, "ServiceSettings.xml");
            ClientSettingsFilePath = Path.Combine(settingsFolder, "ClientSettings.xml");
            LogsFilePath = Path.Combine(settingsFolder, "Logs.xml");
            SchedulerFilePath = Path.Combine(settingsFolder, "Schedule.xml");
            RestoreScriptsFilePath = Path.Combine(settingsFolder, "PrePostScript.xml");
            ReporterFilePath = Path.Combine(settingsFolder, "Reports.xml");
            BackupProfilesFilePath = Path.Combine(settingsFolder, "Profiles.xml");
            DefaultFiltersFilePath = Path.Combine(settingsFolder, "DefaultFilters.xml");
        }
        
        public static string SettingsFolder
        {
            get;
            set;
        }
        
        public static string LogsFilePath
        {
            get;
            set;
        }
        
        public static string RestoreScriptsFilePath
        {
            get;
            set;
        }
        
        public static string BackupProfilesFilePath
        {
            get;
            set;
        }
        
        public static string ReporterFilePath
        {
            get;
            set;
        }
        
        public static string SchedulerFilePath
        {
            get;
            set;
        }
        
        public static string ServiceSettingsFilePath
        {
            get;
            set;
        }
        
        public static string ClientSettingsFilePath
        {
            get;
            set;
        }
        
        public static string DefaultFiltersFilePath
        {
            get;
            set;
        }
    }
}
