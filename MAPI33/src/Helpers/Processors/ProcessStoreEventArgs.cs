/*
 * Carries the data for a per-store processing event: the entry id and row data go to the base
 * class, while the owning session and the store-open flags travel as public fields.
 */
using System;
using System.Windows.Forms;

using MAPI33.Processors;
using MAPI33.MapiTypes;
using MAPI33.WellKnownValues;
using MAPI33.WellKnownGuids;

using __MAPI33__INTERNALS__;

namespace MAPI33.Helpers.Processors
{
  [Serializable]
  public class ProcessStoreEventArgs : ProcessObjectEventArgs
  {
    public IMAPISession Parent;
    public MAPISession.FLAGS Flags;
    internal ProcessStoreEventArgs (IMAPISession parent, Value id, Value[,] rows, MAPISession.FLAGS flags)
      : base(id, rows)
    {
       Parent = parent;
       Flags = flags;
    }
  }
}
