/*
 * Checks client logging: LoggerService saving and reloading its log file, and EventLogWriter
 * writing to the system event log and to LoggerService. Each test points the file paths at a new
 * random temp folder so no earlier log is picked up.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GarneVio.Client.Shared.IO;
using GarneVio.KnownObjects;
using Xunit;

namespace GarneVio.Logging.Tests
{
    public class LoggingTests
    {
        private static string NewFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        [Fact]
        public void ClientLogKeepsAndReloadsItsNewest200Entries()
        {
            FilePathProvider.Init(NewFolder());
            LoggerService.Init(new LogsSaver());
            // 205 entries, five more than the 200 kept, so entries 0 to 4 are dropped.
            for (int i = 0; i < 205; i++)
                LoggerService.LogInformation("entry " + i);
            Assert.True(File.Exists(FilePathProvider.LogsFilePath));

            // Initializing again reads the saved file back, with the items oldest first.
            LoggerService.Init(new LogsSaver());
            var items = LoggerService.Instance.GetItems();
            Assert.Equal(200, items.Count);
            Assert.Equal("entry 5", items[0].Message);
            Assert.Equal("entry 204", items[199].Message);
        }

        [Fact]
        public void EventLogWriterWritesToMonosEventLog()
        {
            // Makes mono's EventLog keep entries as local files in a new folder, so the Single
            // below finds only this entry; it is set before the writer is initialized.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + NewFolder());
            FilePathProvider.Init(NewFolder());
            EventLogWriter.InitEventLogWriter(true);

            EventLogWriter.WriteWarning("disk almost full", LogAction.Backup, LogType.Files);

            var entry = new EventLog("Application").Entries.Cast<EventLogEntry>().Single();
            Assert.Equal(EventLogWriter.SourceName, entry.Source);
            Assert.Equal("disk almost full", entry.Message);
            Assert.Equal(EventLogEntryType.Warning, entry.EntryType);
            Assert.Contains(LoggerService.Instance.GetItems(), e => e.Message == "disk almost full" && e.Severity == Severity.Warning);
        }
    }
}
