using System;
using System.IO;
using System.Linq;
using System.Threading;
using GarneVio.Business.Backuper.Cryptor;
using GarneVio.Business.Common;
using GarneVio.Business;
using GarneVio.Business.Reporter;
using GarneVio.Business.ResourceModel;
using GarneVio.Business.RestoreTask;
using GarneVio.Business.Scheduler;
using GarneVio.Entities.Settings;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.KnownObjects;
using GarneVio.Service.Communication;
using GarneVio.Tests.Shared;
using Xunit;

namespace GarneVio.RemoteServices.Tests
{
    /// <summary>
    /// Classes in the "remote" collection share one fixture instance, and xUnit does not run them
    /// in parallel with each other.
    /// </summary>
    [CollectionDefinition("remote")]
    public class RemoteCollection : ICollectionFixture<RemoteServiceFixture> { }

    [Collection("remote")]
    public class RemoteServiceTests
    {
        private readonly RemoteServiceFixture fixture;
        private IRemoteService Service { get { return fixture.Client; } }

        public RemoteServiceTests(RemoteServiceFixture fixture)
        {
            this.fixture = fixture;
        }

        private string NewFolder(string name)
        {
            // Folder name plus 6 hex digits of a new GUID, created under the fixture root.
            return Directory.CreateDirectory(Path.Combine(fixture.Root, name + Guid.NewGuid().ToString("N").Substring(0, 6))).FullName;
        }

        private string AddTask(string folder)
        {
            // A 4-hex-digit suffix keeps names unique across tests even if CreateNewTaskName
            // returns the same name twice. The name also serves as the key for
            // AddOrUpdatePluginTask.
            var task = new SchedulePluginTask { TaskName = Service.CreateNewTaskName() + Guid.NewGuid().ToString("N").Substring(0, 4), Active = true };
            task.PluginTask.Set("Folders", ObjectSerializer.SerializeObject(folder));
            Service.AddOrUpdatePluginTask(task, task.TaskName);
            return task.TaskName;
        }

        [Fact]
        public void TasksAreAddedListedAndDeleted()
        {
            var name = AddTask(NewFolder("list"));
            Assert.Contains(name, Service.GetAllTaskNames());
            Assert.Equal(name, Service.GetTaskByName(name).TaskName);
            // The callback is raised from the service side directly, and the recorder must receive
            // it over the duplex channel with the task intact.
            new RemoteServiceCallbacks().RaiseTaskCounted(SchedulerService.Instance.Tasks.GetTask(name));
            Assert.Equal(name, ((Business.Scheduler.Abstract.AbstractSchedulePluginTask)fixture.Callbacks.WaitFor("TaskCounted")).TaskName);
            Assert.Contains(Service.GetAllTasks().Cast<Business.Scheduler.Abstract.AbstractSchedulePluginTask>(), t => t.TaskName == name);
            Service.DeleteTask(name);
            Assert.DoesNotContain(name, Service.GetAllTaskNames());
        }

        [Fact]
        public void BackupStartedThroughTheServiceLeavesItsReport()
        {
            var folder = NewFolder("backup");
            File.WriteAllText(Path.Combine(folder, "a.txt"), "some text");
            var name = AddTask(folder);
            // Records the report count before starting, then polls up to 600 times 100 ms, that is
            // 60 s, for it to change.
            int reports = Service.GetReportEvents().Count;
            Service.StartBackupByName(name);
            for (int i = 0; i < 600 && Service.GetReportEvents().Count == reports; i++) Thread.Sleep(100);
            Assert.Contains(Service.GetReportEvents().Cast<ReportEvent>(), r => r.TaskName == name);
            Assert.NotNull(Service.GetProgressData(true));
            // Once the report exists, the test data XML must show that nothing is still
            // processing.
            Assert.Contains("<IsProcessing>false</IsProcessing>", Service.GetTestCompleteDataAsXml());
        }

