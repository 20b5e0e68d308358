using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace GarneVio.Tests.Shared
{
    /// <summary>
    /// The stand-in backup server (BackupServer.exe of stubs/BackupServer, beside the tests) under Mono on 127.0.0.1,
    /// on a free port unless one is given. Linked into each test project that starts it.
    /// </summary>
    public sealed class StandInBackupServer : IDisposable
    {
        public readonly int Port;
        public readonly string Url;
        private readonly Process server;

        /// <param name="data">The server's data folder.</param>
        /// <param name="user">An account as user:password[:mail], or null for none.</param>
        /// <param name="port">The port to listen on; 0 for a free one.</param>
        public StandInBackupServer(string data, string user = null, int port = 0)
        {
            Port = port == 0 ? FreePort() : port;
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BackupServer.exe");
            var args = string.Format("\"{0}\" --port {1} --data \"{2}\"", exe, Port, data) + (user == null ? string.Empty : " --user " + user);
            server = Process.Start(new ProcessStartInfo("mono", args) { UseShellExecute = false, RedirectStandardOutput = true });
            Assert.StartsWith("Backup server listening", server.StandardOutput.ReadLine());
            Url = string.Format("http://127.0.0.1:{0}/GarneVioService/BackupService.svc", Port);
        }

        /// <summary>A port of 127.0.0.1 that was free a moment ago.</summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
        }
    }
}
