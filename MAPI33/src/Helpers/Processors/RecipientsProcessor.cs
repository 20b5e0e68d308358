/*
 * Name        : Processors/RecipientsProcessor.cs
 * Description : Recipients Processor
 * */


using System;
using System.Runtime.Serialization.Formatters.Binary;

using MAPI33;
using MAPI33.MapiTypes;

using __MAPI33__INTERNALS__;





namespace MAPI33.Helpers.Processors
{
    /// <summary>
    /// Event arguments for a recipient, carrying the message it belongs to alongside the base id
    /// and row.
    /// </summary>
    [SerializableAttribute()]
    public class ProcessRecipientEventArgs : ProcessObjectEventArgs
    {
        public MAPI33.IMessage Parent;


        internal ProcessRecipientEventArgs(MAPI33.IMessage parent, MAPI33.MapiTypes.Value id, MAPI33.MapiTypes.Value[,] rows): base(id, rows)
        {
            Parent = parent;
        }
    }



    /// <summary>
    /// A processor for recipients. Its column list starts with PR_ENTRYID and continues with the
    /// caller's tags.
    /// </summary>
    public class RecipientsProcessor: Processor
    {
        public RecipientsProcessor(MAPI33.MapiRestrictions.Restriction restriction, Tags[] tags, params Processor[] processors): base(restriction, processors)
        {
            int i, tlen;
            tlen = (tags == null) ? 0 : tags.Length;

            // Slot 0 holds PR_ENTRYID, and the caller's tags follow from slot 1. For example, null
            // tags give one column and three tags give four.
            this.tags = new Tags [1 + tlen];
            this.tags[0] = Tags.PR_ENTRYID;
            
            for ( i = 0; i < tlen; i ++ )
                this.tags[i + 1] = tags[i];
        }
    }
}
