/*
 * Configures a processor for public folders by giving it a fixed column list of folder properties,
 * followed by any extra columns the caller asks for. The fixed list covers names, sizes, counts of
 * messages, attachments and recipients, deleted-item totals, timestamps, attribute flags and the
 * security descriptor. The restriction and child processors go unchanged to the Processor base,
 * and init then fills the inherited tags array.
 */
using System.Windows.Forms;

using MAPI33;
using MAPI33.Processors;
using MAPI33.MapiRestrictions;
using MAPI33.WellKnownValues;
using MAPI33.WellKnownGuids;

namespace MAPI33.Helpers.Processors
{
  public class PublicFoldersProcessor : Processor
  {
    void init (Tags[] tags)
    {
      // A null tags argument counts as no extra columns, so the array then holds only the fixed
      // ones.
      int ntags = tags == null ? 0 : tags.Length;
      // The 44 must equal the number of fixed entries below; for example, two caller tags give a
      // 46-element array with them at indexes 44 and 45.
      this.tags = new Tags[44 + ntags];
      this.tags[0] = Tags.PR_PF_DISPLAY_NAME;
      this.tags[1] = Tags.PR_EMAIL_ADDRESS_A;
      this.tags[2] = Tags.PR_OWNER_NAME;
      this.tags[3] = Tags.PR_MESSAGE_SIZE;
      this.tags[4] = Tags.ptagMessageSizeExtended;
      this.tags[5] = Tags.PR_CONTENT_COUNT;
      this.tags[6] = Tags.PR_ASSOC_CONTENT_COUNT;
      this.tags[7] = Tags.PR_FOLDER_FLAGS;
      this.tags[8] = Tags.PR_RESTRICTION_COUNT;
      this.tags[9] = Tags.PR_CATEG_COUNT;
      this.tags[10] = Tags.PR_CACHED_COLUMN_COUNT;
      this.tags[11] = Tags.ptagNormalMsgWithAttachCt;
      this.tags[12] = Tags.ptagAssocMsgWithAttachCt;
      this.tags[13] = Tags.ptagRecipOnNormalMsgCt;
      this.tags[14] = Tags.ptagRecipOnAssocMsgCt;
      this.tags[15] = Tags.ptagAttachOnNormalMsgCt;
      this.tags[16] = Tags.ptagAttachOnAssocMsgCt;
      this.tags[17] = Tags.ptagNormalMsgSize;
      this.tags[18] = Tags.ptagNormalMsgSizeExtended;
      this.tags[19] = Tags.ptagAssocMsgSize;
      this.tags[20] = Tags.ptagAssocMsgSizeExtended;
      this.tags[21] = Tags.ptagFolderPathnameA;
      this.tags[22] = Tags.PR_CREATION_TIME;
      this.tags[23] = Tags.PR_LAST_MODIFICATION_TIME;
      this.tags[24] = Tags.ptagLastAccessTime;
      this.tags[25] = Tags.ptagOwnerCount;
      this.tags[26] = Tags.ptagContactCount;
      this.tags[27] = Tags.PR_DELETED_MESSAGE_SIZE_EXTENDED;
      this.tags[28] = Tags.PR_DELETED_NORMAL_MESSAGE_SIZE_EXTENDED;
      this.tags[29] = Tags.PR_DELETED_ASSOC_MESSAGE_SIZE_EXTENDED;
      this.tags[30] = Tags.PR_DELETED_MSG_COUNT;
      this.tags[31] = Tags.PR_DELETED_ASSOC_MSG_COUNT;
      this.tags[32] = Tags.PR_DELETED_FOLDER_COUNT;
      this.tags[33] = Tags.PR_URL_NAME_A;
      this.tags[34] = Tags.ptagAttrHidden;
      this.tags[35] = Tags.ptagAttrSystem;
      this.tags[36] = Tags.ptagAttrReadonly;
      this.tags[37] = Tags.PR_COMMENT_A;
      this.tags[38] = Tags.PR_NT_SECURITY_DESCRIPTOR;
      this.tags[39] = Tags.ptagIsNewsgroup;
      this.tags[40] = Tags.PR_HAS_MODERATOR_RULES;
      this.tags[41] = Tags.PR_FOLDER_CHILD_COUNT;
      this.tags[42] = Tags.PR_INTERNET_NEWSGROUP_NAME;
      this.tags[43] = Tags.PR_CONTENT_UNREAD;
      // Caller tags keep their order after the fixed block, and tags that repeat a fixed one are
      // not filtered out.
      for ( int i=0; i<ntags; ++i )
        this.tags[44 + i] = tags[i];
    }
    public PublicFoldersProcessor (Restriction restriction, Tags[] tags, params Processor[] processors)
      : base (restriction, processors) { init (tags); }

  }
}
