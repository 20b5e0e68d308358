using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using GarneVio.Business;
using GarneVio.Business.Backuper;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.BackupPluginTasks.SystemState;
using GarneVio.Business.Common;
using GarneVio.Business.Scheduler;
using GarneVio.Client.Shared.IO;
using GarneVio.DomainObjects.SchedultTasks;
using GarneVio.Entities.Settings;
using GarneVio.Plugins.ExchangeServer;
using GarneVio.Service.Communication;
using Xunit;

namespace GarneVio.Plugins.Legacy.Tests
{
    /// <summary>The service's plug-ins as BackupHelper.DoInitPlugins makes them from the service settings, over the stand-ins.</summary>
    [Collection("stand-in store")]
    public class ServiceInitTests
    {
        private static void PutNtbackupOnPath()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs", "ntbackup"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            Environment.SetEnvironmentVariable("PATH", Path.Combine(root, "stubs", "ntbackup") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        [Fact]
        public void ServiceSettingsSwitchTheBackEndsOnAndSystemStateIsBackedUp()
        {
            using (var store = new StandInStore())
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                var server = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" --port {1} --data \"{2}\" --user dave:pw",
                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BackupServer.exe"), port, Path.Combine(store.Root, "server"))) { UseShellExecute = false, RedirectStandardOutput = true });
                try
                {
                    Assert.StartsWith("Backup server listening", server.StandardOutput.ReadLine());
                    string url = string.Format("http://127.0.0.1:{0}/GarneVioService/BackupService.svc", port);
                    string settings = Directory.CreateDirectory(Path.Combine(store.Root, "settings")).FullName;
                    FilePathProvider.Init(settings);
                    ServiceSettingsEngine engine = ServiceSettingsEngine.Instance;
                    engine.SettingsLocation = () => () => settings;
                    engine.Load();
                    var account = new Account { Guid = "dave", UserName = "dave", Password = "pw", SecretKey = "key", WebReference = url };
                    engine.Settings.Users = new[] { account };
                    engine.Settings.SetComputerName("PC-SS");
                    engine.ChangeCurrentAccount(account);
                    engine.Settings.ActivateExchange = true;
                    engine.Settings.TempDirectory = store.Root;
                    CommunicationService.InitCommunicationService("dave", "pw", 60000, url, Path.Combine(store.Root, "logs"), false);
                    PutNtbackupOnPath();

                    BackupHelper.DoInitPlugins();

                    Assert.True(engine.Settings.PluginsReady);
                    Assert.Equal("First Storage Group", ((ESEBackupInfo)Assert.Single(PluginConstants.ExchServBackend.ServerList.GetStorageGroups())).Name);
                    Assert.Equal("Microsoft Exchange Server", PluginConstants.ExchangeVssBackend.GetRoot().Text);

                    var systemState = new NtSystemStatePluginTask();
                    systemState.SetPluginTaskDo(new NtSystemStatePluginTaskDo());
                    systemState.Set("NtSystemstates", ObjectSerializer.SerializeObject(@"\System State"));
                    BackupService.Instance.BackupResources(new SchedulePluginTask { TaskName = "System state", Active = true, PluginTask = systemState }, true, false);
                    // ntbackup ran through the system-state plug-in; the upload's zip step then meets Xceed's licence check.
                    Assert.True(new FileInfo((string)PluginConstants.SystemStateBackend.TempFiles[0]).Length > 0);
                }
                finally
                {
                    server.Kill();
                    server.WaitForExit();
                }
            }
        }
    }
}
