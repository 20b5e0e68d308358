using System;
using System.Collections;
using System.Runtime.InteropServices;
using __MAPI33__INTERNALS__;
#pragma warning disable 1591
namespace MAPI33.MapiTypes
{
	/// <summary>
	/// This unsealed class defines a pairing of a property tag and a value
	/// for that property tag. Each inheritor class represents a different 
	/// C++ type.
	/// 
	/// Compared to <see cref="_SPropValue"/>, this class omits the
	/// "type" part (the lower 16 bits of the <see cref="PropTag"/> member).
	/// 
	/// In the .NET implementation each inheritor also contains 
	/// a field named Value to contain the value of the property tag.
	/// Each specific type of inheritor deals with a specific C++ type
	/// to avoid the necessity for multi-value properties to deal with
	/// the PT_MV_xxxx flag.
	/// 
	/// C++ property type information is retrieved from the <see cref="Tags"/>
	/// class member <see cref="PropTag"/>. Inheritors are encouraged to test
	/// this against their own type to ensure compliance.
	/// 
	/// All classes have the constructor taking two arguments, the first being
	/// a long representing the PropTag and the other object.
	/// 
	/// All fields are serializeable
	/// </summary>
	[Serializable()]
	public abstract partial class Value
	{
		#region Constructors
		internal Value (Tags Tag)
		{
			PropTag = Tag;
		}
		internal unsafe Value (_SPropValue * value)
		{
			PropTag = (Tags)value->ulPropTag;
		}
		#endregion Constructors

		/// <summary>
		/// Converts to a <see cref="string"/> for presentation.
		/// </summary>
		public abstract override string ToString();
		/// <summary>
		/// The property tag. See win32 definition for <see cref="_SPropValue"/> for more detailed information.
		/// </summary>
		public Tags PropTag;
		
