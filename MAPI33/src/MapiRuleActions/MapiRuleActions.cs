/*
 * Managed forms of rule actions, plus the action list that converts them into native MAPI
 * structures. Tag, Delete and MarkAsRead are read from a native action record through the Action
 * base and written back by ToNative, which lets the base fill the record first and then sets the
 * action type code; Tag also carries a property value. Actions holds a version and an array; its
 * ToNative allocates one native block for all entries, chained to the caller's buffer, and has
 * each action fill its own slot.
 */
namespace MAPI33.MapiRuleActions
{
	using System;

	using MAPI33.MapiErrors;
	using MAPI33.MapiStructures;
	using MAPI33.MapiAllocators;
	using MAPI33.MapiRestrictions;
	using MAPI33.MapiActions;
	using __MAPI33__INTERNALS__;

    [Serializable]
    public class Tag : Action
    {
        public MAPI33.MapiTypes.Value Value;

        internal unsafe Tag(_action* lpAction) : base(lpAction)
        {    
            // The value is converted from the props field of the same native record.
            Value = Module1.ValueFromNative(&((*lpAction).props));
        }

        internal override unsafe void ToNative(_action* Action, void* LastAllocatedBuffer)
        {
            base.ToNative(Action, LastAllocatedBuffer);
            // Setting actType after the base call makes OP_TAG the code left in the record.
            Action->actType = ActionTypes.OP_TAG;
            // A null Value leaves props as the base call left it.
            if (Value!=null) Value.ToNative(&(Action->props), LastAllocatedBuffer);
        }
   }

    [Serializable]
    public class Delete : Action
    {
        internal unsafe Delete(_action* lpAction) : base(lpAction) { }

        internal override unsafe void ToNative(_action* Action, void* LastAllocatedBuffer)
        {
            base.ToNative(Action, LastAllocatedBuffer);
            Action->actType = ActionTypes.OP_DELETE;
        }
   }

    [Serializable]
    public class MarkAsRead : Action
    {
        internal unsafe MarkAsRead(_action* lpAction) : base(lpAction) { }

        internal override unsafe void ToNative(_action* Action, void* LastAllocatedBuffer)
        {
            base.ToNative(Action, LastAllocatedBuffer);
            Action->actType = ActionTypes.OP_MARK_AS_READ;
        }
   }




    [Serializable]
    public class Actions
    {
        public VERSIONS Version;

        public enum VERSIONS : uint
        {
            RulesVersion = 1
        };

        public Action[] Action;

        public Actions(uint Count)
        {
            Version = VERSIONS.RulesVersion;
            // The array starts with Count null slots; every slot must be filled before ToNative,
            // which calls a method on each element.
            Action = new Action[Count];
        }

        internal virtual unsafe void ToNative(_actions* Actions, void* LastAllocatedBuffer)
        {
            Actions->ulVersion = (uint)Version;
            Actions->cActions = (uint)Action.Length;
            Actions->lpAction = null;
            // The block is Count times 48 bytes, so 3 actions need 144. MAPIAllocateMore ties it
            // to LastAllocatedBuffer, so freeing that parent frees this block too.
            Module1.MAPIAllocateMore(Actions->cActions * 48, LastAllocatedBuffer, (void**)&(Actions->lpAction));
            // The pointer was nulled just before the call, so a null here means the allocation
            // failed.
            if (Actions->lpAction == null) throw new OutOfMemoryException();
            unsafe
            {
                // lpAction+i advances by whole native records, so action i writes into slot i of
                // the block.
                for (uint i=0; i<Actions->cActions; i++)
                    Action[i].ToNative(Actions->lpAction+i, LastAllocatedBuffer);
            }
        }
    }
}
