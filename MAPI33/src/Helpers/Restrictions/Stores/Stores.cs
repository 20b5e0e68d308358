/*
 * Provides store-selection filters that convert implicitly into MAPI restrictions, so a store kind
 * can be passed wherever a Restriction is expected. Public, Private, Personal and Delegate each
 * compare PR_MDB_PROVIDER for equality against a provider GUID given as binary. Default instead
 * matches stores whose PR_DEFAULT_STORE is true. Personal and Delegate can narrow the match with
 * an extra string; when it is set, the provider test is ANDed with a substring test on the store's
 * PR_ENTRYID.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;

using MAPI33;
using MAPI33.MapiRestrictions;
using MAPI33.WellKnownValues;
using MAPI33.WellKnownGuids;

namespace MAPI33.Helpers.Restrictions.Stores
{
  [Serializable]
  public class Public
  {
    /// <summary>
    /// The argument is not read, so every Public instance converts to the same equality test.
    /// </summary>
    public static implicit operator Restriction ( Public restriction )
    {
      return new Compare ( Tags.PR_MDB_PROVIDER,
                           Compare.TYPES.Equal,
                           new MapiTypes.MapiBinary ( Tags.PR_MDB_PROVIDER,
                                                      PR_MDB_PROVIDER.PublicGuid ) );
    }
  }
  [Serializable]
  public class Private
  {
    /// <summary>
    /// Same shape as Public, differing only in the provider GUID compared.
    /// </summary>
    public static implicit operator Restriction ( Private restriction )
    {
      return new Compare ( Tags.PR_MDB_PROVIDER,
                           Compare.TYPES.Equal,
                           new MapiTypes.MapiBinary ( Tags.PR_MDB_PROVIDER,
                                                      PR_MDB_PROVIDER.PrimaryUserGuid ) );
    }
  }
  [Serializable]
  public class Personal
  {
    string FilePath;
    public Personal ( string FilePath )
    {
      this.FilePath = FilePath;
    }
    public Personal ()
    {
      this.FilePath = null;
    }
    public static implicit operator Restriction ( Personal restriction )
    {
      Restriction com = new Compare ( Tags.PR_MDB_PROVIDER,
                                      Compare.TYPES.Equal,
                                      new MapiTypes.MapiBinary ( Tags.PR_MDB_PROVIDER,
                                                                 PR_MDB_PROVIDER.PersonalGuid ) );
      // With no path the result is the plain provider comparison, which is exactly what the
      // parameterless constructor produces.
      if ( restriction.FilePath == null ) return com;

      // The path is encoded with Encoding.Default, and those bytes must appear as one contiguous
      // run inside the entry id for a store to match.
      return new And ( new Restriction[] { com,
                                   new Content ( Content.TYPES.Substring,
                                                 Tags.PR_ENTRYID,
                                                 new MapiTypes.MapiBinary ( Tags.PR_ENTRYID,
                                                                            Encoding.Default.GetBytes ( restriction.FilePath ) ) ) } );
    }
  }
  [Serializable]
  public class Delegate
  {
    string MailboxDn;
    public Delegate ( string MailboxDn )
    {
      this.MailboxDn = MailboxDn;
    }
    public Delegate ()
    {
      this.MailboxDn = null;
    }
    public static implicit operator Restriction ( Delegate restriction )
    {
      Restriction com = new Compare ( Tags.PR_MDB_PROVIDER,
                                      Compare.TYPES.Equal,
                                      new MapiTypes.MapiBinary ( Tags.PR_MDB_PROVIDER,
                                                                 PR_MDB_PROVIDER.DelegateGuid ) );
      // Same rule as Personal, but keyed on the mailbox DN: null gives the bare provider test,
      // otherwise its Encoding.Default bytes must occur within PR_ENTRYID.
      if ( restriction.MailboxDn == null ) return com;

      return new And ( new Restriction[] { com,
                                   new Content ( Content.TYPES.Substring,
                                                 Tags.PR_ENTRYID,
                                                 new MapiTypes.MapiBinary ( Tags.PR_ENTRYID,
                                                                            Encoding.Default.GetBytes ( restriction.MailboxDn ) ) ) } );
    }
  }
  public class Default
  {
    public static implicit operator Restriction ( Default restriction )
    {
      // Default has no state and, unlike the other filters here, is not marked Serializable.
      return new Compare ( Tags.PR_DEFAULT_STORE,
                           Compare.TYPES.Equal,
                           new MapiTypes.MapiBoolean ( Tags.PR_DEFAULT_STORE,
                                                       true ) );
    }
  }
}
