using System;
using System.Collections;
using System.IO;
using System.Linq;
using GarneVio.ExchangeVssHelper;
using GarneVio.Plugins.Enums;
using GarneVio.Plugins.ExchangeServer;
using GarneVio.Plugins.ExchangeVss;
using Xunit;

namespace GarneVio.Plugins.Legacy.Tests
{
    [Collection("stand-in store")]
    public class BackendTests
    {
        [Fact]
        public void ExchangeStreamingBackupCopiesDatabaseAndLogsAndTruncates()
        {
            using (var store = new StandInStore())
            {
                var backend = new ExchangeServerBackend();
                Assert.True(backend.Initialize(new ExchangeServerConfig { Active = true, TempDir = store.Root }));
                Assert.NotNull(backend.GetBackupItems());
                var group = (ESEBackupInfo)backend.ServerList.GetStorageGroups()[0];
                var database = (ESEDatabaseBackupInfo)group.Databases[0];
                group.BackupMethod = database.BackupMethod = PluginBackupMethod.FULL;
                database.TempDirectoryBase = store.Root;

                Assert.True(backend.InitializeServerBackup());
                backend.InitializeStoreBackup(group);
                ArrayList files = backend.BackupExchangeDatabase(database);
                ArrayList logs = backend.BackupExchangeLogsAndPatchs(database, "");
                backend.FinalizeStoreBackup(true, group);
                backend.BackupInstanceEnd(true);
                backend.FinalizeBackup();

                Assert.Equal(File.ReadAllBytes(Path.Combine(store.Group, "Mailbox Database.edb")), File.ReadAllBytes((string)files[0]));
                Assert.Equal(new[] { "E0000000001.log", "E00.log" }, logs.Cast<string>().Select(Path.GetFileName));
                Assert.False(File.Exists(Path.Combine(store.Group, "E0000000001.log")));
                Assert.True(File.Exists(Path.Combine(store.Group, "E00.log")));
            }
        }

        [Fact]
        public void ExchangeVssStoreTreeIsBuiltForBrowsing()
        {
            using (new StandInStore())
            {
                var backend = new ExchangeVssBackend();
                ExchangeVssItem item = backend.GetRoot();
                Assert.Equal("Microsoft Exchange Server", item.Text);
                for (int level = 0; level < 3; level++)
                {
                    backend.LoadNodes(item);
                    item = Assert.Single(item.Children);
                }
                Assert.Equal(PluginBackupItemType.ExchangeVssMailbox, item.Type);
                Assert.Equal("First Storage Group", item.Text);
                Assert.Equal(@"Microsoft Exchange Server\Microsoft Information Store\" + Environment.MachineName + @"\First Storage Group", item.FullPath);
                Assert.Equal("Mailbox Database", Assert.Single(item.Metadata.Mailboxes).Name);
                Assert.Equal(ExchangeVersion.Exchange2007, new ExchangeVersionHelper().InstalledExchangeVersion);
            }
        }
    }
}