		/// <summary>
		/// Static factory method for creating the correct inheritor value.
		/// 
		/// The supported type of value depends on tag and values supported by the concrete inheritor classes.
		/// 
		/// Fully supported is: PT_SHORT / <see cref="MapiInt16">MapiInt16</see>, PT_LONG / <see cref="MapiInt32">MapiInt32</see>, PT_R4 / <see cref="MapiSingle">MapiSingle</see> (32-bit real), PT_DOUBLE / <see cref="MapiDouble">MapiDouble</see> (64-bit real), PT_CURRENCY / <see cref="MapiCurrency">MapiCurrency</see>, PT_APPTIME / <see cref="MapiAppTime">MapiAppTime</see>, PT_ERROR / <see cref="MapiError">MapiError</see>, PT_BOOLEAN / <see cref="MapiBoolean">MapiBoolean</see>, PT_OBJECT / <see cref="MapiObject">MapiObject</see> (embedded OLE object), PT_I8 / <see cref="MapiInt64">MapiInt64</see> (8-byte signed integer), PT_STRING8 / <see cref="MapiString">MapiString</see>, PT_SYSTIME / <see cref="MapiSysTime">MapiSysTime</see> (FILETIME), PT_CLSID (GUID), PT_BINARY / <see cref="MapiBinary">MapiBinary</see>, PT_SRESTRICTION / <see cref="MapiRestriction">MapiRestriction</see>, PT_ACTIONS / <see cref="MapiActions">MapiActions</see>, PT_UNICODE / <see cref="MapiUnicode">MapiUnicode</see> and their array values,
		/// 
		/// </summary>
		/// <param name="id">Property id</param>
		/// <param name="value">Property value</param>
		/// <returns>Value</returns>
		public static Value Create(MAPINAMEID id, object value)
		{
			return Create((Tags) id.type, value);
		}
		/// <summary>
		/// Static factory method for creating the correct inheritor value.
		/// 
		/// The supported type of value depends on tag and values supported by the concrete inheritor classes.
		/// 
		/// Fully supported is: PT_SHORT / <see cref="MapiInt16">MapiInt16</see>, PT_LONG / <see cref="MapiInt32">MapiInt32</see>, PT_R4 / <see cref="MapiSingle">MapiSingle</see> (32-bit real), PT_DOUBLE / <see cref="MapiDouble">MapiDouble</see> (64-bit real), PT_CURRENCY / <see cref="MapiCurrency">MapiCurrency</see>, PT_APPTIME / <see cref="MapiAppTime">MapiAppTime</see>, PT_ERROR / <see cref="MapiError">MapiError</see>, PT_BOOLEAN / <see cref="MapiBoolean">MapiBoolean</see>, PT_OBJECT / <see cref="MapiObject">MapiObject</see> (embedded OLE object), PT_I8 / <see cref="MapiInt64">MapiInt64</see> (8-byte signed integer), PT_STRING8 / <see cref="MapiString">MapiString</see>, PT_SYSTIME / <see cref="MapiSysTime">MapiSysTime</see> (FILETIME), PT_CLSID (GUID), PT_BINARY / <see cref="MapiBinary">MapiBinary</see>, PT_SRESTRICTION / <see cref="MapiRestriction">MapiRestriction</see>, PT_ACTIONS / <see cref="MapiActions">MapiActions</see>, PT_UNICODE / <see cref="MapiUnicode">MapiUnicode</see> and their array values,
		/// 
		/// Unsupported are: PT_CLSID of structure types, structure vector types
		/// </summary>
		/// <param name="tag">Property tag</param>
		/// <param name="value">Property value</param>
		/// <returns>Value or null if the key is not supported.</returns>
		public static Value Create(Tags tag, object value)
		{
			if(value == null && (tag & Tags.TYPEMASK) != Tags.PT_NULL && (tag & Tags.TYPEMASK) != Tags.PT_UNSPECIFIED) return null;
			switch (tag & Tags.TYPEMASK)
			{
				case Tags.PT_UNSPECIFIED:
				{
					MapiUnspecified unspecified = new MapiUnspecified();
					unspecified.PropTag = tag;
					return unspecified;
				}
				case Tags.PT_NULL:
				{
					MapiNull mapiNull = new MapiNull();
					mapiNull.PropTag = tag;
					return mapiNull;
				}
				case Tags.PT_SHORT:
					return new MapiInt16(tag, (short) value);
				case Tags.PT_LONG:
					return new MapiInt32(tag, (int) value);
				case Tags.PT_FLOAT:
					return new MapiSingle(tag, (float) value);
				case Tags.PT_DOUBLE:
					return new MapiDouble(tag, (double) value);
				case Tags.PT_CURRENCY:
					return new MapiCurrency(tag, (System.Runtime.InteropServices.CurrencyWrapper) value);
				case Tags.PT_APPTIME:
					return new MapiAppTime(tag, (DateTime) value);
				case Tags.PT_ERROR:
					return new MapiError(tag, (Error) ((int) value));
				case Tags.PT_BOOLEAN:
					return new MapiBoolean(tag, (bool) value);
				case Tags.PT_OBJECT:
					return new MapiObject(tag, (int) value);
				case Tags.PT_I8:
					return new MapiInt64(tag, (long) value);
				case Tags.PT_STRING8:
					return new MapiString(tag, (string) value);
				case Tags.PT_UNICODE:
					return new MapiUnicode(tag, (string) value);
				case Tags.PT_SYSTIME:
					return new MapiSysTime(tag, (DateTime) value);
				case Tags.PT_GUID:
					return new MapiGuid(tag, (Guid) value);
				case Tags.PT_BINARY:
				{
					try
					{
						return new MapiBinary(tag, (ENTRYID) value);
					}
					catch (Exception)
					{
						return new MapiBinary(tag, (byte[])value);
					}
				}
				case Tags.PT_FILE_HANDLE:
					return new MapiFileHandle(tag, (int) value);
				case Tags.PT_FILE_EA:
					return new MapiFileEa(tag, (byte[]) value);
				case Tags.PT_MV_BINARY:
					return new MapiBinaryArray(tag, (Array[]) value);
				case Tags.PT_MV_STRING8:
					return new MapiStringArray(tag, (string[]) value);
				case Tags.PT_MV_UNICODE:
					return new MapiUnicodeArray(tag, (string[]) value);
				case Tags.PT_MV_CLSID:
					return new MapiGuidArray(tag, (Guid[]) value);
				case Tags.PT_MV_SHORT:
					return new MapiInt16Array(tag, (short[])value);
				case Tags.PT_MV_LONG:
					return new MapiInt32Array(tag, (int[]) value);
				case Tags.PT_MV_FLOAT:
					return new MapiSingleArray(tag, (float[]) value);
				case Tags.PT_MV_DOUBLE:
					return new MapiDoubleArray(tag, (double[]) value);
				case Tags.PT_MV_I8:
					return new MapiInt64Array(tag, (long[]) value);
				case Tags.PT_RESTRICTION:
					return new MapiRestriction(tag, (MapiRestrictions.Restriction) value);
				case Tags.PT_ACTIONS:
					return new MapiActions(tag, (MapiRuleActions.Actions) value);
				default:
					return null;
			}
		}
		
	}
	
