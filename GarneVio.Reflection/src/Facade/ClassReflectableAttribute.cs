namespace GarneVio.Reflection.Facade
{
	using System;
	using System.Reflection;

	public class ClassReflectableAttribute: Attribute
	{

		private ReflectingMembers reflectionFlags;

		public ReflectingMembers ReflectionFlags
		{
			get { return this.reflectionFlags; }
			set { this.reflectionFlags = value; }
		}

		public BindingFlags Bindings
		{
			get
			{
				return ReflectionUtils.GetBindings(ReflectionFlags);
			}
		}

		public ClassReflectableAttribute(ReflectingMembers reflectionFlags)
		{
			this.reflectionFlags = reflectionFlags;
		}


		/// <summary>
		/// return <code>null</code> if the instance has no
		/// ClassReflectableAttribute into it's description
		/// </summary>
		/// <param name="instance"></param>
		/// <returns></returns>
		public static ClassReflectableAttribute GetClassReflectableAttribute(object instance)
		{
			ClassReflectableAttribute classReflectableAttribute= null;
			object[] valueObjects = instance.GetType().GetCustomAttributes(typeof(ClassReflectableAttribute), false);
			//
			// if theObjectType has a ClassReflectableAttribute
			if (valueObjects.Length > 0)
			{
				classReflectableAttribute = (ClassReflectableAttribute)valueObjects[0];
			}
			return classReflectableAttribute;
		}

		/// <summary>
		/// returns <code>ReflectionFlags.Default</code> if the instance has no
		/// ClassReflectableAttribute into it's description
		/// </summary>
		/// <param name="instance"></param>
		/// <returns></returns>
		public static ReflectingMembers GetObjectReflectionFlags(object instance)
		{
			
			ClassReflectableAttribute attribute= GetClassReflectableAttribute(instance);
			if(attribute != null)
			{
				return attribute.ReflectionFlags;
			}
			return ReflectingMembers.Default;
		}

		/// <summary>
		/// returns the binding flags that are active for this instance.
		/// </summary>
		/// <param name="instance"></param>
		/// <returns></returns>
		public static BindingFlags GetObjectReflectionBindings(object instance)
		{
			return ReflectionUtils.GetBindings(GetObjectReflectionFlags(instance));
		}

	}
}
