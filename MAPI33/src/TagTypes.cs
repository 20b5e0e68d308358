using System;

namespace MAPI33 
{
	/// <summary>
	/// Defines the types allowed in Mapi's Value struct
	/// </summary>
	/// <remarks>
	/// The datatype within PropertyTags are always 16 bits with the rest of the tag resrved for flags
	/// </remarks>
	[Serializable()]
	[Flags()]
	public enum TagTypes : ushort
	{
		// Masks ( multi valued and Variable sized )
		ModifierInstance	= 0x2000,
		ModifierMultiValue	= 0x1000,

		TypeVirtual			= 0x0105,
		/// <summary>
		/// cb:4, lpb:filelen
		/// </summary>
		TypeFileEA			= 0x104,
		/// <summary>
		/// cb:&lt;sizeof(HANDLE), lpb:handle
		/// </summary>
		TypeFileHandle		= 0x0103,
		/// <summary>
		/// cb:actnsize, lpb:ACTIONref
		/// </summary>
		TypeActions			= 0x00FE,
		/// <summary>
		/// cb:resize, lpb:RESTRICTIONref
		/// </summary>
		TypeRestriction		= 0x00FD,
		/// <summary>
		/// cb: nbytes, cb:  pb: data
		/// </summary>
		TypeBinary			= 0x00102,
		/// <summary>
		/// cb:sizeof(GUID), lpb:guidref
		/// </summary>
		TypeClsId			= 0x0048,
		/// <summary>
		/// DateTime
		/// </summary>
		TypeSysTime			= 0x0040,
		/// <summary>
		/// Unicode Encoding (wstring)
		/// </summary>
		TypeUnicode			= 0x001F,
		/// <summary>
		/// String in current string8 encoding (is a 32/64bit ptr to a string; if multivalued, the type is a pointer to an array of char *s - getprops() FreeBuffer sems to assume so, anyway)
		/// </summary>
		TypeString8			= 0x001E,
		TypeInt64			= 0x0014,
		/// <summary>
		/// IUnknown - reserved for use by MAPI
		/// </summary>
		TypeObject			= 0x000D,
		/// <summary>
		/// true (1) or false (0)
		/// </summary>
		TypeBoolean			= 0x000B,
		/// <summary>
		/// Unsigned (32bit) scode value
		/// </summary>
		TypeError			= 0x000A,
		/// <summary>
		/// DateTime 
		/// </summary>
		TypeAppTime			= 0x0007,
		TypeCurrency		= 0x0006,
		TypeDouble			= 0x0005,
		TypeFloat			= 0x0004,
		TypeInt32			= 0x0003,
		TypeInt16			= 0x0002,
		/// <summary>
		/// NULL property
		/// </summary>
		TypeNull			= 0x0001,
		/// <summary>
		/// MAPI  reserved type: unspecified
		/// </summary>
		TypeUnspecified		= 0x0000
	}
}