	/// <summary>
	/// <see cref="Value"/> inheritor representing a MAPI PT_UNSPECIFIED type.
	/// </summary>
	/// <remarks>
	///	Used to indicate that the actual Property type is UNSPECIFIED. This is
	///	useful if you need to produce a list of properties but wouldn't really
	///	like to enumerate all possible PT types. Usually appears in the
	///	LPSPropValue array or other property value lists.
	/// Contains no data. Its sometimes used to represent a list of variable-type data
	/// </remarks>
    [Serializable]
	public partial class MapiUnspecified : Value
    {
        internal override unsafe void ToNative(_SPropValue * value, void * LastAllocatedBuffer)
        {
            base.ToNative(value, LastAllocatedBuffer);
        }
    }
	/// <summary>
	/// <see cref="Value"/> inheritor representing a MAPI PT_NULL type.
	/// </summary>
	/// <remarks>	
	///	Flag property value used in NULL terminated property lists. They NEVER
	///	appear in the MAPI setter/getter functions. The <see cref="PropTag">PropTag</see>
	///	field containing the corresponding property tag ID still contains useful
	///	information, of course. Usually appears in the LPSPropValue array or other
	///	property value lists.
	/// Used to indicate the end of a list of properties in an array of property values
	/// </remarks>
    [Serializable]
	public partial class MapiNull : Value
    {
        internal override unsafe void ToNative(_SPropValue * value, void * LastAllocatedBuffer)
        {
            base.ToNative(value, LastAllocatedBuffer);
            value->Value.err = SCode.OK; // It is MapiNull
        }
    }
	/// <summary>
	/// Class <c>MapiInt16</c> represents the int16 equivalent to the VC++ <c>short</c> type.
	/// </summary>
    [Serializable]
	public partial class MapiInt16 : Value
    {
		/// <summary>
		/// the content of this property
		/// </summary>
		public short Value;
        internal override unsafe void ToNative(_SPropValue * value, void * LastAllocatedBuffer)
        {
            base.ToNative(value, LastAllocatedBuffer);
            value->Value.i = this.Value;
        }
        /// <summary>
        /// Converts to a string for presentation.
        /// </summary>
        public override System.String ToString()
        {
            return Value.ToString();
        }
    }
	/// <summary>
	/// Class <c>MapiInt32</c> represents the int32 equivalent to the VC++ <c>long</c> type.
	/// </summary>
    [Serializable]
	public partial class MapiInt32 : Value
    {
		/// <summary>
		/// the content of this property
		/// </summary>
		public int Value;
        internal override unsafe void ToNative(_SPropValue * value, void * LastAllocatedBuffer)
        {
            base.ToNative(value, LastAllocatedBuffer);
            value->Value.l = this.Value;
        }

        /// <summary>
        /// Converts to a string for presentation.
        /// </summary>
        public override System.String ToString()
        {
            return Value.ToString();
        }
    }
	/// <summary>
	/// Class <c>MapiSingle</c> represents the 32-bit real equivalent to the VC++ <c>float</c> type.
	/// </summary>
    [Serializable]
	public partial class MapiSingle : Value
    {
		/// <summary>
		/// the content of this property
		/// </summary>
		public float Value;
        internal override unsafe void ToNative(_SPropValue * value, void * LastAllocatedBuffer)
        {
            base.ToNative(value, LastAllocatedBuffer);
            value->Value.flt = this.Value;
        }

