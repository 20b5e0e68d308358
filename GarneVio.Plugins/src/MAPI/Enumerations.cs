namespace GarneVio.Plugins.MAPI
{
    public enum IMAGE_INDEX : int
    {
        Empty                           = 0, // <-- DO NOT REMOVE

        //Stores in the tree
        Unknown                         = 1,
        Root                            = 2,

        Server = 4,
        MailboxStore                    = 5,
        PublicFolderStore               = 6,
        Mailbox                         = 7,
        DeletedMailbox                  = 8,
        UserFolder                      = 9,
        Calendar                        = 10,
        Contacts                        = 11,
        DeletedItems                    = 12,
        Drafts                          = 13,
        Inbox                           = 14,
        Journal                         = 15,
        Junk                            = 16,
        Notes                           = 17,
        Outbox                          = 18,
        SentItems                       = 19,
        Tasks                           = 20,

        MessageUnread                   = 21,
        Message                         = 21, 
        // This is here since in Outlook X MessageClass MessageUnread is being 
        // interpreted as an IPM.Microsoft.WunderBar.SFInfo  ... since we cannot
        // really tell at this point, lets just put IMAGE_INDEX.Message as the
        // MessageUnread (which probably was the intention)
        MessageRead                     = 22,
        MessageUnreadWithAttachment     = 23,
        MessageReadWithAttachment       = 24,
        Post                            = 25,
        MessageUndeliverable            = 26,
        MeetingRequestUndeliverable     = 26, 
        // This one is here for the same reason the MessageUnread and Message 
        // enums ... but here the search was first done against 
        // ReportMessageClass ... then updated ... now everything points back 
        // to MessageUndeliverable
        StickyNote                      = 27,
        Task                            = 28,
        TaskRequest                     = 29,
        MeetingRequest                  = 30,
        JournalEntry                    = 31,
        Unresolved                      = 32,
        Appointment                     = 33,
        DistributionList                = 34,
        Attachment                      = 35,
        Draft                           = 36,
        GetHiveFailed                   = 37,
        Contact                         = 38,
        DismountedMailboxStore          = 39,
        DismountedPublicFolderStore     = 40,
        SpamMessageUnread               = 41,
        SpamMessageRead                 = 42,
        SpamMessageUnreadWithAttachment = 43,
        SpamMessageReadWithAttachment   = 44,
        MeetingResponseTentative        = 45,
        MeetingResponseNegative         = 46,
        MeetingResponsePositive         = 47,
        InkNote                         = 48,
        RuleAbsent                      = 49,
        RssPost                         = 50,
        MeetingCanceled                 = 51,
        TaskRequestAccepted             = 52,
        MailboxNotLinked                = 53
    }

    public enum MAPI_ACTION_TYPE : int
    {
        NOTIFIED = 1,   // Message about to be processed
        BACKED_UP = 5,  // Item has been backed up
        RESTORED = 6,   // Item has been restored
        NOT_FOUND = 9,  // If an item could not be found (eg. restore)
    };

}
