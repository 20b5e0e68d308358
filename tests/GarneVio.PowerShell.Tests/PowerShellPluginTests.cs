using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using GarneVio.Business;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Scheduler;
using GarneVio.Client.Shared.IO;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Entities.Settings;
using GarneVio.KnownObjects.Framework;
using GarneVio.PowerShell.Communication.Client;
using GarneVio.PowerShell.Communication.Model.Tasks;
using GarneVio.PowerShell.ManagementPlugin;
using GarneVio.Service.Communication;
using GarneVio.Service.ManagementFramework;
using GarneVio.Service.ManagementFramework.Notifications;
using GarneVio.Tests.Shared;
using Xunit;

namespace GarneVio.PowerShell.Tests
{
    /// <summary>
    /// The service side as the management service joins it: settings, the stand-in backup server on 127.0.0.1,
    /// and the plug-in initialised, its communication service on a free port.
    /// </summary>
    public sealed class PluginFixture : IDisposable, IServiceHelper
    {
        public const string User = "dave", Password = "pa55";
        public readonly string Root = Path.Combine(Path.GetTempPath(), "garnevio-ps-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// This task is added to the scheduler in the constructor. The task tests find it by the
        /// name "PS task" and compare its Id.
        /// </summary>
        public readonly SchedulePluginTask Task = new SchedulePluginTask { TaskName = "PS task", Active = true };
        private readonly StandInBackupServer server;

        public PluginFixture()
        {
            // The server takes its credentials as "user:password".
            server = new StandInBackupServer(Path.Combine(Root, "server"), User + ":" + Password);
            var url = server.Url;

            ServiceSettingsFolder = Directory.CreateDirectory(Path.Combine(Root, "settings")).FullName;
            FilePathProvider.Init(ServiceSettingsFolder);
            var engine = ServiceSettingsEngine.Instance;
            // SettingsLocation is a function that returns a function, and both layers resolve to
            // the temp settings folder. It must be set before Load.
            engine.SettingsLocation = () => () => ServiceSettingsFolder;
            engine.Load();
            var account = new Account { Guid = User + "@127.0.0.1", UserName = User, Password = Password, SecretKey = "my secret key", WebReference = url };
            engine.Settings.Users = new[] { account, new Account { Guid = "erin@backup.example", UserName = "erin", Password = "x", WebReference = url } };
            engine.Settings.SetComputerName("PC-PS");
            engine.ChangeCurrentAccount(account);
            CommunicationService.InitCommunicationService(User, Password, 60000, url, Path.Combine(Root, "logs"), false);

            var folder = Directory.CreateDirectory(Path.Combine(Root, "data")).FullName;
            File.WriteAllText(Path.Combine(folder, "a.txt"), "backed up from PowerShell");
            // The task's Folders setting holds the serialized path of the data folder, which
            // contains one text file to back up.
            Task.PluginTask.Set("Folders", ObjectSerializer.SerializeObject(folder));
            // Waits up to 30 s for the scheduler to finish loading tasks. The result of SpinUntil
            // is ignored, so the task is added even after a timeout.
            SpinWait.SpinUntil(() => SchedulerService.Instance.IsTasksLoaded, 30000);
            SchedulerService.Instance.Tasks.Add(Task);

            // The address uses a free local port. The pwsh test passes this same address to the
            // module it imports.
            ClientHelper.ServiceAddress = new Uri(string.Format("http://127.0.0.1:{0}/GarneVio/PowerShell", StandInBackupServer.FreePort()));
            // Initialize runs last, after settings, the scheduler task and the address are in
            // place.
            PowerShellPlugin.Instance.Initialize(this);
        }

        public string Url { get { return server.Url; } }
        public string ServiceSettingsFolder { get; private set; }
        public DiagnosticsService Diagnostics { get { return DiagnosticsService.Instance; } }
        /// <summary>
        /// Message handlers are accepted and ignored, because the tests only read event metadata.
        /// </summary>
        public void RegisterMessageHandler(IMessageHandler handler) { }
        public void UnregisterHandler(IMessageHandler handler) { }

        public IList<IMessageInfo> GetMessageInfos()
        {
            // Produces one info per EventCode value, with the enum name as EventName and GroupId
            // left at its default. EventsAreListed relies on ServiceStopped being named
            // "ServiceStopped".
            return Enum.GetValues(typeof(EventCode)).Cast<EventCode>().Select(code => (IMessageInfo)new Info { EventId = code, EventName = code.ToString() }).ToList();
        }

        private class Info : IMessageInfo
        {
            public EventGroup GroupId { get; set; }
            public EventCode EventId { get; set; }
            public string EventName { get; set; }
            public IList<IMessagePropertyInfo> Properties { get; } = new List<IMessagePropertyInfo>();
        }

        public void Dispose()
        {
            // Shuts down in reverse order of use: the plugin first, then the server, then the temp
            // tree.
            PowerShellPlugin.Instance.Dispose();
            server.Dispose();
            Directory.Delete(Root, true);
        }
    }

