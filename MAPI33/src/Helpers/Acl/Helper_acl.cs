namespace MAPI33.Helpers.Acl
{
    using System;
    using MAPI33.Helpers;
    using System.Collections;
    using MAPI33.WellKnownValues;

    /// <summary>
    /// Thrown by MapiAcl when attempting to get details of an Ace that doesn't exist
    /// </summary>
    public sealed class AceNotFoundException : ApplicationException
    {
        internal AceNotFoundException() { }
    }

    /// <summary>
    /// Encapsulates details of an access control entry as compatible with the
    ///  representation within Exchange public folders.
    /// </summary>
    [Serializable]
    public sealed class MapiAce
    {
        private string _UserDn;
        private PR_MEMBER_RIGHTS _Rights;

        internal MapiAce(string _UserDn, PR_MEMBER_RIGHTS _Rights)
        {
            this._UserDn = _UserDn;
            this._Rights = _Rights;
        }

        /// <summary>
        /// The LegacyExchangeDn of the user subject to this Ace
        /// </summary>
        public string UserDn
        {
            get
            {
                return _UserDn;
            }
        }
        
        /// <summary>
        /// The access rights assigned by this Ace
        /// </summary>
        public PR_MEMBER_RIGHTS Rights
        {
            get
            {
                return _Rights;
            }
            set
            {
                _Rights = value;
            }
        }
    }

    /// <summary>
    /// Encapsulates details of an access control list on an Exchange public folder.
    /// </summary>
    [Serializable]
    public sealed partial class MapiAcl : IEnumerable
    {
        private Hashtable aces;

        /// <summary>
        /// The permissions to be applied to the default user of an Exchange public folder.
        /// </summary>
        public PR_MEMBER_RIGHTS Default;

        /// <summary>
        /// The permissions to be applied to an unnamed client of an Exchange public folder.
        /// </summary>
        public PR_MEMBER_RIGHTS Anonymous;

        /// <summary>
        /// Initializes a new empty Mapi Access Control List
        /// </summary>
        public MapiAcl()
        {
            Default = PR_MEMBER_RIGHTS.RightsNone;
            Anonymous = PR_MEMBER_RIGHTS.RightsNone;
            aces = new Hashtable();
            if (aces == null) throw new OutOfMemoryException();
        }

        /// <summary>
        /// Clears the Mapi Access Control List of all entries - including the default and unnamed entries
        /// </summary>
        public void Clear()
        {
            //clear the default and unnamed first
            Default = PR_MEMBER_RIGHTS.RightsNone;
            Anonymous = PR_MEMBER_RIGHTS.RightsNone;
            aces.Clear();
        }
    }
}