        /// <summary>
        /// Converts to a string for presentation.
        /// </summary>
        public override System.String ToString()
        {
            return Value.ToString();
        }
    }
	/// <summary>
	/// Class <c>MapiDouble</c> represents the 64-bit real equivalent to the VC++ <c>double</c> type.
	/// </summary>
    [Serializable]
	public partial class MapiDouble : Value
    {
		/// <summary>
		/// the content of this property
		/// </summary>
		public double Value;
        internal override unsafe void ToNative(_SPropValue * value, void * LastAllocatedBuffer)
        {
            base.ToNative(value, LastAllocatedBuffer);
            value->Value.dbl = this.Value;
        }
        
        /// <summary>
        /// Converts to a string for presentation.
        /// </summary>
        public override System.String ToString()
        {
            return Value.ToString();
        }
    }
	/// <summary>
	/// Class <c>MapiCurrency</c> represents equivalent to the VC++ <c>currency</c> UNION structure.
	/// It is treated as equivalent to a signed 64-bit integer for storage and retrieval purposes.
	/// </summary>
    [Serializable]
	public partial class MapiCurrency : Value
    {
		/// <summary>
		/// the content of this property
		/// </summary>
		public System.Runtime.InteropServices.CurrencyWrapper Value;
        internal override unsafe void ToNative(_SPropValue * value, void * LastAllocatedBuffer)
        {
            base.ToNative(value, LastAllocatedBuffer);

            decimal v = this.Value.WrappedObject;
            value->Value.cur = decimal.ToOACurrency(v);
        }
        
        /// <summary>
        /// Converts to a string for presentation.
        /// </summary>
        public override System.String ToString()
        {
            decimal c = this.Value.WrappedObject;
            return c.ToString();
        }
    }
	/// <summary>
	/// Class <c>MapiAppTime</c> represents the DATE equivalent of the VC++ <c>DATE</c> definition.
	/// </summary>
    [Serializable]
	public partial class MapiAppTime : Value
    {
		/// <summary>
		/// the content of this property
		/// </summary>
		public System.DateTime Value;
        internal override unsafe void ToNative(_SPropValue * value, void * LastAllocatedBuffer)
        {
            base.ToNative(value, LastAllocatedBuffer);
            value->Value.at = this.Value.ToOADate();
        }
        
        /// <summary>
        /// Converts to a string for presentation.
        /// </summary>
        public override System.String ToString()
        {
            return Value.ToString();
        }
    }
	/// <summary>
	/// Class <c>MapiError</c> represents a 32-bit signed number. 
	/// </summary>
    [Serializable]
	public partial class MapiError : Value
    {
		/// <summary>
		/// the content of this property
		/// </summary>
		public Error Value;
        internal override unsafe void ToNative(_SPropValue * value, void * LastAllocatedBuffer)
        {
            base.ToNative(value, LastAllocatedBuffer);
            value->Value.err = (SCode)Value;
        }
        
        /// <summary>
        /// Converts to a string for presentation.
        /// </summary>
        public override System.String ToString()
        {
            return Value.ToString();
        }
    }
	/// <summary>
	/// Class <c>MapiBoolean</c> represents a 16-bit Boolean (ShortBool) equivalent to the VC++ type <c>BOOL</c>,
	/// but <c>BOOL</c> is an 32-bit signed int.
	/// </summary>
    [Serializable]
	public partial class MapiBoolean : Value
    {
		/// <summary>
		/// the content of this property
		/// </summary>
		public bool Value;
        internal override unsafe void ToNative(_SPropValue * value, void * LastAllocatedBuffer)
        {
            bool cTrue = true;
            base.ToNative(value, LastAllocatedBuffer);
            value->Value.b = (short)(Value == cTrue ? 1 : 0);
        }
        