    public class PowerShellPluginTests : IClassFixture<PluginFixture>
    {
        private readonly PluginFixture fixture;
        /// <summary>
        /// ClientHelper.Instance is shared, so every test talks through the one address set in the
        /// fixture.
        /// </summary>
        private readonly ClientHelper client = ClientHelper.Instance;

        public PowerShellPluginTests(PluginFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void EventHandlerScriptIsSetReadAndRemoved()
        {
            // Mask 7's script must land in Scripts/7.ps1 under the settings folder. Removing it
            // returns true the first time and false the second, and a missing handler reads back
            // as an empty string.
            client.SetEventHandler(7, "Write-Output $EventCode");
            Assert.Equal("Write-Output $EventCode", client.GetEventHandler(7));
            Assert.Equal("Write-Output $EventCode", client.GetAllEventHandlers()[7]);
            Assert.True(File.Exists(Path.Combine(fixture.ServiceSettingsFolder, "Scripts", "7.ps1")));
            Assert.True(client.RemoveEventHandler(7));
            Assert.Equal(string.Empty, client.GetEventHandler(7));
            Assert.False(client.RemoveEventHandler(7));
        }

        [Fact]
        public void EventsAreListed()
        {
            var events = client.GetEventList();
            Assert.Contains(events, e => e.EventId == EventCode.ServiceStopped && e.EventName == "ServiceStopped");
        }

        [Fact]
        public void TasksAreListedAndStartedByIdAndByName()
        {
            var task = client.GetTaskList().Single(t => t.TaskName == "PS task");
            Assert.Equal(fixture.Task.Id, task.TaskId);
            var finished = new List<string>();
            var done = new AutoResetEvent(false);
            // The handler runs on a service thread, hence the lock. Because AutoResetEvent resets
            // after each successful WaitOne, the second wait needs a second finished backup.
            EventHandler<BackupService.BackupFinishedNotificationArgs> onFinished = (s, e) => { lock (finished) finished.Add(e.TaskId); done.Set(); };
            BackupService.Instance.BackupFinished += onFinished;
            try
            {
                client.StartTaskById(task.TaskId);
                Assert.True(done.WaitOne(60000));
                client.StartTaskByName(task.TaskName);
                Assert.True(done.WaitOne(60000));
            }
            finally
            {
                BackupService.Instance.BackupFinished -= onFinished;
            }
            // Both starts, by id and by name, must finish the same task, giving its id twice.
            Assert.Equal(new[] { task.TaskId, task.TaskId }, finished);

            // An unknown id comes back as a typed fault that is not marked as a system error and
            // that carries this exact message.
            var fault = Assert.Throws<FaultException<StartTaskFault>>(() => client.StartTaskById("no-such-id"));
            Assert.False(fault.Detail.IsSystemError);
            Assert.Equal("Task with Id: no-such-id was not found!", fault.Detail.Message);
        }

        [Fact]
        public void ModuleImportsIntoPwshAndItsCmdletsReachThePlugin()
        {
            // pwsh is taken from the PWSH variable, falling back to /opt/pwsh/pwsh.
            var pwsh = Environment.GetEnvironmentVariable("PWSH") ?? "/opt/pwsh/pwsh";
            Assert.True(File.Exists(pwsh), "no pwsh: dotnet tool install --tool-path /opt/pwsh PowerShell --version 7.6.10");
            var script = Path.Combine(fixture.Root, "try.ps1");
            File.WriteAllText(Path.Combine(fixture.Root, "handler.ps1"), "Write-Output file");
            // The script prints eight lines, matched one to one below. Set gives True and Get
            // gives the script text. The task list gives "PS task". Start-Task with an unknown id
            // gives False while its error is silenced. Remove gives True. Set-Location makes the
            // relative handler.ps1 resolve in Root, so Set -ScriptFile gives True, Get gives the
            // file's text, and Remove gives True.
            File.WriteAllLines(script, new[]
            {
                "Import-Module '" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GarneVio.PowerShell.Client.dll") + "'",
                "Add-Type -Path '" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GarneVio.PowerShell.Communication.dll") + "'",
                "[GarneVio.PowerShell.Communication.Client.ClientHelper]::ServiceAddress = '" + ClientHelper.ServiceAddress + "'",
                "Set-EventHandler -EventMask 11 -ScriptText 'Write-Output done'",
                "Get-EventHandler -EventMask 11",
                "(Get-TaskList).TaskName",
                "Start-Task -Id no-such-id -ErrorAction SilentlyContinue",
                "Remove-EventHandler -EventMask 11",
                "Set-Location '" + fixture.Root + "'",
                "Set-EventHandler -EventMask 12 -ScriptFile handler.ps1",
                "Get-EventHandler -EventMask 12",
                "Remove-EventHandler -EventMask 12",
            });
            var run = Process.Start(new ProcessStartInfo(pwsh, "-NoProfile -NonInteractive -File \"" + script + "\"")
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            // Standard output is read to the end before standard error. WaitForExit comes only
            // after both reads.
            string output = run.StandardOutput.ReadToEnd(), errors = run.StandardError.ReadToEnd();
            run.WaitForExit();
            // Only trimmed, non-blank lines are compared, so line endings and blank lines don't
            // matter. On failure, output and errors are shown together.
            Assert.True(new[] { "True", "Write-Output done", "PS task", "False", "True", "True", "Write-Output file", "True" }.SequenceEqual(
                output.Split('\n').Select(line => line.Trim()).Where(line => line.Length > 0)), output + errors);
        }

        [Fact]
        public void AddUserAndSetUserKeyKeepTheirResultCodes()
        {
            // The communication service is created directly rather than reached through the
            // client, so its raw result codes are visible.
            var service = new GarneVio.PowerShell.ManagementPlugin.Communication.PluginCommunicationService();
            var server = "http://127.0.0.1:" + new Uri(fixture.Url).Port;
            Assert.Equal(7, service.AddUser(PluginFixture.User, PluginFixture.Password, "my secret key", server).Key);
            // The second call passes the short key "short" plus a reminder, and its Key is pinned
            // as a raw number just like AddUser's.
            Assert.Equal(6, service.SetUserKey(PluginFixture.User, PluginFixture.Password, "short", server, "reminder").Key);
        }

        [Fact]
        public void DestinationsAreListedAndRemoved()
        {
            var destinations = client.GetDestinationsList();
            Assert.Equal(new[] { "dave@127.0.0.1", "erin@backup.example" }, destinations.Select(d => d.Id));
            Assert.Equal(new[] { "erin", "backup.example" }, new[] { destinations[1].UserName, destinations[1].Server });
            // The removal changes the shared fixture settings for any test in this class that runs
            // after this one.
            Assert.Equal("User erin@backup.example was successfully removed!", client.RemoveDestination("erin@backup.example"));
            Assert.Equal(new[] { "dave@127.0.0.1" }, client.GetDestinationsList().Select(d => d.Id));
        }
    }
}
