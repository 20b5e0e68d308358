/*
 * Starts the backup service's plug-ins the way BackupHelper.DoInitPlugins does from service
 * settings, against a StandInStore and a StandInBackupServer. It then runs scheduled system-state
 * and mail-store tasks through BackupService. StartService prepares settings, the account, the
 * communication layer and PATH before plug-in start-up, then returns the server for the test to
 * dispose. The backups end at the zip step's licence check, so the tests check what the plug-ins
 * wrote under the temp directory and the report, not the server's contents.
 */
using System;
using System.IO;
using System.Linq;
using GarneVio.Business;
using GarneVio.Business.Backuper;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.BackupPluginTasks.ExchangeVss;
using GarneVio.Business.BackupPluginTasks.SystemState;
using GarneVio.Business.Common;
using GarneVio.Business.ResourceModel;
using GarneVio.Business.Scheduler;
using GarneVio.Client.Shared.IO;
using GarneVio.DomainObjects.SchedultTasks;
using GarneVio.Entities.Settings;
using GarneVio.Plugins.ExchangeServer;
using GarneVio.Service.Communication;
using GarneVio.Tests.Shared;
using Xunit;

namespace GarneVio.Plugins.Legacy.Tests
{
    /// <summary>The service's plug-ins as BackupHelper.DoInitPlugins makes them from the service settings, over the stand-ins.</summary>
    [Collection("stand-in store")]
    public class ServiceInitTests
    {
        /// <summary>
        /// Walks up from the base directory until a stubs/ntbackup folder is found and puts it
        /// first on PATH, so the system-state backend runs the ntbackup found there.
        /// </summary>
        private static void PutNtbackupOnPath()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs", "ntbackup"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            Environment.SetEnvironmentVariable("PATH", Path.Combine(root, "stubs", "ntbackup") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        /// <summary>Starts the stand-in backup server, then the service's settings, account and plug-ins as the service does.</summary>
        private static StandInBackupServer StartService(StandInStore store)
        {
            // The account is given as name and password separated by a colon.
            var server = new StandInBackupServer(Path.Combine(store.Root, "server"), "dave:pw");
            string url = server.Url;
            string settings = Directory.CreateDirectory(Path.Combine(store.Root, "settings")).FullName;
            // FilePathProvider and the settings engine both point at the same new folder under the
            // store root.
            FilePathProvider.Init(settings);
            ServiceSettingsEngine engine = ServiceSettingsEngine.Instance;
            engine.SettingsLocation = () => () => settings;
            engine.Load();
            var account = new Account { Guid = "dave", UserName = "dave", Password = "pw", SecretKey = "key", WebReference = url };
            // A single account, made current below; its WebReference points the service at the
            // server just started.
            engine.Settings.Users = new[] { account };
            engine.Settings.SetComputerName("PC-SS");
            engine.ChangeCurrentAccount(account);
            // ActivateExchange switches on the mail-store back ends that DoInitPlugins sets up,
            // and TempDirectory puts plug-in temp files under the store root.
            engine.Settings.ActivateExchange = true;
            engine.Settings.TempDirectory = store.Root;
            CommunicationService.InitCommunicationService("dave", "pw", 60000, url, Path.Combine(store.Root, "logs"), false);
            // PATH must hold ntbackup before DoInitPlugins runs.
            PutNtbackupOnPath();
            BackupHelper.DoInitPlugins();
            return server;
        }

        [Fact]
        public void ServiceSettingsSwitchTheBackEndsOnAndSystemStateIsBackedUp()
        {
            using (var store = new StandInStore())
            {
                StandInBackupServer server = StartService(store);
                try
                {
                    Assert.True(ServiceSettingsEngine.Instance.Settings.PluginsReady);
                    // The classic back end sees the single storage group of the store, and the VSS
                    // back end its browse root.
                    Assert.Equal("First Storage Group", ((ESEBackupInfo)Assert.Single(PluginConstants.ExchServBackend.ServerList.GetStorageGroups())).Name);
                    Assert.Equal("Microsoft Exchange Server", PluginConstants.ExchangeVssBackend.GetRoot().Text);

                    var systemState = new NtSystemStatePluginTask();
                    systemState.SetPluginTaskDo(new NtSystemStatePluginTaskDo());
                    // The resource list is stored serialized, as task values are; the path names
                    // the whole system state.
                    systemState.Set("NtSystemstates", ObjectSerializer.SerializeObject(@"\System State"));
                    BackupService.Instance.BackupResources(new SchedulePluginTask { TaskName = "System state", Active = true, PluginTask = systemState }, true, false);
                    // ntbackup ran through the system-state plug-in; the upload's zip step then meets Xceed's licence check.
                    Assert.True(new FileInfo((string)PluginConstants.SystemStateBackend.TempFiles[0]).Length > 0);
                }
                finally
                {
                    server.Dispose();
                }
            }
        }

