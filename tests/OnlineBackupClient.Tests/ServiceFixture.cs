/*
 * Starts, for the whole service collection, a local backup server and the backup service in its
 * own process, then connects the client's ApplicationManager to it. The constructor writes the
 * server's port into a copy of ServiceSettings.xml in a private settings folder and the remote
 * port into the service's config. It then launches the service under unshare, so a bind mount of
 * that folder over /usr/share/OnlineBackup is seen only by that process. Start-up waits for the
 * remote port to accept connections and then for the service to report its tasks loaded. Dispose
 * stops the server, asks the console service to exit, ends the client and deletes the temporary
 * root.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using GarneVio.Business.Scheduler;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.Client.Facade;
using GarneVio.Business;
using GarneVio.Tests.Shared;
using Xunit;

namespace OnlineBackupClient.Tests
{
    /// <summary>
    /// The stand-in backup server and the service (OnlineBackupService.exe console, remote service on 127.0.0.1:8744) under
    /// Mono, the service with a settings folder of its own (a private mount of /usr/share/OnlineBackup); the client's
    /// ApplicationManager connected to it.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        public const string User = "alice", Password = "secret", RemotePort = "8744";
        /// <summary>
        /// Root holds the server data, the settings folder, the event log and every task folder, so
        /// deleting it in Dispose removes all the test files.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "garnevio-client-" + Guid.NewGuid().ToString("N"));
        public readonly string ServerData;
        private readonly StandInBackupServer server;
        private readonly Process service;

        public ServiceFixture()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            ServerData = Path.Combine(Root, "server");
            server = new StandInBackupServer(ServerData, User + ":" + Password + ":alice@example.com");

            string settings = Directory.CreateDirectory(Path.Combine(Root, "settings")).FullName;
            File.WriteAllText(Path.Combine(settings, "ServiceSettings.xml"), File.ReadAllText(Path.Combine(bin, "ServiceSettings.xml")).Replace("127.0.0.1:8733", "127.0.0.1:" + server.Port));
            string config = Path.Combine(bin, "OnlineBackupService.exe.config");
            File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), @"net\.tcp://127\.0\.0\.1:\d+", "net.tcp://127.0.0.1:" + RemotePort));
            // -m gives the shell its own mount namespace and private propagation keeps the bind
            // mount from reaching the host. exec replaces the shell with mono, so the Process
            // object and its standard input belong to the service itself.
            var start = new ProcessStartInfo("unshare", string.Format("-m --propagation private sh -c \"mount --bind '{0}' /usr/share/OnlineBackup && exec mono OnlineBackupService.exe console\"", settings))
                        { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = bin };
            // MONO_IOMAP=all lets Mono resolve Windows-style paths, and MONO_EVENTLOG_TYPE sends
            // event log writes to a local folder under Root.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(Root, "eventlog");
            service = Process.Start(start);
            try
            {
                // Connect throws until the service listens and Until swallows that, so this
                // returns once the port is open.
                Until(() => { using (var client = new TcpClient()) { client.Connect("127.0.0.1", int.Parse(RemotePort)); return true; } });
                // Initialize is retried until the service reports its tasks loaded.
                Until(() => { ApplicationManager.Initialize(); return ApplicationManager.Proxy.RemoteService.IsTasksLoaded(); });
            }
            catch (Exception)
            {
                // A constructor that throws leaves no fixture for xUnit to dispose, so the server,
                // the process and Root are cleaned up here before rethrowing.
                Dispose();
                throw;
            }
        }

        /// <summary>Waits up to a minute for the condition, which may throw meanwhile.</summary>
        public static void Until(Func<bool> condition)
        {
            // 240 tries, 250 ms apart, make up the minute; an exception counts as not yet.
            for (int i = 0; i < 240; i++)
            {
                try
                {
                    if (condition()) return;
                }
                catch (Exception)
                {
                }

                Thread.Sleep(250);
            }

            // One last try outside the catch, so a final false or exception fails the test with
            // its own message.
            Assert.True(condition());
        }

        /// <summary>A file task over a new folder holding one file, added through the service.</summary>
        public AbstractSchedulePluginTask NewTask(string name)
        {
            string folder = Directory.CreateDirectory(Path.Combine(Root, name)).FullName;
            File.WriteAllText(Path.Combine(folder, "a.txt"), "some data");
            var task = new SchedulePluginTask { TaskName = name, Active = true };
            // The folder path is stored serialised under the Folders key of the plugin task.
            task.PluginTask.Set("Folders", ObjectSerializer.SerializeObject(folder));
            ApplicationManager.Proxy.RemoteService.AddOrUpdatePluginTask(task, task.TaskName);
            // Returns the task as the service stored it, carrying the Id that RunBackupTask needs.
            return ApplicationManager.Proxy.RemoteService.GetTaskByName(name);
        }

        public void Dispose()
        {
            server.Dispose();
            // A line written to the console service's input is the stop request; the service gets
            // 10 seconds before it is killed.
            service.StandardInput.WriteLine();
            if (!service.WaitForExit(10000)) service.Kill();
            try
            {
                // Exit may throw once the service is gone; the error is ignored so Root still gets
                // deleted.
                ApplicationManager.Exit(true);
            }
            catch (Exception)
            {
            }

            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// Ties the name used by [Collection("service")] to one ServiceFixture shared by every class in
    /// that collection.
    /// </summary>
    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
