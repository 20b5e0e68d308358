/*
 * Sets up a processor over message stores whose column list always begins with PR_ENTRYID,
 * followed by the caller's tags, and records the flags used when opening each store.
 */
using System;
using System.Windows.Forms;

using MAPI33;
using MAPI33.Processors;
using MAPI33.MapiRestrictions;
using MAPI33.WellKnownValues;
using MAPI33.WellKnownGuids;

using __MAPI33__INTERNALS__;

namespace MAPI33.Helpers.Processors
{
  public class StoresProcessor : Processor
  {
	private MAPISession.FLAGS Flags;
	
    public StoresProcessor (MAPISession.FLAGS Flags, Restriction restriction, Tags[] tags, params Processor[] processors)
      : base (restriction, processors)
    {
      int ntags = tags == null ? 0 : tags.Length;
      this.tags = new Tags[1 + ntags];
      this.tags[0] = Tags.PR_ENTRYID;
      // The increment comes first, so each caller tag moves up one slot: tags[0] lands at index 1,
      // behind PR_ENTRYID, and a null tags argument leaves only the entry id.
      for ( int i=0; i<ntags; )
      {
        ++i;
        this.tags[i] = tags[i - 1];
      }
	  this.Flags = Flags;
    }
	
	public StoresProcessor (Restriction restriction, Tags[] tags, params Processor[] processors)
      : base (restriction, processors)
    {
      int ntags = tags == null ? 0 : tags.Length;
      this.tags = new Tags[1 + ntags];
      this.tags[0] = Tags.PR_ENTRYID;
      for ( int i=0; i<ntags; )
      {
        ++i;
        this.tags[i] = tags[i - 1];
      }
	  // Without explicit flags, stores are opened with this default combination.
	  Flags = MAPISession.FLAGS.MdbOpenMsgNoBlock | MAPISession.FLAGS.MdbNoMail | MAPISession.FLAGS.MdbNoDialog | MAPISession.FLAGS.DeferredErrors | MAPISession.FLAGS.BestAccess;
    }
  }
}
