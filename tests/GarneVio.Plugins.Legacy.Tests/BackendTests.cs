/*
 * Builds the browse tree of ExchangeVssBackend over a StandInStore and walks it three levels down
 * to the single storage group. The shared collection name keeps xUnit from running it in parallel
 * with ServiceInitTests, which uses the same store.
 */
using System;
using GarneVio.ExchangeVssHelper;
using GarneVio.Plugins.Enums;
using GarneVio.Plugins.ExchangeVss;
using Xunit;

namespace GarneVio.Plugins.Legacy.Tests
{
    [Collection("stand-in store")]
    public class BackendTests
    {
        [Fact]
        public void ExchangeVssStoreTreeIsBuiltForBrowsing()
        {
            using (new StandInStore())
            {
                var backend = new ExchangeVssBackend();
                ExchangeVssItem item = backend.GetRoot();
                Assert.Equal("Microsoft Exchange Server", item.Text);
                // Each level is loaded on demand and must hold exactly one child; the third one
                // reached is the storage group.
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
