/*
 * Entry point of the updater. It parses the arguments, resolves the folders, builds the helpers
 * and hands them to ClientUpdater, whose Run result becomes the process exit code. Any exception
 * during setup or the run is written to the event log.
 */
using System;
using ClientUpdater.Common;
using ClientUpdater.Tasks;
using GarneVio.Updater.Shared;

namespace ClientUpdater
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            // Starts as failure, so an exception anywhere below makes the process return 1.
            int exitCode = 1;
            try
            {
                CommandLineArgs commandLineArgs = new CommandLineArgs(args);
                LocationHelper locationHelper = new LocationHelper(commandLineArgs.ApplicationFolder, commandLineArgs.SettingsFolder);
                UpdaterHandler updaterHandler = new UpdaterHandler(locationHelper);
                XmlRootNameUpdater xmlRootNameUpdater = new XmlRootNameUpdater(locationHelper);
                Versions versions = new Versions(locationHelper);

                // The console application name depends on the installed version. For example,
                // 4.2.6 gives BackupAgentConsoleApp, while 4.2.7 and later give GarneVio.Console.
                string consoleApplicationName = versions.OldClientVersion < new Version("4.2.7") ? "BackupAgentConsoleApp" : "GarneVio.Console";
                ConsoleConfigurationUpdater consoleConfigurationUpdater = new ConsoleConfigurationUpdater(locationHelper, consoleApplicationName);

                ClientUpdater clientUpdater = new ClientUpdater(commandLineArgs, locationHelper,
                    updaterHandler, xmlRootNameUpdater, consoleConfigurationUpdater, versions);

                exitCode = clientUpdater.Run();
            }
            catch (Exception ex)
            {
                LoggingHelper.WriteEventLogError(ex, null);
            }
            return exitCode;
        }
    }
}
