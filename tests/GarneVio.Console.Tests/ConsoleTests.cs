/*
 * Drives the console executable end to end. ConsoleFixture starts a StandInBackupServer with three
 * accounts on a local port and runs the console under mono as a child process. Through an
 * in-process business layer it also stores encrypted file versions on the server the way the batch
 * upload does. Each test seeds server data with Store over a service client, runs a verb with Run,
 * then checks the exit code, the combined console output and sometimes files the server or console
 * wrote. The fixture is shared by the whole class, so each test keeps its data apart under its own
 * computer name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GarneVio.Business.Backuper.Cryptor;
using GarneVio.Business.Common;
using GarneVio.Entities;
using GarneVio.Entities.Settings;
using GarneVio.GarneVioWebService;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Service.Communication;
using GarneVio.Tests.Shared;
using Xunit;

namespace GarneVio.Console.Tests
{
    /// <summary>The stand-in backup server on a free port of 127.0.0.1, and GarneVio.Console.exe run as a user runs it.</summary>
    public sealed class ConsoleFixture : IDisposable
    {
        /// <summary>
        /// The encryption key Store encrypts with and that RESTORE, BACKUP, REGISTER and SIGNIN are
        /// given; using the same value on both sides is what lets restored bytes match the stored
        /// ones.
        /// </summary>
        public const string Key = "secret123";
        /// <summary>
        /// A new folder per fixture, holding the server data, the in-process settings and restore
        /// destinations; Dispose deletes it.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "garnevio-console-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Settings is the folder under the base directory that the console reads its Schedule.xml
        /// from, so tests write there directly.
        /// </summary>
        public readonly string Server, Settings = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings");
        private readonly StandInBackupServer server;

        public ConsoleFixture()
        {
            Directory.CreateDirectory(Path.Combine(Root, "server"));
            // One account per line as name and password; the tests sign in with these pairs.
            File.WriteAllLines(Path.Combine(Root, "server", "users.txt"), new[] { "ann pw1", "ben pw2", "cat pw3" });
            server = new StandInBackupServer(Path.Combine(Root, "server"));
            Server = "http://127.0.0.1:" + server.Port;
            // Deleted and recreated so schedule files left by an earlier run do not reach the
            // console.
            if (Directory.Exists(Settings)) Directory.Delete(Settings, true);
            Directory.CreateDirectory(Settings);
            // The business layer in this process, for Store only.
            var settings = Directory.CreateDirectory(Path.Combine(Root, "settings")).FullName;
            // SettingsLocation takes a function returning a function; both levels just yield the
            // new settings folder.
            ServiceSettingsEngine.Instance.SettingsLocation = () => () => settings;
            ServiceSettingsEngine.Instance.Load();
            CommunicationService.InitCommunicationService("ann", "pw1", 60000, Server + "/GarneVioService/BackupService.svc", settings, false);
        }

        public IGarneVioServiceClient Client(string user, string password)
        {
            // A new service client per call, signed in as the given user; callers dispose it.
            return GarneVioServiceFactory.Instance.NewGarneVioServiceClient(Server + "/GarneVioService/BackupService.svc", user, password);
        }

        /// <summary>Runs the console with the verb and its arguments, signing in as user.</summary>
        public Tuple<int, string> Run(string user, string password, params string[] args)
        {
            // The verb must stay first, so the sign-in switches go after args[0] and the remaining
            // arguments follow. Example: Run(u, p, "DIR", "/L", "X") passes DIR /LOGIN u /PASS p
            // /SERVER url /L X.
            var all = new[] { args[0], "/LOGIN", user, "/PASS", password, "/SERVER", Server }.Concat(args.Skip(1));
            // Every argument is wrapped in double quotes so paths with spaces stay one argument; a
            // null user or password becomes an empty quoted argument.
            var info = new ProcessStartInfo("mono", "GarneVio.Console.exe " + string.Join(" ", all.Select(a => "\"" + a + "\"")))
                       { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory };
            // MONO_IOMAP=all makes mono map backslashes and differing letter case in file paths.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var p = Process.Start(info))
            {
                // Standard error is read in the background while standard output is read to the
                // end, so neither pipe can fill and stall the child; the error text comes after
                // the output.
                var error = p.StandardError.ReadToEndAsync();
                var output = p.StandardOutput.ReadToEnd() + error.Result;
                // Both streams are at their end here, but WaitForExit is still needed before
                // ExitCode can be read.
                p.WaitForExit();
                return Tuple.Create(p.ExitCode, output);
            }
        }

        /// <summary>Stores a file version as the batch upload does (encrypted by the key, not compressed: the product's own backup stops at the Xceed licence check).</summary>
        public void Store(IGarneVioServiceClient client, string computer, string folder, string name, byte[] data)
        {
            // Sets up the cryptography instance with the key derived from Key for cache encryption
            // before EncryptBlock encrypts the data; the returned instance is not kept.
            BackupCryptography.GetInstance(null, SecretKeyService.GenerateSecretKeyBytes(new Account { SecretKey = Key }, EncryptionTypeDefinition.CacheEncryption));
            var file = new FileInformation { Name = name, Path = folder, Size = data.Length, dateCreated = DateTime.UtcNow, dateChanged = DateTime.UtcNow };
            long bytes;
            client.AddComputer(computer);
            // One batch item per call, and each call for the same folder and name adds a new
            // version, which the DIR, DELETE and RESTORE tests rely on.
            client.UploadBatchWithRetentionValueEx(out bytes, new[] { new BatchFileItem { fileOnClient = file, ComputerName = computer, KeyUsedType = 1, EncryptionType = 1, ClientVersion = "4.5.0.0",
                                                                                       DataSource = BackupCryptography.EncryptBlock(data, true) } }, false, 30, DateTime.UtcNow);
        }

        public void Dispose()
        {
            // The server is stopped before Root is deleted, since its data lives under Root.
            server.Dispose();
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// One ConsoleFixture serves every test here, so server data and the Settings folder persist
    /// from test to test.
    /// </summary>
    public class ConsoleTests : IClassFixture<ConsoleFixture>
    {
        private readonly ConsoleFixture f;

        public ConsoleTests(ConsoleFixture fixture)
        {
            f = fixture;
        }

        [Fact]
        public void HelpPrintsTheUsage()
        {
            // With no user the sign-in values are empty quoted arguments; help still exits with 0.
            var run = f.Run(null, null, "/?");
            Assert.Equal(0, run.Item1);
            Assert.Contains("RESTORE /KEY key [/DEST folder]", run.Item2);
        }

        [Fact]
        public void PingSignsInAndRunsNothingElse()
        {
            var run = f.Run("ann", "pw1", "PING");
            // Exit code and trimmed output are compared as one pair, so a failure shows both.
            Assert.Equal(new object[] { 0, "" }, new object[] { run.Item1, run.Item2.Trim() });
        }

        [Fact]
        public void SignInRefusesAWrongPassword()
        {
            var run = f.Run("ann", "wrong", "DIR");
            Assert.Equal(new object[] { ConsoleHelper.ErrorCode.ERROR_AUTHENTICATION, "Error: Login or password is wrong." }, new object[] { run.Item1, run.Item2.Trim() });
        }
    
        [Fact]
        public void DirListsComputersFoldersAndFilesShortAndLong()
        {
            using (var client = f.Client("ann", "pw1"))
            {
                // Two versions of a.txt, of 2 and 1 bytes, and one file in a subfolder give DIR an
                // entry at every level.
                f.Store(client, "PC-DIR", "/data/docs", "a.txt", new byte[] { 1, 2 });
                f.Store(client, "PC-DIR", "/data/docs", "a.txt", new byte[] { 3 });
                f.Store(client, "PC-DIR", "/data/docs/sub", "b.txt", new byte[] { 4 });
            }
            // With no path DIR lists computers, marked D like folders.
            Assert.Contains("D|PC-DIR", f.Run("ann", "pw1", "DIR").Item2);
            // /S recurses and /R prints paths from the computer down; each folder's subfolders and
            // their contents come before its own files, as the expected order shows.
            var shortForm = f.Run("ann", "pw1", "DIR", "/S", "/R", "PC-DIR");
            Assert.Equal(new[] { "D|PC-DIR/data", "D|PC-DIR/data/docs", "D|PC-DIR/data/docs/sub", "F|PC-DIR/data/docs/sub/b.txt", "F|PC-DIR/data/docs/a.txt" },
                         shortForm.Item2.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
            // /L on a folder prints one line per subfolder and per file version, with further
            // fields separated by bars.
            var longForm = f.Run("ann", "pw1", "DIR", "/L", "PC-DIR/data/docs").Item2;
            Assert.Contains("D|sub|0|0|0|1", longForm);
            // Each of the two stored versions of a.txt gets its own line.
            Assert.Contains("F|a.txt|2|", longForm);
            Assert.Contains("F|a.txt|1|", longForm);
        }

        [Fact]
        public void DeleteRemovesAFileVersionAndAFolder()
        {
            using (var client = f.Client("ann", "pw1"))
            {
                f.Store(client, "PC-DEL", "/data/docs", "a.txt", new byte[] { 1 });
                f.Store(client, "PC-DEL", "/data/docs", "a.txt", new byte[] { 2 });
                f.Store(client, "PC-DEL", "/data/old", "b.txt", new byte[] { 3 });
                // LAST deletes the newest version only, leaving one of the two.
                var run = f.Run("ann", "pw1", "DELETE", "/VERSION", "LAST", "PC-DEL/data/docs/a.txt");
                Assert.Equal(0, run.Item1);
                Assert.Single(client.GetFileObject(new FileInformation { Name = "a.txt", Path = "/data/docs" }, "PC-DEL"));
                // A version the file does not have is not deleted, and the command says so.
                run = f.Run("ann", "pw1", "DELETE", "/VERSION", "5", "PC-DEL/data/docs/a.txt");
                Assert.Equal(new object[] { 1, "Error: Delete failed, no resources could be deleted." }, new object[] { run.Item1, run.Item2.Trim() });
                // Deleting a folder path removes that folder; its sibling docs stays under /data.
                run = f.Run("ann", "pw1", "DELETE", "PC-DEL/data/old");
                Assert.Equal(0, run.Item1);
                Assert.Equal(new[] { "docs" }, client.GetFolderObject("/data", "PC-DEL").listOfSubDirs);
            }
        }

        [Fact]
        public void RestoreBringsBackTheLatestOrAGivenVersion()
        {
            // The second version is 5000 bytes from a seeded Random, the same on every run and
            // different from the first.
            byte[] first = { 1, 2, 3 }, second = new byte[5000];
            new Random(1).NextBytes(second);
            using (var client = f.Client("ann", "pw1"))
            {
                f.Store(client, "PC-RES", "/data/docs", "a.bin", first);
                f.Store(client, "PC-RES", "/data/docs", "a.bin", second);
            }
            // LAST must bring back the newest version and 1 the first one stored.
            foreach (var version in new[] { "LAST", "1" })
            {
                // A separate destination per version, so the Single lookup below sees only that
                // run's file.
                var dest = Path.Combine(f.Root, "restore-" + version);
                var run = f.Run("ann", "pw1", "RESTORE", "/KEY", ConsoleFixture.Key, "/DEST", dest, "/VERSION", version, "PC-RES/data/docs/a.bin");
                // The console output is the assertion message, so a non-zero exit shows the
                // reason.
                Assert.True(run.Item1 == 0, run.Item2);
                // Restore may recreate the folder path under the destination, so the file is
                // looked for in all subfolders.
                Assert.Equal(version == "1" ? first : second, File.ReadAllBytes(Directory.GetFiles(dest, "a.bin", SearchOption.AllDirectories).Single()));
            }
        }

        [Fact]
        public void RestoreOfAVersionTheFileDoesNotHaveFails()
        {
            using (var client = f.Client("ann", "pw1"))
                f.Store(client, "PC-NOVER", "/data/docs", "a.bin", new byte[] { 7 });
            var dest = Path.Combine(f.Root, "restore-nover");
            var run = f.Run("ann", "pw1", "RESTORE", "/KEY", ConsoleFixture.Key, "/DEST", dest, "/VERSION", "2", "PC-NOVER/data/docs/a.bin");
            // The run must exit with 1 and the failure text, and no file may be written; the
            // destination may be missing or empty.
            Assert.True(run.Item1 == 1 && run.Item2.Contains("Restore failed"), run.Item2);
            Assert.False(Directory.Exists(dest) && Directory.GetFiles(dest, "*", SearchOption.AllDirectories).Any());
        }

        [Fact]
        public void ACompositeCommandReturnsTheFailureOfItsCommands()
        {
            // Runs in process with no server: a RestoreCommand given an empty resource list and
            // null values fails its parameter check, and the composite passes that child's exit
            // code out instead of success.
            var restore = new ConsoleHelper.Commands.Restore.RestoreCommand();
            restore.SetCommandParameters(new ConsoleHelper.Commands.Restore.RestoreParameters(new System.Collections.ArrayList(), null, null));
            var composite = new ConsoleHelper.Base.CompositeCommand();
            composite.Commands.Add(restore);
            Assert.Equal(ConsoleHelper.ErrorCode.ERROR_VERIFY_PARAMETERS, composite.Execute().ExitCode);
        }

        [Fact]
        public void RestoreOfAWildcardUnderAFileFailsThatResourceAndGoesOnToTheNext()
        {
            using (var client = f.Client("ann", "pw1"))
                f.Store(client, "PC-WILD", "/data/docs", "a.bin", new byte[] { 7 });
            var dest = Path.Combine(f.Root, "restore-wild");
            // The first resource treats a file as a folder and fails; the second is still
            // restored, and the run reports a partial result with exit code 1.
            var run = f.Run("ann", "pw1", "RESTORE", "/KEY", ConsoleFixture.Key, "/DEST", dest, "PC-WILD/data/docs/a.bin/*", "PC-WILD/data/docs/a.bin");
            Assert.True(run.Item1 == 1 && run.Item2.Contains("Restore partially completed"), run.Item2);
            Assert.Equal(new byte[] { 7 }, File.ReadAllBytes(Directory.GetFiles(dest, "a.bin", SearchOption.AllDirectories).Single()));
        }
    
        [Fact]
        public void BackupRunsTheScheduledTaskUpToTheLicenceCheck()
        {
            var folder = Directory.CreateDirectory(Path.Combine(f.Root, "docs")).FullName;
            File.WriteAllText(Path.Combine(folder, "a.txt"), "hello");
            var schedule = Path.Combine(f.Settings, "Schedule.xml");
            // One active task named Docs whose file plug-in covers the new folder; the console
            // finds it by that name in the Settings folder.
            File.WriteAllText(schedule, "<ArrayOfSchedulePluginTask xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'><SchedulePluginTask><Id>t1</Id><Active>true</Active>" +
                "<PluginTask xsi:type='FilePluginTask'><PluginId>FE6F48F4-DA1B-4F68-872F-6D4ADD3816E5</PluginId><Folders><Resource Name='" + folder + "' /></Folders></PluginTask>" +
                "<TaskName>Docs</TaskName></SchedulePluginTask></ArrayOfSchedulePluginTask>");
            var run = f.Run("ann", "pw1", "BACKUP", "/TASK", "Docs", "/KEY", ConsoleFixture.Key);
            // Every file stops at the Xceed licence check (Deflate64), so the task does not complete.
            Assert.Equal(new object[] { 1, "Error: Task was not completed successfully! Turn logs on for more information." }, new object[] { run.Item1, run.Item2.Trim() });
            // Even the failed run writes the task's last start back to the schedule, stamped with
            // today's local date.
            Assert.Contains("<LastStart>" + DateTime.Now.ToString("yyyy-MM-dd"), File.ReadAllText(schedule));
            // An error before the task runs is shown as it is.
            run = f.Run("ann", "pw1", "BACKUP", "/TASK", "Nope", "/KEY", ConsoleFixture.Key);
            Assert.Equal(new object[] { 1, "Error: the specified task Nope could not be found." }, new object[] { run.Item1, run.Item2.Trim() });
        }

        [Fact]
        public void RegisterStoresTheReminderAndReachesTheServiceStep()
        {
            // A key that fails verification is refused with its own exit code.
            Assert.Equal(ConsoleHelper.ErrorCode.ERROR_ENCRIPTION_KEY_VERIFY, f.Run("ben", "pw2", "REGISTER", "/KEY", "abc", "/KEYREMINDER", "my hint").Item1);
            var run = f.Run("ben", "pw2", "REGISTER", "/KEY", ConsoleFixture.Key, "/KEYREMINDER", "my hint");
            // ServiceController (stopping OnlineBackupService) throws NotImplementedException under Mono.
            Assert.Equal(new object[] { 1, "Error: The Unknown Error" }, new object[] { run.Item1, run.Item2.Trim() });
            // The reminder is saved in the account's file on the server even though the command
            // then fails, so REGISTER got that far.
            Assert.Contains("<KeyQuestion>my hint</KeyQuestion>", File.ReadAllText(Path.Combine(f.Root, "server", "ben", "account.xml")));
        }

        [Fact]
        public void SigninNeedsARegisteredAccountThenReachesTheServiceStep()
        {
            var run = f.Run("cat", "pw3", "SIGNIN", "/KEY", ConsoleFixture.Key);
            // An account with no deposited key counts as not registered, and SIGNIN stops there
            // with its own exit code.
            Assert.Equal(new object[] { ConsoleHelper.ErrorCode.ERROR_ACCOUNT_NOT_REGISTERED, "Error: Account is not registered yet. Please use command register first!" }, new object[] { run.Item1, run.Item2.Trim() });
            using (var client = f.Client("cat", "pw3"))
                client.DepositDigiNotarKey(new Key { HashData = new byte[] { 1 } });
            run = f.Run("cat", "pw3", "SIGNIN", "/KEY", ConsoleFixture.Key);
            Assert.Equal(new object[] { 1, "Error: The Unknown Error" }, new object[] { run.Item1, run.Item2.Trim() });
        }
    }
}
