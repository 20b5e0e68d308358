/*
 * Pairs event arguments that carry a message store parent with a processor for folders. Its
 * columns start with PR_ENTRYID and PR_SUBFOLDERS, and it keeps a container flag. It also records
 * whether a direct child is another FoldersProcessor.
 */
using System;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;

using MAPI33;
using MAPI33.MapiTypes;

using __MAPI33__INTERNALS__;








namespace MAPI33.Helpers.Processors
{
	[SerializableAttribute()]
	public class ProcessFolderEventArgs: ProcessObjectEventArgs
	{
		public MAPI33.IMsgStore Parent;


		internal ProcessFolderEventArgs(MAPI33.IMsgStore parent, MAPI33.MapiTypes.Value id, MAPI33.MapiTypes.Value[,] rows): base(id, rows)
		{
			Parent = parent;
		}
	}

	public class FoldersProcessor: Processor
	{
        private MAPIContainer.FLAGS Flags;
        /// <summary>
        /// True only if a child's exact runtime type is FoldersProcessor. A subclass fails the ==
        /// type test.
        /// </summary>
        private bool foldersprocessorpresent;


        public FoldersProcessor(MAPIContainer.FLAGS Flags, MAPI33.MapiRestrictions.Restriction restriction, Tags[] tags, params Processor[] processors): base(restriction, processors)
		{
			int i, tlen;
			tlen = (tags == null) ? 0 : tags.Length;

            foldersprocessorpresent = false;

            for (i = 0; i < children.Length; i ++)
                if (children[i].GetType() == typeof (FoldersProcessor))
                {
                    foldersprocessorpresent = true;
                }


            // Fixed columns occupy slots 0 and 1, and the caller's tags follow from slot 2. For
            // example, one tag yields three columns.
            this.tags = new Tags [2 + tlen];
			this.tags[0] = Tags.PR_ENTRYID;
			this.tags[1] = Tags.PR_SUBFOLDERS;
			
			for ( i = 0; i < tlen; i ++ )
				this.tags[i + 2] = tags[i];
            this.Flags = Flags;
		}



		/// <summary>
		/// This overload passes MAPIContainer.FLAGS.SearchForeground as the flag and otherwise
		/// behaves like the first constructor.
		/// </summary>
		public FoldersProcessor(MAPI33.MapiRestrictions.Restriction restriction, Tags[] tags, params Processor[] processors): this(MAPIContainer.FLAGS.SearchForeground, restriction, tags, processors)
		{
        }
	}
}
