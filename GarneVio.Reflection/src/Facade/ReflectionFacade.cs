/*
 * Reads and writes an object's fields and properties by name and moves values between members and
 * WinForms controls. Assigned values pass through ConvertationManager and control transfers go
 * through PopulationManager, using any per-member converter or populator named by
 * MemberReflectableAttribute. Lookup covers the public and non-public instance members returned by
 * Type.GetFields and GetProperties, matched by exact name. The CanReflect methods apply
 * ReflectingMembers flags and the attribute's Reflectable setting, but the get, set, populate and
 * retrieve methods do not call them, so callers check first when the flags matter.
 */
namespace GarneVio.Reflection.Facade
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Reflection;
	using System.Windows.Forms;

	/// <summary>
	/// This class gives the ability to get/set values from/to a given instance
	/// being privileat the developer/designer using attributes in the model
	/// classes.
	/// Atrributes are <c>MemberReflectableAttribute</c> and <c>ClassReflectableAttribute</c>.
	/// A member (Field or Property) marked with the <c>MemberReflectableAttribute</c>
	/// will have its value set/gotten.
	/// A class can has its members reflected bye marking the class with the
	/// <c>ClassReflectableAttribute</c> and set the read/write flags for that
	/// member's categorie (private/public).
	/// </summary>
	public sealed class ReflectionFacade
	{

		private static IList<FieldInfo> QueryFields( Type type)
		{
			return type.GetFields(BindingFlags.Instance|BindingFlags.NonPublic|BindingFlags.Public);
		}

		private static IList<PropertyInfo> QueryProperties( Type type)
		{
			return type.GetProperties(BindingFlags.Instance|BindingFlags.NonPublic|BindingFlags.Public);
		}

		public static FieldInfo GetFieldInfo(object obj, string fieldName)
		{
			FieldInfo fieldInfo = null;
			//
			// all fields as flat list.. 
			// it's the most customized to have this way cause it categorizes
			// membes no matter the classes they come from.
			foreach(FieldInfo aField in QueryFields(obj.GetType()))
			{
				// Name comparison is case-sensitive and the first match wins; a missing name gives
				// null.
				if(aField.Name == fieldName)
				{
					fieldInfo= aField;
					break;
				}
			}
			return fieldInfo;
		}

		private static MemberReflectableAttribute GetMemberReflectableAttribute(MemberInfo member)
		{
			// Returns the first MemberReflectableAttribute found on the member, or null when it
			// has none.
			object[] memberAttributes = member.GetCustomAttributes(typeof(MemberReflectableAttribute), true);
			if (memberAttributes.Length > 0)
			{
				return (MemberReflectableAttribute)memberAttributes[0];
			}
			return null;
		}

		private static bool CanReflectMember(MemberInfo member)
		{
			// Members without the attribute count as reflectable; only an explicit Reflectable of
			// false excludes one.
			bool canReflect = member != null;
			if(canReflect)
			{
				MemberReflectableAttribute attribute= GetMemberReflectableAttribute(member);
				if(attribute != null)
				{
					canReflect= attribute.Reflectable;
				}
			}
			return canReflect; 
		}

		private static GarneVio.Reflection.Convertion.IConverter GetMemberConverter(MemberInfo member)
		{
			GarneVio.Reflection.Convertion.IConverter converter= null;
			if(member != null)
			{
				
				MemberReflectableAttribute attribute= GetMemberReflectableAttribute(member);
				if(attribute != null && attribute.ConverterType != null)
				{
					// A new converter instance is created on every call, using the type's public
					// parameterless constructor.
					converter= Activator.CreateInstance(attribute.ConverterType) as GarneVio.Reflection.Convertion.IConverter;
				}
			}
			return converter; 
		}

		private static GarneVio.Reflection.Convertion.IPopulator GetMemberPopulator(MemberInfo member)
		{
			GarneVio.Reflection.Convertion.IPopulator populator= null;
			if(member != null)
			{
				
				MemberReflectableAttribute attribute= GetMemberReflectableAttribute(member);
				if(attribute != null && attribute.PopulatorType != null)
				{
					// Like GetMemberConverter, this creates a fresh populator per call; null lets
					// PopulationManager choose one by type.
					populator= Activator.CreateInstance(attribute.PopulatorType) as GarneVio.Reflection.Convertion.IPopulator;
				}
			}
			return populator; 
		}

		public static bool CanReflectField(object obj, string fieldName, ReflectingMembers flags)
		{
			FieldInfo fieldInfo= GetFieldInfo(obj, fieldName);
			// Read-only fields are always excluded. Example: a private field passes with flags
			// Fields|Private but fails with Fields|Public alone.
			return fieldInfo != null
				&& (flags & ReflectingMembers.Fields) > 0	
				&& !fieldInfo.IsInitOnly
				&& ((fieldInfo.IsPublic						//if its public
					&& (flags & ReflectingMembers.Public) > 0)	//and can be reflected as public
				|| (!fieldInfo.IsPublic						//else if its private
					&& (flags & ReflectingMembers.Private) >0))	//and can e reflected as private
				&& CanReflectMember(fieldInfo);
		}
		public static PropertyInfo GetPropertyInfo(object obj, string propertyName)
		{
			PropertyInfo propertyInfo= null;
			//
			// all properties as flat list.. it's the most customized to have this way
			// cause it categorizes 
			foreach(PropertyInfo aProperty in QueryProperties(obj.GetType()))
			{
				if(aProperty.Name == propertyName)
				{
					propertyInfo= aProperty;
					break;
				}
			}
			return propertyInfo;
		}

		public static bool CanReflectProperty(object obj, string propertyName, ReflectingMembers flags)
		{
			PropertyInfo propertyInfo= GetPropertyInfo(obj, propertyName);
			bool returnValue= propertyInfo != null
				&& (flags & ReflectingMembers.Properties) > 0
				&& CanReflectMember(propertyInfo);
			if(returnValue)
			{
				// GetAccessors(true) includes non-public get and set methods, so a property with
				// only one accessor is rejected.
				MethodInfo[] accessors = propertyInfo.GetAccessors(true);
				returnValue = accessors.Length > 1; // RO-WO property filtering, it can be considered an unreflectable one
				if(returnValue)
				{
					// Every accessor must be allowed by the flags, so a public getter with a
					// private setter needs both Public and Private set.
					foreach(MethodInfo method in accessors)
					{
						returnValue= 
							(method.IsPublic && (flags & ReflectingMembers.Public) > 0)
							|| (!method.IsPublic && (flags & ReflectingMembers.Private) > 0);
						if(!returnValue) break;
					}
				}
			}
			return returnValue;
		}

		public static void SetPropertyValue(object obj, string propertyName, object value)
		{
			PropertyInfo info= GetPropertyInfo(obj, propertyName);
			if(info != null)
			{
				// The property's current value is passed as the conversion default, so a failed
				// conversion usually writes the old value back, while a null input is written as
				// null.
				object convertedValue= Convertion.ConvertationManager.Convert(
					value, info.PropertyType, GetMemberConverter(info), info.GetValue(obj, null));
				// A converted value of an incompatible type is skipped, and the property keeps its
				// value.
				if(convertedValue == null || info.PropertyType.IsAssignableFrom(convertedValue.GetType()))
				{
					info.SetValue(obj, convertedValue  , null);
				}
			}
		}

		public static object GetPropertyValue(object obj, string propertyName)
		{
			object returnValue= null;
			PropertyInfo info= GetPropertyInfo(obj, propertyName);
			if(info != null)
			{
				returnValue= info.GetValue(obj, null);
			}
			return returnValue;
		}

		public static void SetFieldValue(object obj, string fieldName, object value)
		{
			FieldInfo info= GetFieldInfo(obj, fieldName);
			if(info != null)
			{
				// Same conversion rules as SetPropertyValue, with the field's current value as the
				// default.
				object convertedValue= Convertion.ConvertationManager.Convert(
					value, info.FieldType, GetMemberConverter(info), info.GetValue(obj));
				if(convertedValue== null ||info.FieldType.IsAssignableFrom(convertedValue.GetType()))
				{
					info.SetValue(obj, convertedValue );
				}
			}
		}

		public static object GetFieldValue(object obj, string fieldName)
		{
			object returnValue= null;
			FieldInfo info= GetFieldInfo(obj, fieldName);
			if(info != null)
			{
				returnValue= info.GetValue(obj);
			}
			return returnValue;
		}

		/// <summary>
		/// Lists every instance property the query returns, regardless of flags or attributes.
		/// </summary>
		public static IList<string> GetPropertyNames(object obj)
		{
			IList<string> properties= new List<string>();
			foreach(PropertyInfo info in QueryProperties(obj.GetType()))
			{
				properties.Add(info.Name);
			}
			return properties;
		}

		public static IList<string> GetFieldNames(object obj)
		{
			IList<string> fields= new List<string>();
			foreach(FieldInfo info in QueryFields(obj.GetType()))
			{
				fields.Add(info.Name);
			}
			return fields;
		}

		public static void PopulateProperty(Control control, object obj, string propertyName)
		{
			PropertyInfo propertyInfo= GetPropertyInfo(obj, propertyName);
			if(propertyInfo != null)
			{
				// The declared property type, not the runtime value's type, drives the populator
				// lookup, so a null value still finds a type-specific populator.
				GarneVio.Reflection.Convertion.PopulationManager.Populate(control, 
					propertyInfo.GetValue(obj, null), 
					GetMemberPopulator(propertyInfo), 
					propertyInfo.PropertyType);
			}

		}

		public static void PopulateField(Control control, object obj, string fieldName)
		{
			FieldInfo fieldInfo= GetFieldInfo(obj, fieldName);
			if(fieldInfo != null)
			{
				GarneVio.Reflection.Convertion.PopulationManager.Populate(control, 
					fieldInfo.GetValue(obj), 
					GetMemberPopulator(fieldInfo), 
					fieldInfo.FieldType);
			}
		}

		public static void RetreaveProperty(Control control, object obj, string propertyName)
		{
			PropertyInfo propertyInfo= GetPropertyInfo(obj, propertyName);
			if(propertyInfo != null)
			{
				// The populator's result is assigned without going through ConvertationManager, so
				// it must already match the property type or SetValue throws.
				object value= GarneVio.Reflection.Convertion.PopulationManager.Retreave(control, propertyInfo.PropertyType, GetMemberPopulator(propertyInfo));
				propertyInfo.SetValue(obj, value, null);
			}

		}

		public static void RetreaveField(Control control, object obj, string fieldName)
		{
			FieldInfo fieldInfo= GetFieldInfo(obj, fieldName);
			if(fieldInfo != null)
			{
				// As with RetreaveProperty, the result goes straight into the field without
				// conversion.
				object value= GarneVio.Reflection.Convertion.PopulationManager.Retreave(control, fieldInfo.FieldType, GetMemberPopulator(fieldInfo));
				fieldInfo.SetValue(obj, value);
			}
		}
	}
}
