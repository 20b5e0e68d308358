// Binding layer of MAPI33: constructors and text forms of the property value classes, and their native form.
using System;
using System.Linq;
using __MAPI33__INTERNALS__;

namespace MAPI33.MapiTypes
{
    public abstract partial class Value
    {
        /// <summary>
        /// The base version writes only the tag into the native struct and ignores
        /// LastAllocatedBuffer. A subclass can override it to fill in the value as well.
        /// </summary>
        internal virtual unsafe void ToNative(_SPropValue* value, void* LastAllocatedBuffer) { value->ulPropTag = (uint)PropTag; }
        /// <summary>
        /// Uses reflection to find a public instance field named "Value" on the runtime type and
        /// returns it boxed. If a type has no such field, GetField returns null and the GetValue
        /// call throws.
        /// </summary>
        internal object Get() { return GetType().GetField("Value").GetValue(this); }
        /// <summary>
        /// Joins each element's ToString with semicolons, with no trailing separator. For example,
        /// an int array {1, 2, 3} gives "1;2;3".
        /// </summary>
        internal static string Join(System.Collections.IEnumerable v) { return string.Join(";", v.Cast<object>()); }
    }
    public partial class MapiUnspecified { public MapiUnspecified() : base(Tags.PT_UNSPECIFIED) { } public override string ToString() { return ""; } }
    public partial class MapiNull { public MapiNull() : base(Tags.PT_NULL) { } public override string ToString() { return ""; } }
    public partial class MapiInt16 { public MapiInt16(Tags t, short v) : base(t) { Value = v; } }
    public partial class MapiInt32 { public MapiInt32(Tags t, int v) : base(t) { Value = v; } }
    public partial class MapiSingle { public MapiSingle(Tags t, float v) : base(t) { Value = v; } }
    public partial class MapiDouble { public MapiDouble(Tags t, double v) : base(t) { Value = v; } }
    public partial class MapiCurrency { public MapiCurrency(Tags t, System.Runtime.InteropServices.CurrencyWrapper v) : base(t) { Value = v; } }
    public partial class MapiAppTime { public MapiAppTime(Tags t, DateTime v) : base(t) { Value = v; } }
    public partial class MapiError { public MapiError(Tags t, Error v) : base(t) { Value = v; } }
    public partial class MapiBoolean { public MapiBoolean(Tags t, bool v) : base(t) { Value = v; } }
    public partial class MapiObject { public MapiObject(Tags t, int v) : base(t) { Value = v; } }
    public partial class MapiInt64 { public MapiInt64(Tags t, long v) : base(t) { Value = v; } }
    public partial class MapiString { public MapiString(Tags t, string v) : base(t) { Value = v; } }
    public partial class MapiUnicode { public MapiUnicode(Tags t, string v) : base(t) { Value = v; } }
    public partial class MapiSysTime { public MapiSysTime(Tags t, DateTime v) : base(t) { Value = v; } }
    public partial class MapiGuid { public MapiGuid(Tags t, Guid v) : base(t) { Value = v; } }
    public partial class MapiBinary
    {
        /// <summary>
        /// Keeps a reference to the caller's array without copying it, unlike ENTRYID.Create, so
        /// later writes to that array show through.
        /// </summary>
        public MapiBinary(Tags t, byte[] v) : base(t) { Value = v; }
        /// <summary>
        /// Stores the entry id's own byte array, so the two share storage. The id's Flag is not
        /// carried over.
        /// </summary>
        public MapiBinary(Tags t, ENTRYID v) : base(t) { Value = v.ab; }
        /// <summary>
        /// Keeps the dashes, so bytes 0x0A 0xFF print as "0A-FF". ENTRYID.ToString prints the same
        /// bytes as "0AFF".
        /// </summary>
        public override string ToString() { return BitConverter.ToString(Value); }
    }
    public partial class MapiFileEa { public MapiFileEa(Tags t, byte[] v) : base(t) { Value = v; } public override string ToString() { return BitConverter.ToString(Value); } }
    /// <summary>
    /// A complete, non-partial class that declares its own public field named Value, which is the
    /// field Get looks up by name.
    /// </summary>
    [Serializable]
    public class MapiFileHandle : Value { public int Value; public MapiFileHandle(Tags t, int v) : base(t) { Value = v; } public override string ToString() { return Value.ToString(); } }
    public partial class MapiRestriction { public MapiRestriction(Tags t, MapiRestrictions.Restriction v) : base(t) { Value = v; } public override string ToString() { return Value.ToString(); } }
    public partial class MapiActions { public MapiActions(Tags t, MapiRuleActions.Actions v) : base(t) { Value = v; } public override string ToString() { return Value.ToString(); } }
    public partial class MapiInt16Array { public MapiInt16Array(Tags t, short[] v) : base(t) { Value = v; } public override string ToString() { return Join(Value); } }
    public partial class MapiInt32Array { public MapiInt32Array(Tags t, int[] v) : base(t) { Value = v; } public override string ToString() { return Join(Value); } }
    public partial class MapiSingleArray { public MapiSingleArray(Tags t, float[] v) : base(t) { Value = v; } public override string ToString() { return Join(Value); } }
    public partial class MapiDoubleArray { public MapiDoubleArray(Tags t, double[] v) : base(t) { Value = v; } public override string ToString() { return Join(Value); } }
    public partial class MapiBinaryArray { public MapiBinaryArray(Tags t, Array[] v) : base(t) { Value = v; } public override string ToString() { return Join(Value); } }
    public partial class MapiStringArray { public MapiStringArray(Tags t, string[] v) : base(t) { Value = v; } public override string ToString() { return Join(Value); } }
    public partial class MapiUnicodeArray { public MapiUnicodeArray(Tags t, string[] v) : base(t) { Value = v; } public override string ToString() { return Join(Value); } }
    public partial class MapiGuidArray { public MapiGuidArray(Tags t, Guid[] v) : base(t) { Value = v; } public override string ToString() { return Join(Value); } }
    public partial class MapiInt64Array { public MapiInt64Array(Tags t, long[] v) : base(t) { Value = v; } public override string ToString() { return Join(Value); } }
}
