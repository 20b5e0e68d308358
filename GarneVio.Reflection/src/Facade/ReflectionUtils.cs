/*
 * Helpers that treat a MemberInfo as either a field or a property for reading, writing and getting
 * its type. They also turn ReflectingMembers flags into BindingFlags.
 */
namespace GarneVio.Reflection.Facade
{
	using System;
	using System.Reflection;
	public class ReflectionUtils
	{
		private ReflectionUtils(){}

		public static void GetMemberValue(MemberInfo member, object instance, out object value)
		{
			value= null;
			FieldInfo field = member as FieldInfo;
			PropertyInfo property = member as PropertyInfo;
			// Members that are neither fields nor properties, such as methods, leave value null;
			// the setter ignores them.
			if (field != null)
			{
				value = field.GetValue(instance);
			}
			else if(property != null)
			{
				value= property.GetValue(instance, null);
			}
		}

		public static void SetMemberValue(MemberInfo member, object instance, object value)
		{
			FieldInfo field = member as FieldInfo;
			PropertyInfo property = member as PropertyInfo;
			if (field != null)
			{
				field.SetValue(instance, value) ;
			}
			else if(property != null)
			{
				property.SetValue(instance, value, null);
			}
		}

		public static bool GetMemberType(MemberInfo member, out Type type)
		{
			type= null;
			FieldInfo field = member as FieldInfo;
			PropertyInfo property = member as PropertyInfo;
			if (field != null)
			{
				type = field.FieldType;
			}
			else if(property != null)
			{
				type= property.PropertyType;
			}
			// Returns false when the member is neither a field nor a property.
			return type != null;
		}

		internal static BindingFlags GetBindings(ReflectingMembers reflectionFlags)
		{
			//
			// not react on static members, we cannot access any instance on static members this way
			BindingFlags bindings = BindingFlags.Instance;

			//
			// interpret read/write flags
			if ((reflectionFlags & ReflectingMembers.Public) > 0)
			{
				bindings = bindings | BindingFlags.Public;
			}
			if ((reflectionFlags & ReflectingMembers.Private) > 0)
			{
				bindings = bindings | BindingFlags.NonPublic;
			}
			// Example: Public and Private together give Instance|Public|NonPublic, while neither
			// gives Instance alone, which matches no members in a reflection lookup.
			return bindings;

		}
	}
}
