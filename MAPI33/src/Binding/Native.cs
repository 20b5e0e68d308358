// Native layout of MAPI property values and the MAPI32 memory calls MAPI33's value classes make (stand-in for
// MAPI33's native layer; the stand-in store below works on managed values, so these only keep that code whole).
using System;
using System.Runtime.InteropServices;

namespace __MAPI33__INTERNALS__
{
    internal enum SCode : uint { OK = 0 }
    internal unsafe struct _SBinary { public uint cb; public byte* lpb; }
    internal unsafe struct _SArray { public uint cValues; public void* lpguid; }
    /// <summary>
    /// Explicit layout puts every field at offset 0, so the fields overlay one another like a C
    /// union. Only the member that matches the tag's type is meaningful.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    internal unsafe struct _SPropValue_Value
    {
        [FieldOffset(0)] public short i, b; [FieldOffset(0)] public int l, x; [FieldOffset(0)] public float flt;
        [FieldOffset(0)] public double dbl, at; [FieldOffset(0)] public long cur, li, ft; [FieldOffset(0)] public SCode err;
        [FieldOffset(0)] public Guid* lpguid; [FieldOffset(0)] public sbyte* lpszA; [FieldOffset(0)] public _SBinary bin;
        [FieldOffset(0)] public _SArray MVszA, MVguid;
    }
    /// <summary>
    /// dwAlignPad fills the four bytes after the tag, so Value starts at offset 8.
    /// </summary>
    internal struct _SPropValue { public uint ulPropTag, dwAlignPad; public _SPropValue_Value Value; }
    internal struct _action { public MAPI33.MapiRuleActions.ActionTypes actType; public _SPropValue props; }
    /// <summary>
    /// lpAction points at an array of cActions entries.
    /// </summary>
    internal unsafe struct _actions { public uint ulVersion, cActions; public _action* lpAction; }
}

namespace MAPI33
{
    using __MAPI33__INTERNALS__;

    internal static class Module1
    {
        /// <summary>
        /// Each block comes from AllocHGlobal independently of parent, and nothing in these helpers
        /// frees it.
        /// </summary>
        internal static unsafe void MAPIAllocateMore(uint size, void* parent, void** result) { *result = (void*)Marshal.AllocHGlobal((int)size); }
        /// <summary>
        /// Only the tag is taken from the native value; the data passed on is null, so the union is
        /// never read.
        /// </summary>
        internal static unsafe MapiTypes.Value ValueFromNative(_SPropValue* value) { return MapiTypes.Value.Create((Tags)value->ulPropTag, null); }
        /// <summary>
        /// MAPIUninitialize and CloseIMsgSession return at once.
        /// </summary>
        internal static void MAPIUninitialize() { }
        internal static unsafe void CloseIMsgSession(void* session) { }
        /// <summary>
        /// Fixed code-page mapping: a code page maps to itself, any charset maps to 1252, and
        /// charset or font lookups give 0.
        /// </summary>
        internal static uint WinCpidFromCpid(uint cpid) { return cpid; }
        internal static uint CharsetFromCpid(uint cpid) { return 0; }
        internal static uint CpidFromCharset(uint charset) { return 1252; }
        internal static uint FontIDFromCharset(uint charset) { return 0; }
    }

    namespace MapiRuleActions
    {
        /// <summary>
        /// Members are numbered from 0 in order, OP_MOVE 0 through OP_MARK_AS_READ 10, and go
        /// unchanged into _action.actType.
        /// </summary>
        public enum ActionTypes : uint { OP_MOVE, OP_COPY, OP_REPLY, OP_OOF_REPLY, OP_DEFER_ACTION, OP_BOUNCE, OP_FORWARD, OP_DELEGATE, OP_TAG, OP_DELETE, OP_MARK_AS_READ }

        [Serializable]
        public abstract class Action
        {
            public ActionTypes Type;
            /// <summary>
            /// The base constructor reads only actType from the native action.
            /// </summary>
            internal unsafe Action(_action* lpAction) { Type = lpAction->actType; }
            internal virtual unsafe void ToNative(_action* Action, void* LastAllocatedBuffer) { Action->actType = Type; }
        }
    }
}

namespace MAPI33.EDK
{
    // Message files (.msg docfiles through IMsgOnIStg) are not part of the stand-in: these report NoSupport.
    public abstract partial class STORAGE
    {
        /// <summary>
        /// Every out value comes back null or IntPtr.Zero, and a ref Guid stays as passed, so
        /// callers must check the returned Error first.
        /// </summary>
        public static Error StgCreateDocfile(string path, STGM mode, out IStorage storage) { storage = null; return Error.NoSupport; }
        public static Error StgOpenStorage(string path, STGM mode, out IStorage storage) { storage = null; return Error.NoSupport; }
        public static Error OpenStreamOnFile(STGM mode, string path, string prefix, out IStream stream) { stream = null; return Error.NoSupport; }
        public static Error OpenIMsgSession(out IntPtr session) { session = IntPtr.Zero; return Error.NoSupport; }
        public static Error OpenIMsgOnIStg(IntPtr session, IStorage storage, FLAGS flags, out IMessage message) { message = null; return Error.NoSupport; }
        public static Error ReadClassStg(IStorage storage, ref Guid clsid) { return Error.NoSupport; }
        public static Error WriteClassStg(IStorage storage, Guid clsid) { return Error.NoSupport; }
    }
}
