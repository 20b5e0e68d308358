/*
 * Resolves the entry identifier of a well-known folder in a message store. Each public method
 * passes the store, one property tag and an index to one of three helpers, GetFromInbox,
 * GetFromMdb or GetFromRoot, and returns that helper's ENTRYID unchanged. The helper and tag are
 * fixed per folder, so two folders with the same tag and helper are told apart only by the index.
 * The index is 0 everywhere except for the five folders that share PR_ADDITIONAL_REN_ENTRYIDS,
 * which use 0 to 4.
 */
using System;

using MAPI33;

using __MAPI33__INTERNALS__;







namespace MAPI33.Helpers.EntryIds
{
    public abstract partial class Folders
    {
        /// <summary>
        /// Bit flags that combine with |. For example, ForceCreate | FullIpmTree gives 0x0003, and
        /// Default sets neither bit, so testing it with &amp; always yields zero.
        /// </summary>
        [FlagsAttribute()]
        public enum FLAGS : uint
        {
            FullIpmTree = 0x0002,
            ForceCreate = 0x0001,


            Default     = 0x0000 // this is 0
        }


        /// <summary>
        /// Calendar, Contacts, Journal, Notes, Tasks and Drafts each send their own PR_IPM_* tag to
        /// GetFromInbox with index 0, so this group resolves through a different helper than Outbox
        /// or SentMail further down.
        /// </summary>
        public static ENTRYID Calendar(IMsgStore mdb)
        {
            return GetFromInbox(mdb, Tags.PR_IPM_APPOINTMENT_ENTRYID, 0);
        }
        public static ENTRYID Contacts (IMsgStore mdb)
        {
            return GetFromInbox(mdb, Tags.PR_IPM_CONTACT_ENTRYID, 0);
        }
        public static ENTRYID Journal (IMsgStore mdb)
        {
            return GetFromInbox(mdb, Tags.PR_IPM_JOURNAL_ENTRYID, 0);
        }
        public static ENTRYID Notes (IMsgStore mdb)
        {
            return GetFromInbox(mdb, Tags.PR_IPM_NOTE_ENTRYID, 0);
        }
        public static ENTRYID Tasks (IMsgStore mdb)
        {
            return GetFromInbox(mdb, Tags.PR_IPM_TASK_ENTRYID, 0);
        }
        public static ENTRYID Drafts (IMsgStore mdb)
        {
            return GetFromInbox(mdb, Tags.PR_IPM_DRAFTS_ENTRYID, 0);
        }
        public static ENTRYID JunkMail (IMsgStore mdb)
        {
            // JunkMail reads the same tag as Conflicts, SyncIssues, LocalFailures and
            // ServerFailures, and only index 4 separates it from them. Reusing an index already
            // taken in 0 to 3 would make two methods return the same identifier.
            return GetFromInbox(mdb, Tags.PR_ADDITIONAL_REN_ENTRYIDS, 4);
        }
        public static ENTRYID Favorites (IMsgStore mdb)
        {
            // From here on, most folders go to GetFromMdb with index 0, mixing PR_* tags and ptag*
            // tags. The exceptions are the two reminder folders, AddrBook and the indexed group at
            // the end.
            return GetFromMdb(mdb, Tags.ptagIPMShortcutsFolder, 0);
        }
        public static ENTRYID Outbox (IMsgStore mdb)
        {
            return GetFromMdb(mdb, Tags.PR_IPM_OUTBOX_ENTRYID, 0);
        }
        public static ENTRYID PublicFolders (IMsgStore mdb)
        {
            return GetFromMdb(mdb, Tags.PR_IPM_PUBLIC_FOLDERS_ENTRYID, 0);
        }
        public static ENTRYID NewsGroup (IMsgStore mdb)
        {
            return GetFromMdb(mdb, Tags.ptagNewsgroupRootFolder, 0);
        }
        public static ENTRYID SentMail (IMsgStore mdb)
        {
            return GetFromMdb(mdb, Tags.PR_IPM_SENTMAIL_ENTRYID, 0);
        }
        public static ENTRYID IpmSubtree (IMsgStore mdb)
        {
            return GetFromMdb(mdb, Tags.PR_IPM_SUBTREE_ENTRYID, 0);
        }
        public static ENTRYID DeletedItems (IMsgStore mdb)
        {
            return GetFromMdb(mdb, Tags.PR_IPM_WASTEBASKET_ENTRYID, 0);
        }
        /// <summary>
        /// ReminderOnline resolves through GetFromInbox, while ReminderOffline resolves through
        /// GetFromRoot. The two reminder identifiers therefore come from different helpers even
        /// though their tags are related by name.
        /// </summary>
        public static ENTRYID ReminderOnline (IMsgStore mdb)
        {
            return GetFromInbox(mdb, Tags.PR_REM_ONLINE_ENTRYID, 0);
        }
        public static ENTRYID ReminderOffline (IMsgStore mdb)
        {
            return GetFromRoot(mdb, Tags.PR_REM_OFFLINE_ENTRYID, 0);
        }
        public static ENTRYID CommonViews (IMsgStore mdb)
        {
            return GetFromMdb(mdb, Tags.PR_COMMON_VIEWS_ENTRYID, 0);
        }
        public static ENTRYID Views (IMsgStore mdb)
        {
            return GetFromMdb(mdb, Tags.PR_VIEWS_ENTRYID, 0);
        }
        public static ENTRYID Finder (IMsgStore mdb)
        {
            return GetFromMdb(mdb, Tags.PR_FINDER_ENTRYID, 0);
        }
        public static ENTRYID FreeBusyForLocalSite (IMsgStore mdb)
        {
            return GetFromMdb(mdb, Tags.ptagLocalSiteFreeBusyFolder, 0);
        }
        public static ENTRYID SchedulePlusFreeBusy (IMsgStore mdb)
        {
            return GetFromMdb(mdb, Tags.PR_SPLUS_FREE_BUSY_ENTRYID, 0);
        }
        public static ENTRYID NonIpmSubtree (IMsgStore mdb)
        {
            return GetFromMdb(mdb, Tags.ptagNonIPMSubtreeFolder, 0);
        }
        public static ENTRYID Schedule (IMsgStore mdb)
        {
            return GetFromMdb(mdb, Tags.PR_SCHEDULE_FOLDER_ENTRYID, 0);
        }
        public static ENTRYID OfflineAddrBook (IMsgStore mdb)
        {
            return GetFromMdb(mdb, Tags.ptagOfflineAddrBookFolder, 0);
        }
        public static ENTRYID AddrBookForLocalSite (IMsgStore mdb)
        {
            return GetFromMdb(mdb, Tags.ptagLocalSiteAddrBookFolder, 0);
        }
        public static ENTRYID AddrBook (IMsgStore mdb)
        {
            // AddrBook and ReminderOffline are the only two methods that call GetFromRoot.
            return GetFromRoot(mdb, Tags.PR_ADDRESS_BOOK_ENTRYID, 0);
        }
        public static ENTRYID DeferredAction (IMsgStore mdb)
        {
            return GetFromMdb(mdb, Tags.ptagIPMDafFolder, 0);
        }
        public static ENTRYID MtsOut (IMsgStore mdb)
        {
            return GetFromMdb(mdb, Tags.ptagMTSOutFolder, 0);
        }
        public static ENTRYID MtsIn (IMsgStore mdb)
        {
            return GetFromMdb(mdb, Tags.ptagMTSInFolder, 0);
        }
        public static ENTRYID Conflicts (IMsgStore mdb)
        {
            // Conflicts takes index 0 of PR_ADDITIONAL_REN_ENTRYIDS. SyncIssues, LocalFailures and
            // ServerFailures follow with 1, 2 and 3, and JunkMail uses 4.
            return GetFromInbox(mdb, Tags.PR_ADDITIONAL_REN_ENTRYIDS, 0);
        }
        public static ENTRYID SyncIssues (IMsgStore mdb)
        {
            return GetFromInbox(mdb, Tags.PR_ADDITIONAL_REN_ENTRYIDS, 1);
        }
        public static ENTRYID LocalFailures (IMsgStore mdb)
        {
            return GetFromInbox(mdb, Tags.PR_ADDITIONAL_REN_ENTRYIDS, 2);
        }
        public static ENTRYID ServerFailures (IMsgStore mdb)
        {
            return GetFromInbox(mdb, Tags.PR_ADDITIONAL_REN_ENTRYIDS, 3);
        }
    }
}
