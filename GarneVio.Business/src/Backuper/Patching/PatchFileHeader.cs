/*
 * Keeps the ordered list of PatchBlock entries for a patch, along with its source file name, in a
 * form the XML serializer stores as a patch-header element with a blocks list. Blocks are reached
 * by index or enumeration, sorted by block number and given consecutive offsets by
 * ReCalculateOffsets, which PatchFile calls after each load.
 */
using System;
using System.Collections;

using GarneVio.Reflection.Serialization;
using GarneVio.Reflection.Serialization.Specific;

namespace GarneVio.Business.Backuper.Patching
{
	[XmlClassStorage("", "patch-header", RelativePerProject=true)]
	public class PatchFileHeader
	{
		public PatchBlock this [int index]
		{
			get
			{
				// An element that isn't a PatchBlock comes back as null.
				return blocks[index] as PatchBlock;
			}
		}
		public void AddBlock(PatchBlock block)
		{
			blocks.Add(block);
		}
		public int Count
		{
			get
			{
				return blocks.Count;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return blocks.GetEnumerator();
		}

		[MemberStorage("source-name", CanCreate=true)]
		public string SourceFileName;

		[ElementStorage("blocks", "GarneVio.Business.Backuper.Patching.PatchBlock, GarneVio.Business")]
		private ArrayList blocks = new ArrayList();

		public void Sort()
		{
            blocks.Sort(GetComparer());
		}

		#region Comparers

		private IComparer GetComparer()
		{
			return new BlocksComparer();
		}
		
		private class BlocksComparer : IComparer
		{
			#region IComparer Members

			/// <summary>
			/// Orders by BlockNumber, lowest first; null entries sort after all blocks.
			/// </summary>
			public int Compare(object x, object y)
			{
				PatchBlock xBlock = x as PatchBlock;
				PatchBlock yBlock = y as PatchBlock;
				if (xBlock == null)
				{
					if (yBlock != null)
					{
						return 1;
					}
					return 0;
				}
				if (yBlock == null)
				{
					return -1;
				}
				return xBlock.BlockNumber - yBlock.BlockNumber;
			}

			#endregion
		}

		#endregion

        /// <summary>
        /// Keeps the first non-skipped block's offset and sets each later non-skipped block to the
        /// previous one's offset plus that block's DataSize; skipped blocks keep their offsets.
        /// Example: starting at 0 with DataSize 100 and 50 gives 0, 100, 150. Any exception, such
        /// as an element that isn't a PatchBlock, makes it return false.
        /// </summary>
        public bool ReCalculateOffsets()
        {
            bool result = true;
            try
            {
                // If every block is skipped, index 0 stays the base and no offset changes.
                int firstNotSkiped = 0;
                for (int i = 0; i < blocks.Count; i++)
                {
                    PatchBlock previousBlock = (PatchBlock)blocks[i];
                    if (false == previousBlock.skipped)
                    {
                        firstNotSkiped = i;
                        break;
                    }
                }
                if (blocks.Count == 0)
                {
                    return result;
                }
                PatchBlock block = (PatchBlock)blocks[firstNotSkiped];
                for (int i = firstNotSkiped + 1; i < blocks.Count; i++)
                {
                    PatchBlock currentBlock = (PatchBlock)blocks[i];
                    if (false == currentBlock.skipped)
                    {
                        currentBlock.BlockOffset = block.BlockOffset + block.DataSize;
                        block = currentBlock;
                    }
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }
	}
}
