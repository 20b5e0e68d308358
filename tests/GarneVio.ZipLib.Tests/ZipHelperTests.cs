using System.ComponentModel;
using System.IO;
using System.Text;
using GarneVio.ZipLib;
using Xunit;

namespace GarneVio.ZipLib.Tests
{
    public class ZipHelperTests
    {
        private static readonly byte[] Data = Encoding.UTF8.GetBytes("index data index data index data");

        [Fact]
        public void Deflate64CallsAreRefusedByTheLicenceCheck()
        {
            var refused = Assert.Throws<LicenseException>(() => ZipHelper.ZipData64(Data, Data.Length, ZipHelper.CompressionLevelIndex));
            Assert.Contains("Deflate64 feature", refused.Message);

            Assert.Throws<LicenseException>(() => ZipHelper.ZipStream64(new MemoryStream(Data), "", new MemoryStream(), ZipHelper.CompressionLevelIndex, 32768));
        }
    }
}
