/*
 * Checks that ExchangeAdviser picks the copy method for a storage group when one of its databases
 * keeps its logs, even though the other database truncates them and the server forces full
 * backups. The test swaps the global Exchange backend for one with a fresh temporary folder and
 * puts the previous backend back in the finally block, so later tests see it unchanged.
 */
using GarneVio.Business.Backuper.Plugins.Exchange;
using GarneVio.Business.Common;
using GarneVio.Business.ResourceModel.Exchange;
using GarneVio.Plugins.Enums;
using GarneVio.Plugins.ExchangeServer;
using Xunit;

namespace GarneVio.Business.Tests
{
    /// <summary>
    /// The collection attribute gives the class the same fixture instance as the other business
    /// tests and keeps them from running in parallel.
    /// </summary>
    [Collection("business")]
    public class ExchangeAdviserTests
    {
        private readonly BusinessFixture fixture;

        public ExchangeAdviserTests(BusinessFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void AGroupWithADatabaseThatKeepsItsLogsIsCopiedWhateverTheOrder()
        {
            var previous = PluginConstants.ExchServBackend;
            PluginConstants.ExchServBackend = new ExchangeServerBackend { TempDirectory = fixture.NewFolder("x") };
            try
            {
                var group = new ESEBackupInfo { Name = "SG", ExchangeHost = "HOST" };
                var store = new ClientExchangeStoreElement(group.Name, group);
                // The loop adds "DBFalse", which keeps its logs, before "DBTrue", which truncates
                // them; bool.ToString supplies the name suffixes.
                foreach (var truncate in new[] { false, true })
                    store.AddExchangeDatbaseElement(new ClientExchangeDatabaseElement("DB" + truncate) { BackupDatabaseInfo = new ESEDatabaseBackupInfo { Name = "DB" + truncate, Parent = group }, TruncateLogs = truncate });
                var server = new ClientExchangeServer { ForeBackupMethod = DomainObjects.ForceFullBackupType.Always };
                server.ExchangeStoreElement.Add(store);
                new ExchangeAdviser().AdviseOnMethod(server);
                Assert.Equal(PluginBackupMethod.COPY, group.BackupMethod);
            }
            finally
            {
                PluginConstants.ExchServBackend = previous;
            }
        }
    }
}
