/*
 * Decides at start-up whether to hand over to a newer updater, do nothing, or migrate the
 * installed client's settings to this version. Run first calls StartNewerUpdater, which asks the
 * updater handler for the best offered updater and hands over only when its version is above
 * NewClientVersion; a failed query is logged and treated as no offer. Otherwise the old and new
 * client versions decide whether migration runs. If it does, XML root names and the console
 * configuration are updated before a fixed list of tasks is queued in a TasksManager and run. The
 * collected error text then sets the exit code.
 */
using System;
using System.Diagnostics;
using ClientUpdater.Common;
using ClientUpdater.Tasks;
using GarneVio.Updater.Shared;

namespace ClientUpdater
{
    /// <summary>
    /// Hands over to a newer updater when the version configuration offers one; otherwise, when the installed
    /// client is older than this updater, brings its settings and configuration files to this version.
    /// Run returns 0 when done, 2 when some migration tasks failed.
    /// </summary>
    public sealed class ClientUpdater
    {
        private readonly CommandLineArgs commandLineArgs;
        private readonly LocationHelper locationHelper;
        private readonly UpdaterHandler updaterHandler;
        private readonly XmlRootNameUpdater xmlRootNameUpdater;
        private readonly ConsoleConfigurationUpdater consoleConfigurationUpdater;
        private readonly Versions versions;

        public ClientUpdater(CommandLineArgs commandLineArgs, LocationHelper locationHelper, UpdaterHandler updaterHandler,
            XmlRootNameUpdater xmlRootNameUpdater, ConsoleConfigurationUpdater consoleConfigurationUpdater, Versions versions)
        {
            this.commandLineArgs = commandLineArgs;
            this.locationHelper = locationHelper;
            this.updaterHandler = updaterHandler;
            this.xmlRootNameUpdater = xmlRootNameUpdater;
            this.consoleConfigurationUpdater = consoleConfigurationUpdater;
            this.versions = versions;
        }

        public int Run()
        {
            // A hand-over ends this run with 0 at once, skipping the version check and migration;
            // the StartClient flag goes to the update process instead of being acted on here.
            if (StartNewerUpdater())
                return 0;

            Version oldVersion = versions.OldClientVersion;
            Version newVersion = versions.NewClientVersion;
            // Equal versions count as up to date, so 5.2 against 5.2 returns 0; this early return
            // also skips StartClient, even when it was requested.
            if (oldVersion >= newVersion)
            {
                Report.WriteLine("Client version {0} is up to date", oldVersion);
                return 0;
            }

            Report.WriteLine("Updating the client from version {0} to {1}", oldVersion, newVersion);
            // These two updates run before any task is queued, so every task below works on files
            // these calls have already rewritten.
            xmlRootNameUpdater.UpdateRootNames();
            consoleConfigurationUpdater.UpdateConsoleConfig();

            string settingsFolder = locationHelper.ClientApplicationDataFolder;
            string schedule = locationHelper.ScheduleFilePath;
            // The manager gets the version span, and the tasks are added in the order listed;
            // several of them share the service settings file and the schedule file path.
            var tasksManager = new TasksManager(oldVersion, newVersion);
            tasksManager.Add(new PatchConfigurationTask(locationHelper, oldVersion, newVersion));
            tasksManager.Add(new CopyConfigurationValuesTask(locationHelper));
            tasksManager.Add(new UserCredentialsUpdaterTask(locationHelper.ServiceSettingsFilePath));
            tasksManager.Add(new BandwidthUsageUpdaterTask(locationHelper.ServiceSettingsFilePath));
            tasksManager.Add(new RetentionUpdaterTask(settingsFolder));
            tasksManager.Add(new MultipleSqlInstancesUpdater(locationHelper.ServiceSettingsFilePath, schedule));
            tasksManager.Add(new FiltersConverterTask(schedule, true));
            tasksManager.Add(new TaskConvertor(schedule));
            tasksManager.Add(new DeleteDefaultFiltersTask(settingsFolder));
            // Profiles.xml and the Logs folder are both located under the client application-data
            // folder.
            tasksManager.Add(new ProfileXmlUpdaterTask(IOHelper.CombinePath(settingsFolder, "Profiles.xml")));
            tasksManager.Add(new LoggingPathUpdaterTask(locationHelper.ApplicationFolder,
                IOHelper.CombinePath(settingsFolder, "Logs"), Resources.LoggingPathUpdaterDiffs));
            tasksManager.Add(new FilesCleanupTask(locationHelper));
            tasksManager.Add(new CopyRegistryKeyTask());
            tasksManager.Add(new CertificateUpdaterTask());
            tasksManager.Add(new InstallVcRedistributablePackageTask());
            tasksManager.RunTasks();

            // The client is launched after all tasks have run, whether or not they reported
            // errors.
            if (commandLineArgs.StartClient)
                StartClient();

            // Empty error text means success; any text is written to the report and turns the exit
            // code into 2.
            if (tasksManager.ErrorOutput.Length == 0)
                return 0;
            Report.WriteLine(tasksManager.ErrorOutput);
            return 2;
        }

        private bool StartNewerUpdater()
        {
            UpdaterSettings update;
            try
            {
                // Any exception from the query is logged, and the run carries on with the local
                // migration.
                update = updaterHandler.GetMaxAvailableUpdater();
            }
            catch (Exception ex)
            {
                LoggingHelper.WriteEventLogError(ex, "Update check failed");
                return false;
            }

            // A newer updater is used only when one is offered and it is strictly above
            // NewClientVersion, so 5.3 against 5.3 falls through to the local migration.
            if (update == null || new Version(update.AvailableVersion) <= versions.NewClientVersion)
                return false;

            Report.WriteLine("Version {0} is available", update.AvailableVersion);
            updaterHandler.StartUpdateProcess(commandLineArgs.StartClient, update);
            return true;
        }

        private void StartClient()
        {
            try
            {
                // A launch failure is only logged, so it never changes Run's exit code.
                Process.Start(IOHelper.CombinePath(locationHelper.ApplicationFolder, "OnlineBackupClient.exe"));
            }
            catch (Exception ex)
            {
                LoggingHelper.WriteEventLogError(ex, "Cannot start the client");
            }
        }
    }
}
