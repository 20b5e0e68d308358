using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.Threading;
using GarneVio.Business.Scheduler;
using GarneVio.Client.Shared.IO;
using GarneVio.Entities.Settings;
using GarneVio.Service.Communication;
using GarneVio.Tests.Shared;

namespace GarneVio.RemoteServices.Tests
{
    /// <summary>The stand-in backup server, the remote service on net.tcp as the service hosts it, and a client with callbacks.</summary>
    public sealed class RemoteServiceFixture : IDisposable
    {
        public const string User = "dave", Password = "pw42";
        public readonly string Root = Path.Combine(Path.GetTempPath(), "garnevio-remote-" + Guid.NewGuid().ToString("N"));
        public readonly CallbackRecorder Callbacks = new CallbackRecorder();
        public readonly IRemoteService Client;
        private readonly StandInBackupServer server;
        private readonly ServiceHost host;

        public RemoteServiceFixture()
        {
            // The server credentials here carry a third part, an e-mail address, after user and
            // password.
            server = new StandInBackupServer(Path.Combine(Root, "server"), User + ":" + Password + ":dave@example.com");
            var url = server.Url;

            var settings = Directory.CreateDirectory(Path.Combine(Root, "settings")).FullName;
            FilePathProvider.Init(settings);
            var engine = ServiceSettingsEngine.Instance;
            engine.SettingsLocation = () => () => settings;
            engine.Load();
            // Here the account Guid is just the user name, with no host part.
            var account = new Account { Guid = User, UserName = User, Password = Password, SecretKey = "my secret key", WebReference = url };
            engine.Settings.Users = new[] { account };
            engine.ChangeCurrentAccount(account);
            CommunicationService.InitCommunicationService(User, Password, 60000, url, Path.Combine(Root, "logs"), false);
            // Polls up to 100 times 50 ms, that is 5 s, and continues even if tasks have not
            // loaded.
            for (int i = 0; i < 100 && !SchedulerService.Instance.IsTasksLoaded; i++) Thread.Sleep(50);

            // Host and client use this same binding: no security, and messages up to int.MaxValue
            // bytes.
            var binding = new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = int.MaxValue };
            var address = string.Format("net.tcp://127.0.0.1:{0}/OnlineBackupService/RemoteService", StandInBackupServer.FreePort());
            host = new ServiceHost(typeof(RemoteService));
            // KnownTypesBehavior is added on both the host endpoint and the client endpoint.
            host.AddServiceEndpoint(typeof(IRemoteService), binding, address).Behaviors.Add(new KnownTypesBehavior());
            host.Open();
            var factory = new DuplexChannelFactory<IRemoteService>(new InstanceContext(Callbacks), binding, address);
            factory.Endpoint.Behaviors.Add(new KnownTypesBehavior());
            Client = factory.CreateChannel();
            // Ping makes the first call, so a host or binding failure surfaces in the fixture
            // rather than in the first test.
            Client.Ping();
        }

        public void Dispose()
        {
            ((ICommunicationObject)Client).Abort();
            host.Abort();
            server.Dispose();
            Directory.Delete(Root, true);
        }
    }
}
