/*
 * Name        : Processors/MailboxesProcessor.cs
 * Description : Mailboxes processor
 * */






using System.Runtime.Serialization.Formatters.Binary;

using MAPI33;
using MAPI33.MapiTypes;

using __MAPI33__INTERNALS__;

namespace MAPI33.Helpers.Processors
{
    /// <summary>
    /// A processor whose column list is a fixed set of 22 store-level tags followed by any tags the
    /// caller adds.
    /// </summary>
    public class MailboxesProcessor: Processor
    {
        /// <summary>
        /// Always set to null by the constructor shown.
        /// </summary>
        private string[] MailboxDns;
        /// <summary>
        /// Fills slots 0 through 21 with the fixed tags and copies the caller's tags from slot 22
        /// on. For example, two extra tags give an array of 24, and null gives exactly 22. The size
        /// 22, the highest fixed index 21 and the copy offset 22 must all change together if a
        /// fixed tag is added or removed.
        /// </summary>
        private void init(Tags[] tags)
        {

            int i, tlen;
            tlen = (tags == null) ? 0 : tags.Length;

            this.tags = new Tags [22 + tlen];
            this.tags[0] = Tags.PR_PF_DISPLAY_NAME;
            this.tags[1] = Tags.PR_EMAIL_ADDRESS_A;
            this.tags[2]= Tags.ptagLocaleId;
            this.tags[3]= Tags.PR_MESSAGE_SIZE;
            this.tags[4]= Tags.ptagMessageSizeExtended;
            this.tags[5]= Tags.PR_CONTENT_COUNT;
            this.tags[6]= Tags.PR_ASSOC_CONTENT_COUNT;
            this.tags[7]= Tags.ptagNTUsername;
            this.tags[8]= Tags.ptagFtLastLogonTime;
            this.tags[9]= Tags.ptagFtLastLogoffTime;
            this.tags[10]= Tags.PR_STORAGE_LIMIT_INFORMATION;
            this.tags[11]= Tags.PR_DELETED_MESSAGE_SIZE_EXTENDED;
            this.tags[12]= Tags.PR_DELETED_NORMAL_MESSAGE_SIZE_EXTENDED;
            this.tags[13]= Tags.PR_DELETED_ASSOC_MESSAGE_SIZE_EXTENDED;
            this.tags[14]= Tags.PR_DELETED_MSG_COUNT;
            this.tags[15]= Tags.PR_DELETED_ASSOC_MSG_COUNT;
            this.tags[16]= Tags.PR_USER_GUID;
            this.tags[17]= Tags.PR_DATE_DISCOVERED_ABSENT_IN_DS;
            this.tags[18]= Tags.ptagAdminNickNameA;
            this.tags[19]= Tags.ptagPFOverHardQuotaLimit;
            this.tags[20]= Tags.ptagPFMsgSizeLimit;
            this.tags[21]= Tags.PR_CLIENT_MODE;

            for ( i = 0; i < tlen; i ++ )
                this.tags[i + 22] = tags[i];
        }

        /// <summary>
        /// Clears MailboxDns and then builds the column list through init. The base constructor has
        /// already stored the restriction and the child processors.
        /// </summary>
        public MailboxesProcessor(MAPI33.MapiRestrictions.Restriction restriction, Tags[] tags, params Processor[] processors): base(restriction, processors)
        {
            this.MailboxDns = null;
            init(tags);
        }
    }
}