        [Fact]
        public void ExchangeStreamingTaskIsBackedUpThroughItsPluginToTheLicenceCheck()
        {
            using (var store = new StandInStore())
            {
                StandInBackupServer server = StartService(store);
                try
                {
                    var group = (ESEBackupInfo)PluginConstants.ExchServBackend.ServerList.GetStorageGroups()[0];
                    var made = new SchedulePluginTask { TaskName = "Exchange", Active = true, PluginTask = new ExchangeVssPluginTask() };
                    // Task values are stored serialized: the store to back up, named by the
                    // storage group's full path, and the request to truncate logs.
                    made.PluginTask.Set("ExchangeVssStores", ObjectSerializer.SerializeObject(new ClientExchangeStore(group.FullPath)));
                    made.PluginTask.Set("ExchangeTruncateLogs", ObjectSerializer.SerializeObject(true));
                    var task = new SchedulePluginTask();
                    // The task actually run is rebuilt from the data object of the one set up
                    // above.
                    task.SetSchedulePluginTaskDo(made.GetSchedulePluginTaskDo());
                    // Files another test's backup skipped (and deleted since) would be retried at the end of this one.
                    ((SkipResourcesBackuper)BackupService.Instance.SkipResouresCollector).Clear();
                    BackupService.Instance.BackupResources(task, true, false);

                    // ESE streamed the group (the older log generation truncated), then the upload met Xceed's licence check.
                    string plugins = Path.Combine(ServiceSettingsEngine.Instance.Settings.TempDirectoryPath, "Plugins");
                    // The streamed database copy must equal the source byte for byte and be the
                    // only .edb under the Plugins temp folder.
                    Assert.Equal(File.ReadAllBytes(Path.Combine(store.Group, "Mailbox Database.edb")), File.ReadAllBytes(Directory.GetFiles(plugins, "*.edb", SearchOption.AllDirectories).Single()));
                    // Ordinal ordering keeps the expected list independent of culture.
                    Assert.Equal(new[] { "E00.log", "E0000000001.log" }, Directory.GetFiles(plugins, "*.log", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
                    // The older log generation is gone from the store once logs are truncated.
                    Assert.False(File.Exists(Path.Combine(store.Group, "E0000000001.log")));
                    // The run still reports Completed, and the report carries the licence check's
                    // Deflate64 message.
                    Assert.Equal(BackuperStateStatus.Completed, BackupReportSystem.Instance.ReportStatus);
                    Assert.Contains("Deflate64 feature", BackupReportSystem.Instance.GetReport(true));

                    // The database shrank (e.g. defragmented): the next backup's copy holds no tail of the last one.
                    File.WriteAllBytes(Path.Combine(store.Group, "Mailbox Database.edb"), new byte[50000]);
                    ((SkipResourcesBackuper)BackupService.Instance.SkipResouresCollector).Clear();
                    BackupService.Instance.BackupResources(task, true, false);
                    // Compared against the file as it is now, 50000 zero bytes, so any bytes left
                    // from the first, larger copy would fail the check.
                    Assert.Equal(File.ReadAllBytes(Path.Combine(store.Group, "Mailbox Database.edb")), File.ReadAllBytes(Directory.GetFiles(plugins, "*.edb", SearchOption.AllDirectories).Single()));
                }
                finally
                {
                    // The server is stopped before the using block disposes the store that holds
                    // its data.
                    server.Dispose();
                }
            }
        }
    }
}
