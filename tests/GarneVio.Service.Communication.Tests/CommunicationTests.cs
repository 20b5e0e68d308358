/*
 * Exercises the communication layer against a local backup server that ServerFixture starts once
 * per test class, on a fresh temporary data folder holding one account. The fixture also
 * initialises CommunicationService with that account, a 30000 timeout and the server's Url. The
 * tests can then reach the server through the Singleton instance, the static Service client,
 * ServerService, RetryProcessHelper and EMailService without further setup. Every test in the
 * class shares that one initialised service, so the test that swaps credentials puts them back in
 * a finally block. ServiceSettingsTests stands apart: it saves and reloads the settings file in
 * the client's application-data folder, then restores whatever was there before.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Entities.Settings;
using GarneVio.KnownObjects.Framework;
using GarneVio.Service.Communication;
using GarneVio.Tests.Shared;
using Xunit;

namespace GarneVio.Service.Communication.Tests
{
    /// <summary>Runs the stand-in backup server on a free port of 127.0.0.1 with one account.</summary>
    public sealed class ServerFixture : IDisposable
    {
        /// <summary>
        /// The one account the server is created with; tests sign in with these and expect any
        /// other password to be refused.
        /// </summary>
        public const string User = "bob", Password = "pa55";
        /// <summary>
        /// Url is filled in by the constructor from the running server; Data gets a Guid in N
        /// format so each fixture has its own folder.
        /// </summary>
        public readonly string Url, Data = Path.Combine(Path.GetTempPath(), "garnevio-comm-" + Guid.NewGuid().ToString("N"));
        private readonly StandInBackupServer server;

        public ServerFixture()
        {
            // The account string joins user name, password and mail address with colons; the
            // password reminder test later expects that mail address in the To header.
            server = new StandInBackupServer(Data, User + ":" + Password + ":bob@example.com");
            Url = server.Url;
            // Must run after the server exists, since it takes the server's Url.
            CommunicationService.InitCommunicationService(User, Password, 30000, Url, Data, false);
        }

        public void Dispose()
        {
            // The server is stopped before its data folder is deleted recursively.
            server.Dispose();
            Directory.Delete(Data, true);
        }
    }

    public class CommunicationTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture server;

        public CommunicationTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void SignInSucceedsAndAWrongPasswordFailsWithTheLoginCode()
        {
            Exception error;
            Assert.True(Singleton<CommunicationService>.Instance.TrySignIn(ServerFixture.User, ServerFixture.Password, false, out error));
            // The second call overwrites error, so the message checked next comes from the wrong
            // password.
            Assert.False(Singleton<CommunicationService>.Instance.TrySignIn(ServerFixture.User, "wrong", false, out error));
            Assert.Contains("BAWS015002", error.Message);
        }

        [Fact]
        public void NewCredentialsReachTheClientOfAnotherThread()
        {
            // Succeeds first with the fixture's credentials, showing the client works before
            // another thread changes them.
            Assert.True(CommunicationService.Service.CheckServer("5.0.0.0"));
            // RefreshService runs on a separate thread and is joined before the check. The next
            // call failing on this thread shows the new credentials reached the client used here.
            var other = new Thread(() => Singleton<CommunicationService>.Instance.RefreshService(ServerFixture.User, "wrong"));
            other.Start();
            other.Join();
            try
            {
                Assert.Contains("BAWS015002", Assert.ThrowsAny<Exception>(() => CommunicationService.Service.CheckServer("5.0.0.0")).Message);
            }
            finally
            {
                // Puts the right password back so the other tests in the class, which share this
                // service, can still sign in.
                Singleton<CommunicationService>.Instance.RefreshService(ServerFixture.User, ServerFixture.Password);
            }
        }

        [Fact]
        public void AccountInfoAndServerVersionComeFromTheServer()
        {
            // The server must report a version of 4.0 or newer.
            Assert.True(ServerService.Instance.UpdateServerVersion() >= new Version(4, 0));
            var info = RetryProcessHelper.GetAccountInfoEx("PC-COMM");
            // The account must come back active with a positive block size.
            Assert.True(info.active && info.BlockSizeBytes > 0);
        }

        [Fact]
        public void PasswordReminderIsMailed()
        {
            bool sent = false;
            // The handler is attached before sending, so the flag records the PasswordByEMailSent
            // event raised by the send.
            EMailService.PasswordByEMailSent += () => sent = true;
            EMailService.InitService("EN", 30000, ServerFixture.User, ServerFixture.Password, server.Url);
            EMailService.SendPasswordByEmail(ServerFixture.User, server.Url);
            Assert.True(sent);
            // Single() fails unless exactly one file is in the server's mail folder. This test
            // therefore relies on no other test in the class mailing anything.
            var mail = File.ReadAllText(Directory.GetFiles(Path.Combine(server.Data, "mail")).Single());
            Assert.Contains("To: bob@example.com", mail);
        }
    }

    public class ServiceSettingsTests
    {
        [Fact]
        public void SettingsAreSavedAndLoadedBack()
        {
            var folder = Win32Helper.GetClientApplicationData();
            var file = Path.Combine(folder, "ServiceSettings.xml");
            // Records whether the folder and file existed, and the file's text, so the finally
            // block can put things back as they were.
            bool existed = Directory.Exists(folder);
            var kept = File.Exists(file) ? File.ReadAllText(file) : null;
            Directory.CreateDirectory(folder);
            var engine = ServiceSettingsEngine.Instance;
            // SettingsLocation is set to yield the same application-data lookup that file was
            // built from above.
            engine.SettingsLocation = () => Win32Helper.GetClientApplicationData;
            try
            {
                engine.Load();
                var account = new Account { Guid = "bob@127.0.0.1", UserName = "bob", Password = "pa55", SecretKey = "k", WebReference = "http://127.0.0.1/GarneVioService/BackupService.svc" };
                engine.Settings.Users = new[] { account };
                engine.Settings.RetentionValue = 45;
                engine.Settings.CompressionSettings = new CompressionSettings { Enabled = false, MinimumSize = 1024 };
                engine.Settings.SqlServers = new[] { new SqlServerSettings("PC\\SQLEXPRESS") { IsChecked = true, SqlPassword = "sql" } };
                // The settings are checked on disk right after ChangeCurrentAccount; the password
                // must not appear in the file as plain text.
                engine.ChangeCurrentAccount(account);
                Assert.DoesNotContain("pa55", File.ReadAllText(file));

                // CreateDefault is called before Load so that the values compared next are the
                // ones read back from the file.
                engine.CreateDefault();
                engine.Load();
                var read = engine.Settings;
                // Password and SecretKey are expected back in plain text after loading, even
                // though the file does not hold the password as written.
                Assert.Equal(new object[] { "bob", "pa55", "k", account.WebReference }, new object[] { read.Account.UserName, read.Account.Password, read.Account.SecretKey, read.WebReference });
                Assert.Equal(new object[] { 45, false, 1024L }, new object[] { read.RetentionValue, read.CompressionSettings.Enabled, read.CompressionSettings.MinimumSize });
                Assert.Equal(new object[] { "PC\\SQLEXPRESS", true, "sql" }, new object[] { read.SqlServers[0].ServerName, read.SqlServers[0].IsChecked, read.SqlServers[0].SqlPassword });
            }
            finally
            {
                // Three cases: a folder the test created is removed entirely, a file that did not
                // exist is deleted, and otherwise the earlier contents are written back.
                if (!existed) Directory.Delete(folder, true);
                else if (kept == null) File.Delete(file);
                else File.WriteAllText(file, kept);
            }
        }
    }
}