        [Fact]
        public void RestoreStartedThroughTheServiceWritesTheFile()
        {
            var folder = NewFolder("stored");
            var data = new byte[3000];
            // Seed 7 gives the same 3000 bytes on every run.
            new Random(7).NextBytes(data);
            // Sets up the shared cryptography with a key derived from the current account for
            // CacheEncryption. This must come before EncryptBlock below.
            BackupCryptography.GetInstance(null, SecretKeyService.GenerateSecretKeyBytes(ServiceSettingsEngine.Instance.Settings.Account, EncryptionTypeDefinition.CacheEncryption));
            var file = new FileInformation { Name = "r.bin", Path = folder, Size = data.Length, dateCreated = DateTime.UtcNow, dateChanged = DateTime.UtcNow };
            // Describes the file as stored on the server under computer PC-REMOTE and the local
            // folder path, with the encrypted block as its content.
            var item = new BatchFileItem { fileOnClient = file, ComputerName = "PC-REMOTE", KeyUsedType = 1, EncryptionType = 1, ClientVersion = "4.5.0.0", DataSource = BackupCryptography.EncryptBlock(data, true) };
            long bytes;
            // The upload goes straight through the communication service with retention 30,
            // bypassing any backup task.
            CommunicationService.Service.UploadBatchWithRetentionValueEx(out bytes, new[] { item }, false, 30, DateTime.UtcNow);

            var dest = NewFolder("dest");
            var task = new RestoreTask { LocationType = RestoreLocation.Alternative, LocationPath = dest, Rules = OverwriteStatus.Overwrite };
            // The server folder is the computer name joined directly to the local folder path,
            // matching how the item was uploaded.
            task.AddResources(new Business.ResourceModel.Resources { new ServerFolder("PC-REMOTE" + folder) });
            Service.StartRestore(task, null);
            // An alternative-location restore places the file under dest, inside a subfolder named
            // after the original folder.
            var restored = Path.Combine(dest, Path.GetFileName(folder), "r.bin");
            // Waits up to 200 times 100 ms, that is 20 s, for the file to appear. It then waits
            // another 500 ms so the file is complete before it is read.
            for (int i = 0; i < 200 && !File.Exists(restored); i++) Thread.Sleep(100);
            Thread.Sleep(500);
            Assert.Equal(data, File.ReadAllBytes(restored));
        }

        [Fact]
        public void LogsAreWrittenReadAndRemoved()
        {
            var message = "remote log " + Guid.NewGuid();
            Service.LogInformation(message);
            var log = Service.GetLogEvents().Cast<LogEvent>().Single(l => l.Message.Contains(message));
            // The entry is removed using the object read back from GetLogEvents.
            Service.RemoveLogEvent(log);
            Assert.DoesNotContain(Service.GetLogEvents().Cast<LogEvent>(), l => l.Message.Contains(message));
        }

        [Fact]
        public void SettingsAreReadAndUpdatedAndTheChangeIsCalledBack()
        {
            var settings = Service.GetServiceSettings();
            Assert.Equal(RemoteServiceFixture.User, settings.Account.UserName);
            settings.RetentionValue = 45;
            // The update must reach the shared settings engine, where the value is checked next.
            Service.UpdateServiceSettings(settings);
            Assert.Equal(45, ServiceSettingsEngine.Instance.Settings.RetentionValue);
            // The change callback is raised by hand. The recorder must then get settings carrying
            // the new value.
            new RemoteServiceCallbacks().RaiseServiceSettingsChanged(ServiceSettingsEngine.Instance.Settings);
            Assert.Equal(45, ((ServiceSettings)fixture.Callbacks.WaitFor("ServiceSettingsChanged")).RetentionValue);
        }

        [Fact]
        public void AnUpdateOfferedOnTheUpdateHostIsFound()
        {
            // The branding's update address is the stand-in server's: http://127.0.0.1:8733/updates/<version>.xml.
            var host = Path.Combine(fixture.Root, "update-host");
            var description = Path.Combine(Directory.CreateDirectory(Path.Combine(host, "updates")).FullName, "5.0.0.0.xml");
            // The fixed port 8733 serves files under host, so updates/5.0.0.0.xml is the
            // description the update check reads.
            using (new StandInBackupServer(host, port: 8733))
            {
                File.WriteAllText(description, "<update version=\"5.1.0.0\" package=\"GarneVio-5.1.0.0.msi\"/>");
                Assert.True(Service.IsUpdateAvailable());
                File.WriteAllText(description, "<update version=\"5.0.0.0\" package=\"GarneVio-5.0.0.0.msi\"/>");
                Assert.False(Service.IsUpdateAvailable());
            }
        }

        [Fact]
        public void AccountInfoAndStatusComeFromTheServer()
        {
            // Settings are saved unchanged before polling. Account info can be null at first, so
            // the loop polls up to 100 times 100 ms, that is 10 s.
            Service.UpdateServiceSettings(Service.GetServiceSettings());
            Entities.IAccountInfo info = null;
            for (int i = 0; i < 100 && (info = Service.GetCurrentAccountInfo()) == null; i++) Thread.Sleep(100);
            Assert.NotNull(info);
            Assert.True(info.MaxSize > 0);
            Assert.True(Service.GetAppStatus().IsStatusOnline);
        }
    }
}