        /// <summary>
        /// Converts to a string for presentation.
        /// </summary>
        public override System.String ToString()
        {
            return Value.ToString();
        }
    }
	/// <summary>
	/// Class <c>MapiObject</c> represents an embedded OLE object in a property.
	/// A PT_OBJECT is either an embedded message (<c>PR_MESSAGE_ATTACHMENTS</c>)
	/// or a sub-folder (<c>PR_FOLDER_CHILD_ENTRYIDS</c>), and it's used by a
	/// container to get at its contents. All objects support the <see cref="MAPI33.IMAPIProp">IMAPIProp</see>
	/// interface.
	/// </summary>
    [Serializable]
	public partial class MapiObject : Value
    {
		/// <summary>
		/// the content of this property
		/// </summary>
		public int Value;
        internal override unsafe void ToNative(_SPropValue * value, void * LastAllocatedBuffer)
        {
            base.ToNative(value, LastAllocatedBuffer);
            value->Value.x = this.Value;
        }
        
        /// <summary>
        /// Converts to a string for presentation.
        /// </summary>
        public override System.String ToString()
        {
            return Value.ToString();
        }
    }
	/// <summary>
	/// Class <c>MapiInt64</c> represents the (signed) 64-bit equivalent to the VC++ type <c>LARGE_INTEGER</c>.
	/// It is treated as comatibile with an unsigned 64-bit value for storage and retrieval.
	/// </summary>
    [Serializable]
	public partial class MapiInt64 : Value
    {
		/// <summary>
		/// the content of this property
		/// </summary>
		public long Value;
        internal override unsafe void ToNative(_SPropValue * value, void * LastAllocatedBuffer)
        {
            base.ToNative(value, LastAllocatedBuffer);
            value->Value.li = this.Value;
        }
        
        /// <summary>
        /// Converts to a string for presentation.
        /// </summary>
        public override System.String ToString()
        {
            return Value.ToString();
        }
    }
	/// <summary>
	/// Class <c>MapiString</c> represents a writeable build-time
	/// 8-bit string which is formatted in US ASCII.  Can be used to
	/// represent numeric values and system identifier strings as well.
	/// </summary>
    [Serializable]
	public partial class MapiString : Value
    {
		/// <summary>
		/// the content of this property
		/// </summary>
		public string Value;

        /// <summary>
        /// Converts to a string for presentation.
        /// </summary>
        public override System.String ToString()
        {
            return Value.ToString();
        }
    }
	/// <summary>
	/// Class <c>MapiUnicode</c> represents a MAPIUnicode string value, represented in NET as
	/// normal string (string) value. 
	/// </summary>
    [Serializable]
	public partial class MapiUnicode : Value
    {
		/// <summary>
		/// the content of this property
		/// </summary>
		public string Value;

        /// <summary>
        /// Converts to a string for presentation.
        /// </summary>
        public override System.String ToString()
        {
            return Value.ToString();
        }
    }
	/// <summary>
	/// Class <c>MapiSysTime</c> represents a value in 100NS units
	/// compatiable with the absolute dates/times NT file system.
	/// </summary>
    [Serializable]
	public partial class MapiSysTime : Value
    {
		/// <summary>
		/// the content of this property
		/// </summary>
		public System.DateTime Value;
        internal override unsafe void ToNative(_SPropValue * value, void * LastAllocatedBuffer)
        {
            base.ToNative(value, LastAllocatedBuffer);
            value->Value.ft = Value.ToFileTimeUtc();
        }
        
        /// <summary>
        /// Converts to a string for presentation.
        /// </summary>
        public override System.String ToString()
        {
            return Value.ToString();
        }
    }
	/// <summary>
	/// Class <c>MapiGuid</c> represents a fixed length sequence of bytes used to
	/// uniquely identify an entity. Here 128-bit globally unique identifier.
	/// </summary>
    [Serializable]
	public partial class MapiGuid: Value
    {
		/// <summary>
		/// the content of this property
		/// </summary>
		public Guid Value;
        internal override unsafe void ToNative(_SPropValue * value, void * LastAllocatedBuffer)
        {
            base.ToNative(value, LastAllocatedBuffer);
            _SPropValue_Value * Value_ = &value->Value;
            Value_->lpguid = null;

            Module1.MAPIAllocateMore(16, LastAllocatedBuffer, (void**)&Value_->lpguid);
            uint lpguid = (uint)Value_->lpguid;
            if (lpguid == 0)
                throw new OutOfMemoryException();
            IntPtr ptr = new IntPtr(lpguid);
            Marshal.Copy(Value.ToByteArray(), 0, ptr, 16);
        }
        
