/*
 * Writes a patch file block by block. Each block is registered in the header, then either its
 * compressed data is appended to the stream or it is marked as taken from the source file.
 */
namespace GarneVio.Business.Backuper.Patching
{
    using GarneVio.ZipLib;
    using System.IO;
    using GarneVio.ZipLib.Common;

    public class PatchWriter : PatchProcessor
    {
        public PatchWriter(PatchFile file)
            : base(file)
        {
            patchStream = new FileStream(file.FileName, FileMode.Create);
        }

        /// <summary>
        /// The offset is the stream position before the write, so stored blocks lie back to back.
        /// Data is cleared even when compression or writing fails.
        /// </summary>
        public void WriteBlock(PatchBlock block)
        {
            try
            {
                patchFile.Header.AddBlock(block);
                block.BlockOffset = patchStream.Position;

                var zipData = ZipHelper.ZipData64(block.Data, block.BlockSize, PatchingConstants.PatchZipLevel);
                block.DataSize = zipData.Length;

                patchStream.Write(zipData, 0, zipData.Length);
            }
            finally
            {
                block.Data = null;
            }
        }

        public void SkipBlock(PatchBlock block)
        {
            // An offset of -1 records that no data is stored in the patch for this block.
            block.BlockOffset = -1;
            patchFile.Header.AddBlock(block);
        }

        public void SkipBlock(int blockNumber, int blockSize, int sourceBlockNumber)
        {
            var block = new PatchBlock(blockNumber, null, blockSize, true) { SourceBlockNumber = sourceBlockNumber };
            SkipBlock(block);
        }

        public void WriteBlock(int blockNumber, byte[] blockData)
        {
            var block = new PatchBlock(blockNumber, blockData, blockData.Length, false);
            WriteBlock(block);
        }
    }
}
