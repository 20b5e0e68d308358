/*
 * Pairs event arguments that carry the owning folder with a processor for messages. Its columns
 * put PR_ENTRYID first and the caller's tags after it, and the processor stores a container flag
 * that defaults to SearchForeground.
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
	public class ProcessMessageEventArgs: ProcessObjectEventArgs
	{
		public MAPI33.IMAPIFolder Parent;


		internal ProcessMessageEventArgs(MAPI33.IMAPIFolder parent, MAPI33.MapiTypes.Value id, MAPI33.MapiTypes.Value[,] rows): base(id, rows)
		{
			Parent = parent;
		}
	}


	public class MessagesProcessor: Processor
	{
        private MAPIContainer.FLAGS Flags;
		public MessagesProcessor(MAPIContainer.FLAGS Flags, MAPI33.MapiRestrictions.Restriction restriction, Tags[] tags, params Processor[] processors): base(restriction, processors)
		{
			int i, tlen;
			tlen = (tags == null) ? 0 : tags.Length;

			// PR_ENTRYID fills slot 0, so caller tag i lands at i + 1. For example, null tags
			// leave one column and four tags give five.
			this.tags = new Tags [1 + tlen];
			this.tags[0] = Tags.PR_ENTRYID;
			
			for ( i = 0; i < tlen; i ++ )
				this.tags[i + 1] = tags[i];

            this.Flags = Flags;
		}


		/// <summary>
		/// This overload uses MAPIContainer.FLAGS.SearchForeground as the flag.
		/// </summary>
		public MessagesProcessor(MAPI33.MapiRestrictions.Restriction restriction, Tags[] tags, params Processor[] processors): this(MAPIContainer.FLAGS.SearchForeground, restriction, tags, processors)
        {
        }
	}
}
