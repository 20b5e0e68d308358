using System;
using System.Reflection;
using GarneVio.Reflection.Facade;

namespace GarneVio.Reflection.Serialization
{
    /// <summary>
    /// Storage attribute to indicate how an object whole state will be stored.
    /// <remarks>Since the default behavior of the serializer is to preserve the complete state of the class this attribute might not be used, but there are certain cases in which
    /// the user of the serializer might not be allowed to savfe the State of the object but still need it to be seriazable, allow the application behaviour to be storable even on
    /// restriict access environments like network and remote domains.
    /// </remarks>
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ClassStorageAttribute : Attribute
    {
        #region Fields
        private ReflectingMembers reflectionFlags = ReflectingMembers.Default;
        private StoragePlacement placement;
        #endregion

        #region Properties

        public ReflectingMembers ReflectionFlags
        {
			get { return this.reflectionFlags; }
            set { this.reflectionFlags = value; }
        }

		public BindingFlags Bindings
		{
			get { return ReflectionUtils.GetBindings(this.ReflectionFlags); }
		}

        public StoragePlacement Placement
        {
            get { return this.placement; }
            set { this.placement = value; }
        }
        #endregion
        public ClassStorageAttribute(ReflectingMembers reflectionFlags)
        {
            this.reflectionFlags = reflectionFlags;
        }

        public static ClassStorageAttribute GetClassStorageAttribute(object instance)
        {
            if (instance == null)
                return null;

            var xAttributes = instance.GetType().GetCustomAttributes(typeof(ClassStorageAttribute), false);
            if (xAttributes.Length > 0)
                return xAttributes[0] as ClassStorageAttribute;

            return null;
        }

        public static ReflectingMembers GetObjectStorageReflectionFlags(object instance)
        {
            ClassStorageAttribute xAttribute = GetClassStorageAttribute(instance);
            if (xAttribute != null)
                return xAttribute.ReflectionFlags;

            return ReflectingMembers.Default;
        }

		public static BindingFlags GetObjectStorageBindings(object instance)
		{
			return ReflectionUtils.GetBindings(GetObjectStorageReflectionFlags(instance));
		}

        public static StoragePlacement GetObjectStoragePlacement(object instance)
        {
            ClassStorageAttribute xAttribute = GetClassStorageAttribute(instance);
            if (xAttribute != null)
                return xAttribute.Placement;

            return StoragePlacement.Registry;
        }
    }
}
