using System;
using System.IO;
using System.Threading;
using GarneVio.Business.Backuper.Cryptor;
using GarneVio.Business.Common;
using GarneVio.Business.Scheduler;
using GarneVio.Business.Scheduler.Schedulers.Base;
using GarneVio.Client.Shared.IO;
using GarneVio.Entities.Settings;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Service.Communication;
using GarneVio.Tests.Shared;

namespace GarneVio.Business.Tests
{
    /// <summary>The stand-in backup server on a free port of 127.0.0.1 and the service's settings in a folder of its own.</summary>
    public sealed class BusinessFixture : IDisposable
    {
        public const string User = "carol", Password = "pa55", Computer = "PC-BIZ";
        public readonly string Root = Path.Combine(Path.GetTempPath(), "garnevio-biz-" + Guid.NewGuid().ToString("N"));
        private readonly StandInBackupServer server;

        public BusinessFixture()
        {
            server = new StandInBackupServer(Path.Combine(Root, "server"), User + ":" + Password);
            var url = server.Url;

            var settings = Directory.CreateDirectory(Path.Combine(Root, "settings")).FullName;
            FilePathProvider.Init(settings);
            var engine = ServiceSettingsEngine.Instance;
            engine.SettingsLocation = () => () => settings;
            engine.Load();
            var account = new Account { Guid = User, UserName = User, Password = Password, SecretKey = "my secret key", WebReference = url };
            engine.Settings.Users = new[] { account };
            engine.Settings.SetComputerName(Computer);
            engine.ChangeCurrentAccount(account);
            CommunicationService.InitCommunicationService(User, Password, 60000, url, Path.Combine(Root, "logs"), false);
            for (int i = 0; i < 100 && !SchedulerService.Instance.IsTasksLoaded; i++) Thread.Sleep(50);
        }

        public string NewFolder(string name)
        {
            return Directory.CreateDirectory(Path.Combine(Root, name + "-" + Guid.NewGuid().ToString("N").Substring(0, 6))).FullName;
        }

        /// <summary>A file task over the given folder, as the task editor makes it, in the scheduler's list.</summary>
        public SchedulePluginTask NewTask(string name, string folder, BaseScheduler scheduler = null)
        {
            var task = new SchedulePluginTask { TaskName = name + Guid.NewGuid().ToString("N"), Active = true, ContinueExecuting = true };
            task.RealScheduler = scheduler ?? task.RealScheduler;
            task.PluginTask.Set("Folders", ObjectSerializer.SerializeObject(folder));
            SchedulerService.Instance.AddOrUpdateTask(task, task.TaskName);
            return task;
        }

        /// <summary>
        /// Stores a file version on the server the way the batch upload does (encrypted by the account's key, not compressed).
        /// The product's own backup stops at the Xceed licence check, so the restores start behind it.
        /// </summary>
        public void Store(string folder, string name, byte[] data)
        {
            BackupCryptography.GetInstance(null, SecretKeyService.GenerateSecretKeyBytes(ServiceSettingsEngine.Instance.Settings.Account, EncryptionTypeDefinition.CacheEncryption));
            var file = new FileInformation { Name = name, Path = folder, Size = data.Length, dateCreated = DateTime.UtcNow, dateChanged = DateTime.UtcNow };
            var item = new BatchFileItem { fileOnClient = file, ComputerName = Computer, KeyUsedType = 1, EncryptionType = 1, ClientVersion = "4.5.0.0", DataSource = BackupCryptography.EncryptBlock(data, true) };
            long bytes;
            CommunicationService.Service.UploadBatchWithRetentionValueEx(out bytes, new[] { item }, false, 30, DateTime.UtcNow);
        }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(Root, true);
        }
    }
}
