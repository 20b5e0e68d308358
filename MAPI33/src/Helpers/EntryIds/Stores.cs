/*
 * Finds the entry ID of one message store in a session by building a single equality restriction
 * on a store property and passing it to Get with the session. The default store is matched on
 * PR_DEFAULT_STORE being true; private, public and personal stores are matched on PR_MDB_PROVIDER
 * equal to a fixed provider GUID.
 */
namespace MAPI33.Helpers.EntryIds
{
    using MAPI33.MapiErrors;
    using MAPI33.MapiRestrictions;
    using MAPI33.MapiTags;
    using MAPI33.MapiTypes;
    using MAPI33.WellKnownValues;

    abstract public partial class Stores
    {
        public static ENTRYID Default(IMAPISession session)
        {
            return Get(session, new Compare(Tags.PR_DEFAULT_STORE, Compare.TYPES.Equal, new MapiBoolean(Tags.PR_DEFAULT_STORE, true)));
        }

        public static ENTRYID Private(IMAPISession session)
        {
            // The restriction's tag and its value's tag are the same property, so the comparison
            // is like with like.
            return Get(session, new Compare(Tags.PR_MDB_PROVIDER, Compare.TYPES.Equal, new MapiBinary(Tags.PR_MDB_PROVIDER, PR_MDB_PROVIDER.PrimaryUserGuid)));
        }

        public static ENTRYID Public(IMAPISession session)
        {
            return Get(session, new Compare(Tags.PR_MDB_PROVIDER, Compare.TYPES.Equal, new MapiBinary(Tags.PR_MDB_PROVIDER, PR_MDB_PROVIDER.PublicGuid)));
        }

        public static ENTRYID Personal(IMAPISession session)
        {
            return Get(session, new Compare(Tags.PR_MDB_PROVIDER, Compare.TYPES.Equal, new MapiBinary(Tags.PR_MDB_PROVIDER, PR_MDB_PROVIDER.PersonalGuid)));
        }
    }
}
