/*
 * Integration tests of the backup business layer. All of them share one BusinessFixture through
 * the "business" collection, so xUnit runs them one after another over the same singletons:
 * BackupService, SchedulerService, the report system and the counters. The backup runs here are
 * expected to finish as Completed with every file skipped at a licence check, whose message
 * carries the Licence text. Other tests cover restoring stored versions, retention and deletion,
 * task size counting and task persistence, scheduler ticks, report persistence, scripts,
 * per-thread encryption keys, RetentionManager under concurrency and faults, metadata reading and
 * backup method advice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GarneVio.Business.Backuper;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.Common;
using GarneVio.Business.Backuper.Retention;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Common;
using GarneVio.Business.Reporter;
using GarneVio.Business.ResourceModel;
using GarneVio.Business.RestoreTask;
using GarneVio.Business.Scheduler;
using GarneVio.Business.Scheduler.Schedulers;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Plugins.Enums;
using GarneVio.Service.Communication;
using Xunit;

namespace GarneVio.Business.Tests
{
    [CollectionDefinition("business")]
    public class BusinessCollection : ICollectionFixture<BusinessFixture> { }

    [Collection("business")]
    public class BackupTests
    {
        /// <summary>
        /// Every skipped resource in these backups must carry this text in its message, which is
        /// how the tests tell that a run reached the licence check.
        /// </summary>
        private const string Licence = "Deflate64 feature";
        private readonly BusinessFixture fixture;

        public BackupTests(BusinessFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Three files of 12 bytes each ("small file 0" to "small file 2") plus big.bin of 400 KiB:
        /// 4 files and 36 + 409600 = 409636 bytes, the totals checked in the size test.
        /// </summary>
        private string SourceFolder()
        {
            var folder = fixture.NewFolder("src");
            for (int i = 0; i < 3; i++) File.WriteAllText(Path.Combine(folder, "small" + i + ".txt"), "small file " + i);
            File.WriteAllBytes(Path.Combine(folder, "big.bin"), Bytes(400 * 1024, 1));
            return folder;
        }

        /// <summary>
        /// A seeded Random repeats its bytes, and different seeds give different contents, so each
        /// stored version is distinct.
        /// </summary>
        private static byte[] Bytes(int length, int seed)
        {
            var data = new byte[length];
            new Random(seed).NextBytes(data);
            return data;
        }

        /// <summary>
        /// The skipped count must be at least the file count, so the All check cannot pass on an
        /// empty list whenever files is above zero. The full report becomes the failure message.
        /// </summary>
        private static void AssertStoppedAtLicenceCheck(int files)
        {
            var report = BackupReportSystem.Instance;
            Assert.Equal(BackuperStateStatus.Completed, report.ReportStatus);
            Assert.Contains("Total files: " + files, report.GetReport(true));
            Assert.True(report.SkippedResourceCount >= files && report.SkippedResources.All(s => s.Message.Contains(Licence)), report.GetReport(true));
        }

        [Fact]
        public void FolderBackupRunsThroughBatchAndSourceUploadToTheLicenceCheck()
        {
            var task = fixture.NewTask("Folder", SourceFolder());
            string finished = null;
            EventHandler<BackupService.BackupFinishedNotificationArgs> handler = (s, e) => finished = e.TaskId;
            BackupService.Instance.BackupFinished += handler;
            // The handler is detached as soon as BackupTask returns and finished is checked only
            // afterwards, so BackupFinished must be raised before BackupTask returns.
            SchedulerService.Instance.BackupTask(task.TaskName);
            BackupService.Instance.BackupFinished -= handler;

            Assert.Equal(task.Id, finished);
            AssertStoppedAtLicenceCheck(4);
        }

        [Fact]
        public void LocalBackupToAFolderAndToAZipRunToTheLicenceCheck()
        {
            var target = fixture.NewFolder("local");
            // Runs the folder mode first and then the zip mode, both into the same target, each
            // with a fresh source holding an empty subfolder.
            foreach (var zip in new[] { false, true })
            {
                var source = SourceFolder();
                Directory.CreateDirectory(Path.Combine(source, "empty"));
                var task = fixture.NewTask("Local", source);
                task.LocalBackupActive = true;
                task.LocalBackupLocation = target;
                task.CompressionEnabled = zip;
                BackupService.Instance.BackupResources(task, true, false);
                Assert.Equal(zip ? ".zip" : string.Empty, Path.GetExtension(task.LocalBackupPath));
                Assert.True(zip ? File.Exists(task.LocalBackupPath) : Directory.Exists(task.LocalBackupPath));
                // The check that the empty folder was kept applies only to the folder mode; for a
                // zip, "zip ||" passes it.
                Assert.True(zip || Directory.GetDirectories(task.LocalBackupPath, "empty", SearchOption.AllDirectories).Length == 1);
                AssertStoppedAtLicenceCheck(4);
            }
        }

        [Fact]
        public void FolderAndOneVersionAreRestoredByteForByte()
        {
            var folder = fixture.NewFolder("stored");
            byte[] first = Bytes(1000, 2), second = Bytes(1200, 3), big = Bytes(400000, 4);
            fixture.Store(folder, "a.bin", first);
            fixture.Store(folder, "a.bin", second);
            fixture.Store(folder, "big.bin", big);

            var dest = fixture.NewFolder("dest");
            // Overwrite restores the newest stored version, so a.bin must hold second and not
            // first.
            var task = new RestoreTask.RestoreTask { LocationType = RestoreLocation.Alternative, LocationPath = dest, Rules = OverwriteStatus.Overwrite };
            task.AddResources(new ResourceModel.Resources { new ServerFolder(BusinessFixture.Computer + folder) });
            BackupService.Instance.RestoreTask(task);
            var restored = Path.Combine(dest, Path.GetFileName(folder));
            Assert.Equal(second, File.ReadAllBytes(Path.Combine(restored, "a.bin")));
            Assert.Equal(big, File.ReadAllBytes(Path.Combine(restored, "big.bin")));
            // Two Rename restores run into the same destination; only the "(1)" names are checked,
            // and both must hold the newest data.
            for (int i = 0; i < 2; i++)
            {
                var rename = new RestoreTask.RestoreTask { LocationType = RestoreLocation.Alternative, LocationPath = dest, Rules = OverwriteStatus.Rename };
                rename.AddResources(new ResourceModel.Resources { new ServerFolder(BusinessFixture.Computer + folder) });
                BackupService.Instance.RestoreTask(rename);
            }
            Assert.Equal(second, File.ReadAllBytes(Path.Combine(restored, "[Restored]a (1).bin")));
            Assert.Equal(big, File.ReadAllBytes(Path.Combine(restored, "[Restored]big (1).bin")));

            // The test expects versions[0] to be the first stored a.bin, the one with the bytes of
            // first.
            var versions = RetryProcessHelper.GetFileObject(new FileInformation { Name = "a.bin", Path = folder }, BusinessFixture.Computer);
            var one = new RestoreTask.RestoreTask { LocationType = RestoreLocation.Alternative, LocationPath = fixture.NewFolder("one"), Rules = OverwriteStatus.Overwrite,
                                                    RestoreType = RestoreMethod.SpecificVersion, RestoreFileVersion = versions[0] };
            one.AddResources(new ResourceModel.Resources { new ServerFile(BusinessFixture.Computer + folder + "/a.bin", first.Length, null) });
            BackupService.Instance.RestoreTask(one);
            // The restored file may sit at any depth under the fresh folder, but exactly one a.bin
            // must exist there.
            Assert.Equal(first, File.ReadAllBytes(Directory.GetFiles(one.LocationPath, "a.bin", SearchOption.AllDirectories).Single()));
        }

        [Fact]
        public void RetentionIsChangedAndAFileThenItsFolderAreDeleted()
        {
            var folder = fixture.NewFolder("del");
            fixture.Store(folder, "x.bin", Bytes(10, 5));
            fixture.Store(folder, "y.bin", Bytes(10, 6));
            var file = new ServerFile(BusinessFixture.Computer + folder + "/x.bin", 0, null);

            // Sets x.bin's retention to 90, and the server listing must then report 90 for that
            // file only.
            BackupService.Instance.StartAlterRetention(new ResourceModel.Resources { file }, BusinessFixture.Computer, 90);
            Assert.Equal(90, RetryProcessHelper.GetFolderObject(folder, BusinessFixture.Computer).objFolderFiles.Single(f => f.fileName == "x.bin").RetentionValue);

            BackupService.Instance.DeleteResources(1, new ResourceModel.Resources { file }, BusinessFixture.Computer, null);
            Assert.Equal(new[] { "y.bin" }, RetryProcessHelper.GetFolderObject(folder, BusinessFixture.Computer).objFolderFiles.Select(f => f.fileName));

            // After the folder is deleted, the server may return no folder, no file list or an
            // empty list, and all three are accepted.
            BackupService.Instance.DeleteResources(2, new ResourceModel.Resources { new ServerFolder(BusinessFixture.Computer + folder) }, BusinessFixture.Computer, null);
            var remote = RetryProcessHelper.GetFolderObject(folder, BusinessFixture.Computer);
            Assert.True(remote == null || remote.objFolderFiles == null || remote.objFolderFiles.Length == 0);
        }

        [Fact]
        public void TaskSizeIsCountedAndTheTaskListIsSavedAndReloaded()
        {
            var task = fixture.NewTask("Counted", SourceFolder());
            var counted = new ManualResetEventSlim();
            // The handler filters by Id because the counting service is shared and can finish
            // counts for other tasks.
            Action<Scheduler.Abstract.AbstractSchedulePluginTask> handler = t => { if (t.Id == task.Id) counted.Set(); };
            TaskSizeCounting.Instance.TaskCountingFinished += handler;
            TaskSizeCounting.Instance.StopCounting(task);
            TaskSizeCounting.Instance.StartCounting(task);
            Assert.True(counted.Wait(30000));
            TaskSizeCounting.Instance.TaskCountingFinished -= handler;
            // Expects 4 files and 3 * 12 + 400 * 1024 = 409636 bytes, matching SourceFolder.
            Assert.Equal(new object[] { 4L, 3L * 12 + 400 * 1024L }, new object[] { task.TotalFiles, task.TotalSize });

            // The Save and Load round trip must keep the task's Id and its Folders value.
            SchedulerService.Instance.Save();
            SchedulerService.Instance.Load();
            var reloaded = SchedulerService.Instance.Tasks.GetTask(task.TaskName);
            Assert.Equal(task.Id, reloaded.Id);
            Assert.Equal(task.PluginTask.Get("Folders"), reloaded.PluginTask.Get("Folders"));
        }

        [Fact]
        public void ADueTaskRunsOnTheSchedulerTick()
        {
            // Once the second is past 50, a 10-second wait moves into the next minute, so the
            // minute given to the OnceScheduler is not already over before Tick runs.
            if (DateTime.Now.Second > 50) Thread.Sleep(10000);
            var now = DateTime.Now;
            var task = fixture.NewTask("Due", SourceFolder(), new OnceScheduler { StartYear = now.Year, StartMonth = now.Month, StartDay = now.Day, StartHour = now.Hour, StartMinute = now.Minute });
            // All other tasks are deactivated, so this one is the only active task in the list
            // when the tick runs.
            foreach (var other in SchedulerService.Instance.Tasks.Cast<Scheduler.Abstract.AbstractSchedulePluginTask>().Where(t => t.Id != task.Id))
                other.Active = false;
            var done = new ManualResetEventSlim();
            EventHandler<BackupService.BackupFinishedNotificationArgs> handler = (s, e) => { if (e.TaskId == task.Id) done.Set(); };
            BackupService.Instance.BackupFinished += handler;
            SchedulerService.Instance.Tick(true);
            Assert.True(done.Wait(60000));
            BackupService.Instance.BackupFinished -= handler;
            AssertStoppedAtLicenceCheck(4);
        }

        [Fact]
        public void BackupReportsAreSavedAndReadBack()
        {
            var task = fixture.NewTask("Reported", SourceFolder());
            BackupService.Instance.BackupResources(task, true, false);
            ReporterService.Instance.Save();
            ReporterService.Instance.Load();
            // Single requires exactly one reloaded report event for this task.
            var report = ReporterService.Instance.Items.Cast<ReportEvent>().Single(r => r.TaskId == task.Id);
            Assert.Equal(BackuperStateStatus.Completed, report.Status);
            Assert.Contains(Licence, report.Message);
        }

        [Fact]
        public void PreAndPostScriptsRunThroughCmdWhichThisMachineLacks()
        {
            var task = fixture.NewTask("Scripts", SourceFolder());
            task.PreScript = task.PostScript = "echo hello";
            BackupService.Instance.BackupResources(task, true, false);
            // Both scripts are expected to report exit code -1, and the pre script also a
            // non-empty StandardError.
            Assert.Equal(-1, task.PreScriptRunResult.ExitCode);
            Assert.Equal(-1, task.PostScriptRunResult.ExitCode);
            Assert.False(string.IsNullOrEmpty(task.PreScriptRunResult.StandardError));
        }

        [Fact]
        public void AFailedPreScriptThatMustStopTheTaskMarksTheBackupFailed()
        {
            var task = fixture.NewTask("PreFails", fixture.NewFolder("pre"));
            // With ContinueExecuting false, a pre-script result with exit code 1 must set the
            // shared process state to Failed.
            task.ContinueExecuting = false;
            ScriptHelper.ProcessScriptRunResult(task, ScriptHelper.PreScriptName, new Scripts.ScriptRunResult(string.Empty, "failed", 1, false));
            Assert.Equal(BackuperStateStatus.Failed, BackupService.Instance.ProcessState.Status);
        }

        [Fact]
        public void AnotherThreadsKeyDoesNotChangeTheKeyThisThreadEncryptsWith()
        {
            byte[] data = Bytes(100, 7), mine = Bytes(32, 8), other = Bytes(32, 9);
            // The key set here is encrypted with once to get expected, and then set again before
            // the other thread sets its own key.
            Backuper.Cryptor.BackupCryptography.GetInstance(null, mine);
            var expected = Backuper.Cryptor.BackupCryptography.EncryptBlock(data, true);
            Backuper.Cryptor.BackupCryptography.GetInstance(null, mine);
            var thread = new Thread(() => Backuper.Cryptor.BackupCryptography.GetInstance(null, other));
            thread.Start();
            thread.Join();
            // The block must still encrypt as before. The key another thread sets must not replace
            // this thread's key, and EncryptBlock must give the same output for the same key and
            // data.
            Assert.Equal(expected, Backuper.Cryptor.BackupCryptography.EncryptBlock(data, true));
        }

        /// <summary>
        /// Collects every file id that is sent. The lock covers calls that may come from several
        /// adding threads while they flush.
        /// </summary>
        private class RetentionRecorder : IRetentionCommunication
        {
            public readonly List<long> Ids = new List<long>();

            public void UpdateRetentionInfo(RetentionRecord[] records, int retentionValue, DateTime backupDate)
            {
                lock (Ids) Ids.AddRange(records.SelectMany(r => r.FileIds));
            }
        }

        [Fact]
        public void RetentionIdsAddedByThreadsWhileOthersFlushAreAllSent()
        {
            var sent = new RetentionRecorder();
            var retention = new RetentionManager(DiagnosticsService.Instance, BusinessFixture.Computer, 30, DateTime.UtcNow, 3, sent);
            var threads = Enumerable.Range(0, 4).Select(t => new Thread(() =>
            {
                // Thread t adds the ids t * 20000 to t * 20000 + 19999 across three folders. For
                // example, thread 2 with i = 5 adds "PC/dir2/40005", and the test expects 40005 to
                // come back as a file id.
                for (int i = 0; i < 20000; i++) retention.AddItem("PC/dir" + (i % 3) + "/" + (t * 20000 + i));
            })).ToList();
            threads.ForEach(t => t.Start());
            threads.ForEach(t => t.Join());
            retention.Flush();
            // Every id from 0 to 79999 must arrive exactly once, with none lost or repeated
            // between the concurrent adds and the final Flush.
            Assert.Equal(Enumerable.Range(0, 80000).Select(i => (long)i), sent.Ids.OrderBy(i => i));
        }

        /// <summary>
        /// Every call throws a FaultException with a server-busy message, to stand for a server
        /// that refuses the update.
        /// </summary>
        private class FaultingRetention : IRetentionCommunication
        {
            public void UpdateRetentionInfo(RetentionRecord[] records, int retentionValue, DateTime backupDate)
            {
                throw new System.ServiceModel.FaultException("BAWS001001 Server busy");
            }
        }

        [Fact]
        public void ARetentionUpdateTheServerRefusesIsNotDroppedSilently()
        {
            var retention = new RetentionManager(DiagnosticsService.Instance, BusinessFixture.Computer, 30, DateTime.UtcNow, 3, new FaultingRetention());
            retention.AddItem("PC/dir/1");
            // Flush must pass the fault on to its caller instead of swallowing it.
            Assert.Throws<System.ServiceModel.FaultException>(() => retention.Flush());
        }

        [Fact]
        public void MetadataOfAFolderWithoutAMetadataFileIsAnEmptyList()
        {
            // A new, empty folder has no metadata file, and reading it must give an empty list
            // instead of throwing.
            using (var manager = new Backuper.LocalTransfer.Metadata.MetadataManager(fixture.NewFolder("nometa")))
                Assert.Empty(manager.ReadMetadata());
        }

        [Fact]
        public void SystemStateWhoseLastVersionIsASmallPatchIsAdvisedPatch()
        {
            var file = new CustomFileInfo(Path.Combine(fixture.NewFolder("systemstate"), "System State"));
            var state = new BackupProcessState { ComputerName = BusinessFixture.Computer };
            var info = Backuper.Common.BackupHelper.FormServerFileInformation(file, ResourceFileType.PluginSystemstate, state);
            // Uploads two versions of the System State file: first a 100000-byte "src" and then a
            // 2000-byte "patch", so the last version is 2% of the size of the source.
            foreach (var part in new[] { Tuple.Create("src", 100000), Tuple.Create("patch", 2000) })
            {
                long sent;
                info.Size = part.Item2;
                var version = CommunicationService.Service.AddVersionExWithByteInformation(out sent, info, BusinessFixture.Computer, part.Item1, 1, 0, 0, 0, 1, "5.0.0.0", DateTime.UtcNow, 30);
                CommunicationService.Service.UploadFileWithByteInformation(out sent, new FileBlock { fullName = version.fullName, blockCount = -1, Data = new byte[part.Item2] }, false);
            }
            // With that history on the server, the adviser must choose Patch for the next System
            // State backup.
            Assert.Equal(PluginBackupMethod.Patch, new BackupMethodAdviser(state).AdviseOnMethod(file, ResourceFileType.PluginSystemstate));
        }
    }
}
