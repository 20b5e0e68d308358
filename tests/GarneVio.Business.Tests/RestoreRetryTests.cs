/*
 * Restores a file by date through the product's file strategy after its first download throws a
 * dropped-connection WebException. It then checks that the retry brings back the version of the
 * requested date, not the latest one. Two versions of one file are uploaded through the fixture,
 * their list is read back from the server, and the restore writes into a fresh destination folder.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using GarneVio.Business.Backuper;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Backuper.Stategies;
using GarneVio.Business.Common;
using GarneVio.Business.ResourceModel;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Service.Communication;
using Xunit;

namespace GarneVio.Business.Tests
{
    [Collection("business")]
    public class RestoreRetryTests
    {
        private readonly BusinessFixture fixture;

        public RestoreRetryTests(BusinessFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>The product's file strategy, whose first download fails as a dropped connection does.</summary>
        private class DropsFirstDownload : PatchingBackupStrategy
        {
            /// <summary>
            /// Becomes true on the first download, so only that attempt fails.
            /// </summary>
            private bool dropped;

            public DropsFirstDownload(BackupProcessState state) : base(BackupService.Instance.Subject, state, BackupService.Instance.SkipResouresCollector) { }

            protected override void UnTransferAndDecriptFile(Stream output, RestoreFileState state, Stream output2, BackupRestoreMemento information)
            {
                // The assignment in the condition runs only while dropped is false, so the first
                // call sets it and throws; every later call goes on to the base strategy.
                if (!dropped && (dropped = true)) throw new WebException("The connection was closed.", WebExceptionStatus.ConnectionClosed);
                base.UnTransferAndDecriptFile(output, state, output2, information);
            }
        }

        [Fact]
        public void ARestoreByDateRetriedAfterANetworkErrorRestoresTheVersionOfThatDate()
        {
            var folder = fixture.NewFolder("dated");
            byte[] old = { 1, 2, 3 }, latest = { 4, 5, 6, 7 };
            fixture.Store(folder, "a.bin", old);
            // The pause keeps the two uploads' UtcNow timestamps apart, so the versions carry
            // different dates.
            Thread.Sleep(50);
            fixture.Store(folder, "a.bin", latest);
            var versions = RetryProcessHelper.GetFileObject(new FileInformation { Name = "a.bin", Path = folder }, BusinessFixture.Computer);
            var state = new BackupProcessState { ComputerName = BusinessFixture.Computer, State = BackuperState.Restoring, ProcessInformation = new RestoreMemento(string.Empty) { Overwrite = new OverwriteState(OverwriteStatus.Overwrite, true) } };
            var dest = fixture.NewFolder("dated-dest");
            // The assertion expects old, so the list from GetFileObject must hold the earlier
            // upload at index 1; that entry's date selects the version to restore.
            new DropsFirstDownload(state).RestoreFile(new CustomDirectoryInfo(dest), new ServerFile(BusinessFixture.Computer + folder + "/a.bin", old.Length, null), versions[1].dateChanged);
            Assert.Equal(old, File.ReadAllBytes(Directory.GetFiles(dest, "a.bin", SearchOption.AllDirectories).Single()));
        }
    }
}
