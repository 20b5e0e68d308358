/*
 * Calls the backup web service through real service clients against a StandInBackupServer:
 * sign-in, account data, computers and folders, block upload and download of file versions,
 * retention deletes and the password reminder mail. BackupServerFixture starts one server with one
 * account for the whole class and deletes its data folder on disposal. Because the server is
 * shared, each test works under its own computer name. Upload and Download wrap the block protocol
 * so the tests can compare stored and read-back bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using GarneVio.GarneVioWebService;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Tests.Shared;
using Xunit;

namespace GarneVio.GarneVioWebService.Tests
{
    /// <summary>Runs the stand-in backup server on a free port of 127.0.0.1 with one account.</summary>
    public sealed class BackupServerFixture : IDisposable
    {
        public const string User = "alice", Password = "secret";
        /// <summary>
        /// Data is a new temp folder per fixture; the server keeps its store and the mails it
        /// writes there.
        /// </summary>
        public readonly string Url, Data = Path.Combine(Path.GetTempPath(), "garnevio-server-" + Guid.NewGuid().ToString("N"));
        private readonly StandInBackupServer server;

        public BackupServerFixture()
        {
            // The account is given as name, password and mail address separated by colons.
            server = new StandInBackupServer(Data, User + ":" + Password + ":alice@example.com");
            Url = server.Url;
        }

        /// <summary>
        /// The defaults sign in as the fixture's account; tests pass other values to check refusal
        /// or to use another account.
        /// </summary>
        public IGarneVioServiceClient Client(string user = User, string password = Password)
        {
            return GarneVioServiceFactory.Instance.NewGarneVioServiceClient(Url, user, password);
        }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(Data, true);
        }
    }

    public class BackupServiceTests : IClassFixture<BackupServerFixture>
    {
        private readonly BackupServerFixture server;

        public BackupServiceTests(BackupServerFixture server)
        {
            this.server = server;
        }

        private static FileVersion Upload(IGarneVioServiceClient client, string computer, string name, params byte[][] blocks)
        {
            long bytes;
            // The version's size is the sum of all block lengths, and every version goes to the
            // same folder.
            var file = new FileInformation { Name = name, Path = @"C:\docs", Size = blocks.Sum(b => b.Length) };
            // Creates the version first; its fullName is what each block upload and every later
            // download refers to.
            var version = client.AddVersionExWithByteInformation(out bytes, file, computer, "src", 1, 0, 0, 0, 1, "1.0", DateTime.UtcNow, 30);
            for (int i = 0; i < blocks.Length; i++)
                client.UploadFileWithByteInformation(out bytes, new FileBlock { fullName = version.fullName, blockNumber = i, blockCount = blocks.Length - 1, Data = blocks[i] }, false);
            return version;
        }

        private static byte[] Download(IGarneVioServiceClient client, FileVersion version)
        {
            // Asking for block 0 returns the number of data blocks, which are then fetched as 1 to
            // that count and joined in order. Example: the version uploaded as [1,2,3,4] and [5]
            // reads back as those five bytes.
            long count = client.DownloadFile(version.fullName, 0, 4, false, false).blockCount;
            return Enumerable.Range(1, (int)count).SelectMany(i => client.DownloadFile(version.fullName, i, 4, false, false).Data).ToArray();
        }

        [Fact]
        public void SignInWorksAndAWrongPasswordIsRefusedWithItsCode()
        {
            using (var client = server.Client())
                Assert.True(client.CheckServer("1.0"));
            using (var client = server.Client(password: "wrong"))
                Assert.Contains("BAWS015002", Assert.ThrowsAny<FaultException>(() => client.CheckServer("1.0")).Message);
        }

        [Fact]
        public void AccountInfoDescribesTheAccount()
        {
            using (var client = server.Client())
            {
                var info = client.GetAccountInfoEx("PC-INFO");
                Assert.True(info.active && info.BlockSizeBytes > 0);
                Assert.Equal("alice@example.com", client.GetUserInfo().email);
            }
        }

        [Fact]
        public void ComputerAndFolderAreCreatedAndListed()
        {
            using (var client = server.Client())
            {
                // AddComputer returns 1 here, for a computer the account did not have yet.
                Assert.Equal(1, client.AddComputer("PC-FOLDER"));
                client.CreateFolder("docs", @"C:\", "PC-FOLDER");
                Assert.Contains("PC-FOLDER", client.GetComputerNames());
                // Folders are listed without the trailing backslash: the root lists C:, and C:
                // lists docs.
                Assert.Equal(new[] { "C:" }, client.GetFolderObject(string.Empty, "PC-FOLDER").listOfSubDirs);
                Assert.Equal(new[] { "docs" }, client.GetFolderObject("C:", "PC-FOLDER").listOfSubDirs);
            }
        }

        [Fact]
        public void VersionsUploadedInBlocksAreListedAndReadBack()
        {
            using (var client = server.Client())
            {
                client.AddComputer("PC-FILES");
                var first = Upload(client, "PC-FILES", "a.txt", new byte[] { 1, 2, 3, 4 }, new byte[] { 5 });
                var second = Upload(client, "PC-FILES", "a.txt", new byte[] { 9, 8 });

                var listed = client.GetFolderObject(@"C:\docs", "PC-FILES").objFolderFiles.Single();
                // Two uploads of the same name make one listed file with two versions, neither
                // pending.
                Assert.Equal(new object[] { "a.txt", 2, false }, new object[] { listed.fileName, listed.fileVersionCount, listed.fileIsPending });
                var versions = client.GetFileObject(new FileInformation { Name = "a.txt", Path = @"C:\docs" }, "PC-FILES");
                // Versions are numbered from 1 in upload order.
                Assert.Equal(new[] { 1, 2 }, versions.Select(v => v.versionNumber));
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, Download(client, first));
                Assert.Equal(new byte[] { 9, 8 }, Download(client, second));
            }
        }

        [Fact]
        public void DeleteWithRetentionKeepsTheLatestVersionThenRemovesTheFolder()
        {
            using (var client = server.Client())
            {
                client.AddComputer("PC-DELETE");
                Upload(client, "PC-DELETE", "b.txt", new byte[] { 1 });
                var latest = Upload(client, "PC-DELETE", "b.txt", new byte[] { 2 });
                var file = new FileInformation { Name = "b.txt", Path = @"C:\docs" };

                // Retention with KeepLatestVersion deletes every older version, so only the second
                // upload's version remains.
                client.RetentionDeleteFile(file, "PC-DELETE", new DeleteCriteria { KeepLatestVersion = true });
                Assert.Equal(latest.fullName, client.GetFileObject(file, "PC-DELETE").Single().fullName);

                // Deleting the folder object with no criteria removes the folder and the file's
                // remaining version.
                client.RetentionDeleteFolder(client.GetFolderObject(@"C:\docs", "PC-DELETE"), "PC-DELETE", null);
                Assert.Null(client.GetFolderObject(@"C:\docs", "PC-DELETE"));
                Assert.Empty(client.GetFileObject(file, "PC-DELETE"));
            }
        }

        [Fact]
        public void PasswordReminderIsMailedToTheAccount()
        {
            // Signed in as the installer account, the client asks for the reminder mail for the
            // fixture's user.
            using (var client = server.Client("Installer", "<installer-password>"))
                client.SendEMail("ForgotPassword", BackupServerFixture.User, string.Empty);
            // The server writes each mail as a file under Data/mail; Single requires exactly one.
            var mail = File.ReadAllText(Directory.GetFiles(Path.Combine(server.Data, "mail")).Single());
            Assert.Contains("To: alice@example.com", mail);
            Assert.Contains(BackupServerFixture.Password, mail);
        }
    }
}
