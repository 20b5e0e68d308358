/*
 * Reads compressed blocks back from a patch file by their recorded offsets, decompressing each one
 * and checking its size.
 */
namespace GarneVio.Business.Backuper.Patching
{
    using GarneVio.ZipLib;
    using System.IO;
    using GarneVio.ZipLib.Common;

    public class PatchReader : PatchProcessor
    {
        private readonly BinaryReader reader;

        public PatchReader(PatchFile file)
            : base(file)
        {
            patchStream = new FileStream(patchFile.FileName, FileMode.Open);
            reader = new BinaryReader(patchStream);
        }

        /// <summary>
        /// Reads DataSize compressed bytes at BlockOffset, as recorded by PatchWriter. It rejects
        /// the block if decompression does not yield exactly BlockSize bytes.
        /// </summary>
        public byte[] ReadBlock(PatchBlock block)
        {
            var data = new byte[block.DataSize];
            patchStream.Seek(block.BlockOffset, SeekOrigin.Begin);
            reader.Read(data, 0, data.Length);
            byte[] blockData;
            var expectedBlockSize = block.BlockSize;
            var actualBlockSize = (blockData = ZipHelper.UnZipData64(data, data.Length)).Length;
            if (actualBlockSize != expectedBlockSize)
                throw new InvalidPatchBlockException(block.BlockNumber);
            return blockData;
        }
    }
}
