/*
 * Attributes that steer reflection-based storage. MemberStorageAttribute decides whether a field,
 * property or event is stored, under which sub-path, with which security key and whether the
 * serializer may create it. ElementStorageAttribute chooses an element name and type name. The
 * static helpers read the attribute declared on the member and fall back to fixed defaults when it
 * is absent, so callers never check for the attribute themselves. Element lookups also consult the
 * member's declared type, so a class-level attribute reaches every member of that type.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using GarneVio.Reflection.Facade;

namespace GarneVio.Reflection.Serialization
{
    /// <summary>
    /// Storage attribute for filtering the field or property and how will it be storaged
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event, AllowMultiple = false)]
    public class MemberStorageAttribute : Attribute
    {
        #region Fields
        /// <summary>
        /// Defaults to true, so a member tagged only to set a path still gets stored; only the
        /// constructors taking a bool can clear it.
        /// </summary>
        public readonly bool Storable = true;
		/// <summary>
		/// Null unless a path constructor supplies one; a null or empty path makes the sub-path
		/// helpers fall back to an empty path or the member name.
		/// </summary>
		public readonly string Path;
        #endregion

        #region Properties

        public string SecurityKey    //For environments that don't have full access to the system
        {
            get;
            set;
        }

        public bool CanCreate  // Allows the serializer to create an instance of this property.
        {
            get;
            set;
        }

        #endregion
        
        public MemberStorageAttribute()
        {
            this.CanCreate = false;
            this.SecurityKey = null;
        }

        public MemberStorageAttribute(bool storable)
        {
            this.CanCreate = false;
            this.SecurityKey = null;
            this.Storable = storable;
        }

        public MemberStorageAttribute(string path)
        {
            this.CanCreate = false;
            this.SecurityKey = null;
            this.Path = path;
        }

        public MemberStorageAttribute(string path, bool storable) : this(path)
        {
            this.Storable = storable;
        }

        /// <summary>
        /// Returns the first matching attribute found with inherit set to false, or null when there
        /// is none.
        /// </summary>
        public static MemberStorageAttribute GetMemberStorageAttribute(MemberInfo member)
        {
            var xAttributes = member.GetCustomAttributes(typeof(MemberStorageAttribute), false);
            if (xAttributes.Length > 0)
                return xAttributes[0] as MemberStorageAttribute;

            return null;
        }

        public static bool IsMemberStorable(MemberInfo member)
        {
            var xAttribute = GetMemberStorageAttribute(member);
            if (xAttribute != null)
                return xAttribute.Storable;

            // An explicit MemberStorage(false) is therefore the only way to exclude a member.
            return true;     //Default behavoir, if no attribute is declared member must be stored
        }

        public static string GetMemberSecurityKey(MemberInfo member)
        {
            var xAttribute = GetMemberStorageAttribute(member);
            if (xAttribute != null)
                return xAttribute.SecurityKey;

            return null;
        }

		/// <summary>
		/// Resolves the path below the owner's key where a field is stored. An explicit Path wins;
		/// otherwise inline members share the owner's key through an empty path, and other fields
		/// get a child named after the field. For example, a non-inline field Width with no Path
		/// yields "Width".
		/// </summary>
		public static string GetFieldStorageSubPath(object instance, FieldInfo field)
		{
			MemberStorageAttribute xStorage = GetMemberStorageAttribute(field);
			string xResult = string.Empty;
			if (xStorage != null)
				xResult = xStorage.Path;

			if (string.IsNullOrEmpty(xResult))
			{
				bool xInline = SerializationStrategies.IsInlineMember(field);
				xResult = xInline ? string.Empty : field.Name;
			}

			return xResult;
		}

		/// <summary>
		/// Same resolution as for fields: explicit Path, else empty for inline properties, else the
		/// property name.
		/// </summary>
		public static string GetPropertyStorageSubPath(object instance, PropertyInfo property)
		{
			MemberStorageAttribute xStorage = GetMemberStorageAttribute(property);
			string xResult = string.Empty;
			if (xStorage != null)
				xResult = xStorage.Path;

			if (string.IsNullOrEmpty(xResult))
			{
				bool xInline = SerializationStrategies.IsInlineMember(property);
				xResult = xInline ? string.Empty : property.Name;
			}

			return xResult;
		}

        /// <summary>
        /// False when no attribute is present or CanCreate was left at its constructor value.
        /// </summary>
        public static bool CanCreateMemberInstance(MemberInfo member)
        {
            var xAttribute = GetMemberStorageAttribute(member);
            if (xAttribute != null)
                return xAttribute.CanCreate;

            return false;
        }
    }

    /// <summary>
    /// Storage attribuet for determining the XML element name the element will be using.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class ElementStorageAttribute : Attribute
    {
        #region Fields
        /// <summary>
        /// ElementPath names the element; FullTypeName, when set, replaces the type name that
        /// GetElementType would derive.
        /// </summary>
        public readonly string ElementPath;
        public readonly string FullTypeName;
        #endregion
        
        public ElementStorageAttribute(string elementPath) : this(elementPath, null)
        {
        }

        public ElementStorageAttribute(string elementPath, string fullTypeName)
        {
            this.ElementPath = elementPath;
            this.FullTypeName = fullTypeName;
        }

        /// <summary>
        /// Looks on the member first and then on the declared field or property type, so a
        /// class-level attribute applies unless the member carries its own. Other member kinds,
        /// such as events, get no type fallback.
        /// </summary>
        public static ElementStorageAttribute GetElementStorageAttribute(MemberInfo member)
        {
            var xAttributes = member.GetCustomAttributes(typeof(ElementStorageAttribute), false);
            if (xAttributes.Length == 0)
            {
                var xField = member as FieldInfo;
                var xProperty = member as PropertyInfo;
                if (xField != null)
                    xAttributes = xField.FieldType.GetCustomAttributes(typeof(ElementStorageAttribute), false);
                else if (xProperty != null)
                    xAttributes = xProperty.PropertyType.GetCustomAttributes(typeof(ElementStorageAttribute), false);
            }

            if (xAttributes.Length > 0)
                return xAttributes[0] as ElementStorageAttribute;

            return null;
        }

        /// <summary>
        /// Without an explicit ElementPath, array members are named after their element type, and
        /// inline types use the member name instead. For example, a Point[] member named Corners,
        /// where Point is not inline, yields "Point".
        /// </summary>
        public static string GetElementStoragePath(MemberInfo member)
        {
            ElementStorageAttribute xAttribute = GetElementStorageAttribute(member);
            string xResult = xAttribute == null ? null : xAttribute.ElementPath;
            if (string.IsNullOrEmpty(xResult))
            {
                System.Type xMemberType;
                Trace.Assert(Facade.ReflectionUtils.GetMemberType(member, out xMemberType));
                System.Type xListElement = SerializationStrategies.IsArrayType(xMemberType) ? xMemberType.GetElementType() : null;
                System.Type xType = xListElement ?? xMemberType;
                bool xInline = SerializationStrategies.IsInlineType(xType);
                xResult = xInline ? member.Name : xType.Name;
            }

            return xResult;
        }

        /// <summary>
        /// Returns FullTypeName when it is non-empty; otherwise returns the assembly-qualified name
        /// of the member type, or of its element type for arrays.
        /// </summary>
        public static string GetElementType(MemberInfo member)
        {
            ElementStorageAttribute xAttribute = GetElementStorageAttribute(member);
            if (xAttribute != null)
            {
                var xResult = xAttribute.FullTypeName;
                if (!string.IsNullOrEmpty(xResult))
                {
                    return xResult;
                }
            }

            System.Type xMemberType;
            Trace.Assert(Facade.ReflectionUtils.GetMemberType(member, out xMemberType));
            if (!xMemberType.IsArray)
                return xMemberType.AssemblyQualifiedName;

            return xMemberType.GetElementType().AssemblyQualifiedName;
        }
    }
}