        /// <summary>
        /// Converts to a string for presentation.
        /// </summary>
        public override System.String ToString()
        {
            return Value.ToString();
        }
    }
	/// <summary>
	/// Class <c>MapiBinary</c> represents a VC++ type <c>Binary</c> structure:
	///        = struct
	///             cb: ULONG
	///             lpb: ^BYTE
	///          end
	/// </summary>
    [Serializable]
	public partial class MapiBinary: Value
    {
		/// <summary>
		/// the content of this property
		/// </summary>
		public byte[] Value;
        internal override unsafe void ToNative(_SPropValue * value, void * LastAllocatedBuffer)
        {
            base.ToNative(value, LastAllocatedBuffer);
            
            _SPropValue_Value * Value_ = &value->Value;
            Value_->bin.lpb = null;
            Module1.MAPIAllocateMore((uint)Value.Length, LastAllocatedBuffer, (void**)&Value_->bin.lpb);
            uint lpb = (uint)Value_->bin.lpb;
            if (lpb == 0)
                throw new OutOfMemoryException();
            value->Value.bin.cb = (uint)Value.Length;
            IntPtr ptr = new IntPtr(lpb);
            byte[] arr = Value;
            Marshal.Copy(arr, 0, ptr, arr.Length);
        }
		/// <summary>
		/// Compares representations
		/// 
		/// Strictly speaking, the right should be the same class, but...
		/// I prefer to cast even possibly incompatible classes.
		/// </summary>
		public static bool operator == (MapiBinary left, MapiBinary right)
		{
			if ((object)left == null)
				return ((object)right == null);
			else if ((object)right == null)
				return false;
			else
				return left == right.Value;
		}
		/// <summary>
		/// Compares representations
		/// 
		/// Strictly speaking, the right should be the same class, but...
		/// I prefer to cast even possibly incompatible classes.
		/// </summary>
		public static bool operator == (MapiBinary left, byte[] right)
		{
			byte[] lv;
			int i, c;
			if ((object)left == null)
				return ((object)right == null);
			else if ((object)right == null)
				return false;
			else
			{
				lv = left.Value;
				c = right.Length;
				if (lv.Length != c)
					return false;
				for (i = 0; i < c; ++i)
					if (lv[i] != right[i])
						return false;
				return true;
			}
		}
		/// <summary>
		/// Compares representations
		/// 
		/// Strictly speaking, the right should be the same class, but...
		/// I prefer to cast even possibly incompatible classes.
		/// </summary>
		public static bool operator != (MapiBinary left, MapiBinary right)
		{
			return !(left == right);
		}
		/// <summary>
		/// Compares representations
		/// 
		/// Strictly speaking, the right should be the same class, but...
		/// I prefer to cast even possibly incompatible classes.
		/// </summary>
		public static bool operator != (MapiBinary left, byte[] right)
		{
			return !(left == right);
		}
    }
	/// <summary>
	/// Class <c>MapiFileEa</c> represents a PT_FILE_EA value held as a sequence of bytes.
	/// </summary>
    [Serializable]
	public partial class MapiFileEa: Value
    {
		/// <summary>
		/// the content of this property
		/// </summary>
		public byte[] Value;
        internal override unsafe void ToNative(_SPropValue * value, void * LastAllocatedBuffer)
        {
            base.ToNative(value, LastAllocatedBuffer);
            _SPropValue_Value * Value_ = &value->Value;
            Value_->bin.lpb = null;
            Module1.MAPIAllocateMore((uint)Value.Length, LastAllocatedBuffer, (void**)&Value_->bin.lpb);
            uint lpb = (uint)Value_->bin.lpb;
            if (lpb == 0)
                throw new OutOfMemoryException();
            value->Value.bin.cb = (uint)Value.Length;
            IntPtr ptr = new IntPtr(lpb);
            byte[] arr = Value;
            Marshal.Copy(arr, 0, ptr, arr.Length);
        }
		/// <summary>
		/// Compares representations
		/// 
		/// Strictly speaking, the right should be the same class, but...
		/// I prefer to cast even possibly incompatible classes.
		/// </summary>
		public static bool operator == (MapiFileEa left, MapiFileEa right)
		{
			if ((object)left == null)
				return ((object)right == null);
			else if ((object)right == null)
				return false;
			else
				return left == right.Value;
		}
		/// <summary>
		/// Compares representations
		/// 
		/// Strictly speaking, the right should be the same class, but...
		/// I prefer to cast even possibly incompatible classes.
		/// </summary>
		public static bool operator == (MapiFileEa left, byte[] right)
		{
			byte[] lv;
			int i, c;
			if ((object)left == null)
				return ((object)right == null);
			else if ((object)right == null)
				return false;
			else
			{
				lv = left.Value;
				c = right.Length;
				if (lv.Length != c)
					return false;
				for (i = 0; i < c; ++i)
					if (lv[i] != right[i])
						return false;
				return true;
			}
		}
		/// <summary>
		/// Compares representations
		/// 
		/// Strictly speaking, the right should be the same class, but...
		/// I prefer to cast even possibly incompatible classes.
		/// </summary>
		public static bool operator != (MapiFileEa left, MapiFileEa right)
		{
			return !(left == right);
		}
		/// <summary>
		/// Compares representations
		/// 
		/// Strictly speaking, the right should be the same class, but...
		/// I prefer to cast even possibly incompatible classes.
		/// </summary>
		public static bool operator != (MapiFileEa left, byte[] right)
		{
			return !(left == right);
		}
    }
	/// <summary>
	/// Value representing a PT_SRestriction
	/// </summary>
    [Serializable]
	public partial class MapiRestriction: Value
    {
        /// <summary>
        /// the content of this property
        /// </summary>
        public MapiRestrictions.Restriction Value;
        internal override unsafe void ToNative(_SPropValue* value, void* LastAllocatedBuffer)
        {
            base.ToNative(value, LastAllocatedBuffer);
            _SPropValue_Value * Value_ = &value->Value;
            Value_->lpszA = null;
            Module1.MAPIAllocateMore(16, LastAllocatedBuffer, (void**)&Value_->lpszA);
            uint lpszA = (uint)Value_->lpszA;
            if (lpszA == 0)
                throw new OutOfMemoryException();
            Value.ToNative(lpszA, LastAllocatedBuffer);
        }
    }
	/// <summary>
	/// Value representing a PT_ACTIONS
	/// </summary>
    [Serializable]
	public partial class MapiActions: Value
    {
        /// <summary>
        /// the content of this property
        /// </summary>
        public MapiRuleActions.Actions Value;
        internal override unsafe void ToNative(_SPropValue* value, void* LastAllocatedBuffer)
        {
            base.ToNative(value, LastAllocatedBuffer);
            _SPropValue_Value * Value_ = &value->Value;
            Value_->lpszA = null;
            Module1.MAPIAllocateMore(12, LastAllocatedBuffer, (void**)&Value_->lpszA);
            uint lpszA = (uint)Value_->lpszA;
            if (lpszA == 0)
                throw new OutOfMemoryException();
            Value.ToNative((_actions*)lpszA, LastAllocatedBuffer);
        }
    }
	/// <summary>
	/// Class <c>MapiInt16Array</c> implements an array of int16 values.
	/// </summary>
    [Serializable]
	public partial class MapiInt16Array : Value, System.Collections.IEnumerable
    {
        /// <summary>
        /// Enumerator
        /// </summary>
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            return Value.GetEnumerator();
        }
		/// <summary>
		/// the content of this property
		/// </summary>
		public short[] Value;
   }
	/// <summary>
	/// Class <c>MapiInt32Array</c> implements an array of int32 values.
	/// </summary>
    [Serializable]
	public partial class MapiInt32Array : Value, System.Collections.IEnumerable
    {
        /// <summary>
        /// Enumerator
        /// </summary>
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            return Value.GetEnumerator();
        }
		/// <summary>
		/// the content of this property
		/// </summary>
		public int[] Value;
   }
	/// <summary>
	/// Class <c>MapiSingleArray</c> implements array of <see cref="MapiSingle">MapiSingle</see> values.
	/// </summary>
    [Serializable]
	public partial class MapiSingleArray : Value, System.Collections.IEnumerable
    {
        /// <summary>
        /// Enumerator
        /// </summary>
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            return Value.GetEnumerator();
        }
		/// <summary>
		/// the content of this property
		/// </summary>
		public float[] Value;
   }
	/// <summary>
	/// Class <c>MapiDoubleArray</c> implements array of <see cref="MapiDouble">MapiDouble</see> values.
	/// </summary>
    [Serializable]
	public partial class MapiDoubleArray : Value, System.Collections.IEnumerable
    {
        /// <summary>
        /// Enumerator
        /// </summary>
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            return Value.GetEnumerator();
        }
		/// <summary>
		/// the content of this property
		/// </summary>
		public double[] Value;
   }
	/// <summary>
	/// Class <c>MapiBinaryArray</c> implements an array of <see cref="MapiBinary">MapiBinary</see> pointers.
	/// </summary>
    [Serializable]
	public partial class MapiBinaryArray : Value, System.Collections.IEnumerable
    {
        /// <summary>
        /// Enumerator
        /// </summary>
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            return Value.GetEnumerator();
        }
		/// <summary>
		/// the content of this property
		/// </summary>
		public System.Array[] Value;
   }
	/// <summary>
	/// Class <c>MapiStringArray</c> implements array of <see cref="MapiString">MapiString</see> strings.
	/// </summary>
    [Serializable]
	public partial class MapiStringArray: Value, System.Collections.IEnumerable
    {
        /// <summary>
        /// Enumerator
        /// </summary>
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            return Value.GetEnumerator();
        }
		/// <summary>
		/// the content of this property
		/// </summary>
		public string[] Value;
   }
	/// <summary>
	/// Class <c>MapiUnicodeArray</c> implements array of <see cref="MapiUnicode">MapiUnicode</see> strings.
	/// </summary>
    [Serializable]
	public partial class MapiUnicodeArray : Value, System.Collections.IEnumerable
    {
        /// <summary>
        /// Enumerator
        /// </summary>
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            return Value.GetEnumerator();
        }
		/// <summary>
		/// the content of this property
		/// </summary>
		public string[] Value;
   }
	/// <summary>
	/// Class <c>MapiGuidArray</c> implements  array of <see cref="MapiGuid">MapiGuid</see> values.
	/// </summary>
    [Serializable]
	public partial class MapiGuidArray : Value, System.Collections.IEnumerable
    {
        internal override unsafe void ToNative(_SPropValue * value, void * LastAllocatedBuffer)
        {
            base.ToNative(value, LastAllocatedBuffer);
            value->Value.MVszA.cValues = (uint)this.Value.Length;
            _SPropValue_Value * Value_ = &value->Value;
            Value_->MVguid.lpguid = null;
            Module1.MAPIAllocateMore((uint)(Value.Length * 16), LastAllocatedBuffer, (void**)&Value_->MVguid.lpguid);
            if (Value_->MVguid.lpguid == null)
                throw new OutOfMemoryException();
            for (uint i = 0; i < value->Value.MVszA.cValues; ++i)
            {
                int offset = (int)i * 16;
                IntPtr ptr = new IntPtr((int)Value_->MVguid.lpguid + offset);
                Marshal.Copy(Value[i].ToByteArray(), 0, ptr, 16);
            }
        }
        /// <summary>
        /// Enumerator
        /// </summary>
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            return Value.GetEnumerator();
        }
		/// <summary>
		/// the content of this property
		/// </summary>
		public System.Guid[] Value;
    }
	/// <summary>
	/// Class <c>MapiInt64Array</c> implements corresponding array of <see cref="MapiInt64">MapiInt64</see> values.
	/// </summary>
    [Serializable]
	public partial class MapiInt64Array : Value, System.Collections.IEnumerable
    {
        /// <summary>
        /// Enumerator
        /// </summary>
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            return Value.GetEnumerator();
        }
		/// <summary>
		/// the content of this property
		/// </summary>
		public long[] Value;
   }
}
