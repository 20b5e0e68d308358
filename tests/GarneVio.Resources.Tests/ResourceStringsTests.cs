/*
 * Checks that, with Language set to English, ResourceStrings resolves message keys to the branded
 * texts and that a LogEvent's SeverityText names its severity.
 */
using GarneVio.KnownObjects;
using Xunit;

namespace GarneVio.Resources.Tests
{
    public class ResourceStringsTests
    {
        [Fact]
        public void GetStringAnswersEnglishWithTheBrandingNames()
        {
            // Language is static state, so it is set before any lookup that depends on it.
            ResourceStrings.Language = "EN";
            Assert.Equal("GarneVio Online Backup is already running.", ResourceStrings.GetString("APP_ALREADY_STARTED"));
            Assert.Equal("The GarneVio Backup service could not be started.", ResourceStrings.GetString("SERVICE_START_FAILED"));
            Assert.Equal("Warning", new LogEvent("disk full", Severity.Warning).SeverityText);
        }
    }
}
