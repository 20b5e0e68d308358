using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using GarneVio.Business.Scheduler;
using GarneVio.Client.Shared.IO;
using GarneVio.Entities.Settings;
using GarneVio.Service.Communication;
using Xunit;

namespace GarneVio.RemoteServices.Tests
{
    /// <summary>The stand-in backup server, the remote service on net.tcp as the service hosts it, and a client with callbacks.</summary>
    public sealed class RemoteServiceFixture : IDisposable
    {
        public const string User = "dave", Password = "pw42";
        public readonly string Root = Path.Combine(Path.GetTempPath(), "garnevio-remote-" + Guid.NewGuid().ToString("N"));
        public readonly CallbackRecorder Callbacks = new CallbackRecorder();
        public readonly IRemoteService Client;
        private readonly Process server;
        private readonly ServiceHost host;

        public RemoteServiceFixture()
        {
            int port = FreePort();
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BackupServer.exe");
            server = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" --port {1} --data \"{2}\" --user {3}:{4}:dave@example.com", exe, port, Path.Combine(Root, "server"), User, Password))
                                   { UseShellExecute = false, RedirectStandardOutput = true });
            Assert.StartsWith("Backup server listening", server.StandardOutput.ReadLine());
            var url = string.Format("http://127.0.0.1:{0}/GarneVioService/BackupService.svc", port);

            var settings = Directory.CreateDirectory(Path.Combine(Root, "settings")).FullName;
            FilePathProvider.Init(settings);
            var engine = ServiceSettingsEngine.Instance;
            engine.SettingsLocation = () => () => settings;
            engine.Load();
            var account = new Account { Guid = User, UserName = User, Password = Password, SecretKey = "my secret key", WebReference = url };
            engine.Settings.Users = new[] { account };
            engine.ChangeCurrentAccount(account);
            CommunicationService.InitCommunicationService(User, Password, 60000, url, Path.Combine(Root, "logs"), false);
            for (int i = 0; i < 100 && !SchedulerService.Instance.IsTasksLoaded; i++) Thread.Sleep(50);

            var binding = new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = int.MaxValue };
            var address = string.Format("net.tcp://127.0.0.1:{0}/OnlineBackupService/RemoteService", FreePort());
            host = new ServiceHost(typeof(RemoteService));
            host.AddServiceEndpoint(typeof(IRemoteService), binding, address).Behaviors.Add(new KnownTypesBehavior());
            host.Open();
            var factory = new DuplexChannelFactory<IRemoteService>(new InstanceContext(Callbacks), binding, address);
            factory.Endpoint.Behaviors.Add(new KnownTypesBehavior());
            Client = factory.CreateChannel();
            Client.Ping();
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            ((ICommunicationObject)Client).Abort();
            host.Abort();
            server.Kill();
            server.WaitForExit();
            Directory.Delete(Root, true);
        }
    }
}
