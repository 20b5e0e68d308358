/*
 * Describes one block of a patch: its number, source block number, offset, data size, block size,
 * skip flag and bytes. BlockNumber, BlockSize and the skip flag are set only through the
 * four-argument constructor.
 */
using GarneVio.Logging;
using GarneVio.Reflection.Serialization;
using GarneVio.Reflection.Serialization.Specific;

namespace GarneVio.Business.Backuper.Patching
{
	public class PatchBlock
	{
		public PatchBlock()
		{

		}

		public PatchBlock(int blockNumber, byte[] blockData, int blockSize, bool skipped)
		{
			this.BlockNumber = blockNumber;
			Data = blockData;
			this.BlockSize = blockSize;
			
			this.skipped = skipped;
		}

		public readonly int BlockNumber;
		public int SourceBlockNumber;

		public long BlockOffset;

		public readonly bool skipped;
		public readonly int BlockSize;
        /// <summary>
        /// PatchFileHeader.ReCalculateOffsets moves offsets forward by this value, not by
        /// BlockSize.
        /// </summary>
        public int DataSize;

        [MemberStorage(false)]
        public byte[] Data;
	}
}
