/*
 * Checks that FileSorter.Compare returns 0 for two temporary files of equal length, whichever is
 * passed first, so files of the same size compare equal whatever they hold.
 */
using System.IO;
using GarneVio.ZipLib.Common;
using Xunit;

namespace GarneVio.ZipLib.Tests
{
    public class FileSorterTests
    {
        [Fact]
        public void FilesOfEqualSizeCompareEqualInBothOrders()
        {
            string a = Path.GetTempFileName();
            string b = Path.GetTempFileName();
            try
            {
                // Both texts have four ASCII characters, giving equal sizes with different
                // contents.
                File.WriteAllText(a, "same");
                File.WriteAllText(b, "size");
                var sorter = new FileSorter();
                Assert.Equal(0, sorter.Compare(a, b));
                Assert.Equal(0, sorter.Compare(b, a));
            }
            finally
            {
                File.Delete(a);
                File.Delete(b);
            }
        }
    }
}
