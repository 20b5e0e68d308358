/*
 * Tests a compression library's stream, byte-array and zip archive APIs against one repetitive
 * buffer. Stream and byte-array data are compressed and then decompressed, and each round trip
 * must return the input unchanged. Deflate64 must be refused under the unlicensed key. A folder is
 * zipped to disk and extracted again, and the test then checks that two archive objects writing to
 * the same file keep each other's entries.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using Xceed.Compression;
using Xceed.FileSystem;
using Xceed.Zip;
using Xunit;

namespace Xceed.Zip.Tests
{
    public class XceedZipTests
    {
        /// <summary>
        /// The 24-character phrase repeated 5000 times gives 120,000 UTF-8 bytes, and this
        /// repetition is why the size checks can expect strong compression.
        /// </summary>
        private static readonly byte[] Data = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("backup block 0123456789 ", 5000)));

        /// <summary>
        /// xUnit creates a new instance for each test, so the key is set before every test's first
        /// library call.
        /// </summary>
        public XceedZipTests()
        {
            // The placeholder key the product's code sets: accepted, but it grants no licensed feature.
            Xceed.Zip.Licenser.LicenseKey = "<xceed-license-key>";
        }

        [Fact]
        public void CompressedStreamRoundTripsAStream()
        {
            var compressed = new MemoryStream();
            // Disposing this stream flushes the deflated bytes. Transient keeps the MemoryStream
            // usable afterwards, which the length check and rewind below rely on.
            using (var zip = new CompressedStream(compressed, CompressionMethod.Deflated, CompressionLevel.Normal) { Transient = true })
                zip.Write(Data, 0, Data.Length);

            // 120,000 / 10 = 12,000, so the deflated output must be under 12,000 bytes.
            Assert.True(compressed.Length < Data.Length / 10);
            // Without rewinding, decompression would start reading at the end and produce nothing.
            compressed.Position = 0;
            var output = new MemoryStream();
            using (var unzip = new CompressedStream(compressed, CompressionMethod.Deflated, CompressionLevel.Normal))
                unzip.CopyTo(output);

            Assert.Equal(Data, output.ToArray());
        }

        [Fact]
        public void QuickCompressionRoundTripsAByteArray()
        {
            byte[] compressed = QuickCompression.Compress(Data, CompressionMethod.Deflated, CompressionLevel.Highest);
            Assert.Equal(Data, QuickCompression.Decompress(compressed, CompressionMethod.Deflated));
        }

        [Fact]
        public void Deflate64IsRefusedWithoutALicensedKey()
        {
            // Deflate64 is a licensed feature, so the placeholder key must make the call throw,
            // and the message must name the method.
            var refused = Assert.Throws<LicenseException>(() => QuickCompression.Compress(Data, CompressionMethod.Deflated64, CompressionLevel.Normal));
            Assert.Contains("Deflate64", refused.Message);
        }

        [Fact]
        public void FolderIsZippedAndReadBack()
        {
            // A fresh GUID folder keeps runs from colliding over leftover files.
            string root = Path.Combine(Path.GetTempPath(), "xceedzip" + Guid.NewGuid().ToString("N"));
            string source = Path.Combine(root, "source"), target = Path.Combine(root, "target");
            Directory.CreateDirectory(Path.Combine(source, "docs"));
            File.WriteAllBytes(Path.Combine(source, "a.bin"), Data);
            File.WriteAllText(Path.Combine(source, "docs", "b.txt"), "second file");
            string zipPath = Path.Combine(root, "backup.zip");

            var archive = new ZipArchive(new DiskFile(zipPath)) { DefaultCompressionMethod = CompressionMethod.Deflated };
            new DiskFolder(source).CopyFilesTo(archive, true, true);

            var read = new ZipArchive(new DiskFile(zipPath));
            // With recursion, b.txt from the docs folder appears by its bare name, and sorting
            // makes the comparison independent of entry order.
            var names = read.GetFiles(true).Select(f => f.Name).OrderBy(n => n).ToArray();
            Assert.Equal(new[] { "a.bin", "b.txt" }, names);
            var zipped = (ZippedFile)read.GetFolder("docs").GetFile("b.txt");
            // Size is the uncompressed length, and "second file" is 11 bytes.
            Assert.Equal(11, zipped.Size);
            Assert.True(new FileInfo(zipPath).Length < Data.Length);

            read.CopyFilesTo(new DiskFolder(target), true, true);
            Assert.Equal(Data, File.ReadAllBytes(Path.Combine(target, "a.bin")));
            Assert.Equal("second file", File.ReadAllText(Path.Combine(target, "docs", "b.txt")));

            // An entry added through another ZipArchive on the same file is kept when this one
            // adds its own.
            new ZipArchive(new DiskFile(zipPath)).GetFile("c.txt").Create();
            read.GetFile("d.txt").Create();
            names = new ZipArchive(new DiskFile(zipPath)).GetFiles(true).Select(f => f.Name).OrderBy(n => n).ToArray();
            Assert.Equal(new[] { "a.bin", "b.txt", "c.txt", "d.txt" }, names);
            Directory.Delete(root, true);
        }
    }
}
