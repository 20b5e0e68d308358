/*
 * Pairs event arguments that carry an address book parent with a processor whose column list
 * always begins with PR_ENTRYID and PR_SUBFOLDERS, followed by the caller's tags. The constructor
 * also records whether any direct child processor is itself an AbFoldersProcessor.
 */
using System;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;

using MAPI33;
using MAPI33.MapiTypes;

using __MAPI33__INTERNALS__;







namespace MAPI33.Helpers.Processors
{
	[Serializable()]
	public class ProcessAbFolderEventArgs: ProcessObjectEventArgs
	{
		public MAPI33.IAddrBook Parent;
    
    
		internal ProcessAbFolderEventArgs(MAPI33.IAddrBook parent, MAPI33.MapiTypes.Value id, MAPI33.MapiTypes.Value[,] rows): base(id, rows)
		{
			Parent = parent;
		}
	}
    
    
	public class AbFoldersProcessor: Processor
	{
        /// <summary>
        /// Set only when a child's runtime type is exactly AbFoldersProcessor. A subclass of it
        /// does not count, because the check compares types with ==.
        /// </summary>
        private bool foldersprocessorpresent;
    
    
        public AbFoldersProcessor(MAPI33.MapiRestrictions.Restriction restriction, Tags[] tags, params Processor[] processors): base(restriction, processors)
		{
			int i, tlen;
			tlen = (tags == null) ? 0 : tags.Length;

            foldersprocessorpresent = false;

            for (i = 0; i < children.Length; i ++)
                if (children[i].GetType() == typeof (AbFoldersProcessor))
                {
                    foldersprocessorpresent = true;
                }

            // The two fixed columns take slots 0 and 1 and the caller's tags start at slot 2. For
            // example, three tags give five columns, and null tags give just the two fixed ones.
            this.tags = new Tags [2 + tlen];
			this.tags[0] = Tags.PR_ENTRYID;
			this.tags[1] = Tags.PR_SUBFOLDERS;
			
			for ( i = 0; i < tlen; i ++ )
				this.tags[i + 2] = tags[i];
		}
	}
}
