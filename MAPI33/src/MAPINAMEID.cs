using System;

namespace MAPI33
{
    /// <summary>
    ///   This structure contains an identifier for a named property. A
    ///   named property is a property identified by one or more an abitrary
    ///   characteristics other than a numeric tag.
    /// </summary>
	[Serializable]
    public class MAPINAMEID
    {
        /// <summary>Unique identifier for the GUID usuage space.</summary>
		public Guid guid;
        /// <summary>Type of named property.</summary>
		public TagTypes type;
        /// <summary>Creates and initialises a <see cref="MAPINAMEID">MAPINAMEID</see> with the specified values.</summary>
		public MAPINAMEID(Guid guid, TagTypes type)
		{
			this.guid = guid;
			this.type = type;
		}
        /// <summary>Creates and initialises a <see cref="MAPINAMEID">MAPINAMEID</see> with the specified guid and <see cref="TagTypes.TypeUnspecified">TagTypes.TypeUnspecified</see> for the type.</summary>
		public MAPINAMEID(Guid guid)
		{
			this.guid = guid;
			type = TagTypes.TypeUnspecified;
		}
        /// <summary>Creates and initialises a default <see cref="MAPINAMEID">MAPINAMEID</see> with <see cref="Guid.Empty">Guid.Empty</see> and <see cref="TagTypes.TypeUnspecified">TagTypes.TypeUnspecified</see> values.</summary>
		public MAPINAMEID()
		{
			guid = Guid.Empty;
			type = TagTypes.TypeUnspecified;
		}
    }
    /// <summary>
    ///   This structure contains an identifier for a named property. A
    ///   named property is a property identified by one or more an abitrary
    ///   characteristics other than a numeric tag.
    /// </summary>
	[Serializable]
    public class MAPINAMEIDInt : MAPINAMEID
    {
        /// <summary>Identifies a property of type <see cref="TagTypes.Long">TagTypes.Long</see>.</summary>
		public int id;
    }
    /// <summary>
    ///   This structure contains an identifier for a named property. A
    ///   named property is a property identified by one or more an abitrary
    ///   characteristics other than a numeric tag.
    /// </summary>
	[Serializable]
    public class MAPINAMEIDString : MAPINAMEID
    {
        /// <summary>Identifies a property of type <see cref="TagTypes.UnicodeString">TagTypes.UnicodeString</see>.</summary>
		public string name;
		public MAPINAMEIDString(Guid guid, string name, TagTypes type) : base(guid, type) { this.name = name; }
    }
}
