/*
 * Exercises client-side helpers on their own: the static Streaming copier and its shared observer
 * Subject, the Subject's notify loop, FilePathProvider's settings paths, the zero-separated string
 * splitter in StringUtils and the UsnJournalProcessor singleton. Tests that touch static or
 * singleton state set it up first. Where that state would leak into later tests, they put it back
 * in a finally block.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarneVio.Client.Shared.IO;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Client.Shared.Technologies.UsnJournal;
using GarneVio.DomainObjects.UserJournal;
using GarneVio.KnownObjects.Framework;
using GarneVio.Interfaces;
using Xunit;

namespace GarneVio.Client.Shared.Tests
{
    public class ClientSharedTests
    {
        /// <summary>
        /// Keeps every position reported under the zipping-progress mode in arrival order and
        /// ignores every other mode.
        /// </summary>
        private class ProgressObserver : IObserver
        {
            public readonly List<long> Positions = new List<long>();

            public void Update(ISubject subject, string mode, object data)
            {
                if (mode == "zipping-progress") Positions.Add((long)data);
            }
        }

        [Fact]
        public void StreamingCopiesWithProgressReachingObservers()
        {
            // Byte values cycle through 0 to 255, so chunks copied out of order would fail the
            // content check.
            var data = Enumerable.Range(0, 20000).Select(i => (byte)i).ToArray();
            var observer = new ProgressObserver();
            Streaming.Subject.Attach(observer);
            // Progress is only expected while Zipping is on; the flag and the observer list are
            // static, so the finally block switches the flag off and detaches the observer again.
            Streaming.Zipping = true;
            try
            {
                var output = new MemoryStream();
                Streaming.CopyStream(new MemoryStream(data), output, 4096);
                Assert.Equal(data, output.ToArray());
                // With a 4096-byte buffer the 20000 bytes go in four full chunks and a 3616-byte
                // tail, and each report is the running total, not the chunk size.
                Assert.Equal(new long[] { 4096, 8192, 12288, 16384, 20000 }, observer.Positions);
            }
            finally
            {
                Streaming.Zipping = false;
                Streaming.Subject.Detach(observer);
            }
        }

        private class ReattachingObserver : IObserver
        {
            public int Updates;

            public void Update(ISubject subject, string mode, object data)
            {
                Updates++;
                // Attaching itself again from inside Update must not make Notify call either
                // observer a second time in the same pass, as the assertions below require.
                subject.Attach(this);
            }
        }

        [Fact]
        public void ObserverAttachingAgainDuringNotifyLeavesEveryObserverNotifiedOnce()
        {
            var subject = new Subject("test");
            var first = new ReattachingObserver();
            var second = new ReattachingObserver();
            subject.Attach(first);
            subject.Attach(second);

            subject.Notify("mode", null);

            Assert.Equal(1, first.Updates);
            Assert.Equal(1, second.Updates);
        }

        [Fact]
        public void FilePathProviderGivesSettingsPathsInClientDataFolder()
        {
            string folder = Win32Helper.GetClientApplicationData();
            // Init sets the folder that every settings path below is combined from; the asserts
            // pin each file name.
            FilePathProvider.Init(folder);
            Assert.True(Path.IsPathRooted(folder));
            Assert.Equal(Path.Combine(folder, "ServiceSettings.xml"), FilePathProvider.ServiceSettingsFilePath);
            Assert.Equal(Path.Combine(folder, "ClientSettings.xml"), FilePathProvider.ClientSettingsFilePath);
            Assert.Equal(Path.Combine(folder, "Schedule.xml"), FilePathProvider.SchedulerFilePath);
            Assert.Equal(Path.Combine(folder, "Logs.xml"), FilePathProvider.LogsFilePath);
        }

        [Fact]
        public void BytesToArrayReadsEightBitCharactersOneByteEach()
        {
            // Each string ends with a zero byte and the list ends with a second one, so the result
            // has no trailing empty entry.
            var bytes = System.Text.Encoding.ASCII.GetBytes("ab\0cd\0\0");
            Assert.Equal(new[] { "ab", "cd" }, Text.StringUtils.BytesToArray(bytes, false));
        }

        [Fact]
        public void VolumeWithoutJournalMakesEveryFileCountAsChanged()
        {
            // The processor is a shared singleton, so it is given fresh data through Initialize
            // before use.
            var processor = Singleton<UsnJournalProcessor>.Instance;
            var data = new UsnJournalDataDo();
            processor.Initialize(data);
            string file = Path.GetTempFileName();
            try
            {
                // With no journal data for the temp file's volume the file counts as changed and
                // the state as out of date, and Done(true) then records no volume.
                Assert.True(processor.ProcessFile(file));
                Assert.True(processor.IsStateOutOfDate);
                processor.Done(true);
                Assert.Empty(data.Volumes);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
