/*
 * Tests two ZipHelper behaviours. The Deflate64 calls for byte arrays and for streams are refused
 * with a LicenseException. CreateUniqueFileName picks a numbered name beside an existing file when
 * given a bare file name.
 */
using System.ComponentModel;
using System.IO;
using System.Text;
using GarneVio.ZipLib;
using Xunit;

namespace GarneVio.ZipLib.Tests
{
    public class ZipHelperTests
    {
        /// <summary>
        /// Its contents matter only as non-empty input.
        /// </summary>
        private static readonly byte[] Data = Encoding.UTF8.GetBytes("index data index data index data");

        [Fact]
        public void Deflate64CallsAreRefusedByTheLicenceCheck()
        {
            var refused = Assert.Throws<LicenseException>(() => ZipHelper.ZipData64(Data, Data.Length, ZipHelper.CompressionLevelIndex));
            Assert.Contains("Deflate64 feature", refused.Message);

            Assert.Throws<LicenseException>(() => ZipHelper.ZipStream64(new MemoryStream(Data), "", new MemoryStream(), ZipHelper.CompressionLevelIndex, 32768));
        }

        [Fact]
        public void UniqueNameOfABareFileNameStaysInTheWorkingFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string previous = Directory.GetCurrentDirectory();
            try
            {
                // A bare name is resolved against the current directory, so the test switches into
                // an empty temporary folder and switches back in finally.
                Directory.SetCurrentDirectory(folder);
                File.WriteAllText("backup.zip", "");
                // With backup.zip present, the first free name is expected to be backup (2).zip.
                Assert.Equal("backup (2).zip", ZipHelper.CreateUniqueFileName("backup.zip"));
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
                Directory.Delete(folder, true);
            }
        }
    }
}
