/*
 * Implements the provider contract on the Windows registry. Each key container wraps a
 * RegistryKey, sub-paths open or create child keys relative to a parent, and member values are
 * stored as named values that use the member name. Operations return false when the container is
 * not a registry container or holds no key.
 */
using System.Reflection;
using Microsoft.Win32;

namespace GarneVio.Reflection.Serialization.Specific
{
    public class RegistrySerializationProvider : ISerializationProvider
    {
        #region Classes

        /// <summary>
        /// Wraps a RegistryKey in the base container; GetKey returns null for foreign or empty
        /// containers, which lets each operation bail out with false.
        /// </summary>
        private class RegistryKeyContainer : SerializationKeyContainer
        {
            public RegistryKeyContainer(RegistryKey key) : base(key)
            {
            }

            public RegistryKey Key
            {
                get { return this.keyValue as RegistryKey; }
            }

            public static RegistryKey GetKey(SerializationKeyContainer container)
            {
                RegistryKeyContainer xKey = container as RegistryKeyContainer;
                if (xKey == null)
                    return null;

                return xKey.Key;
            }
        }

        #endregion

        #region Fields

        private readonly RegistryKey root;

        #endregion

        #region Constructors

        public RegistrySerializationProvider(RegistryKey root)
        {
            this.root = root;
        }

        #endregion

        #region ISerializationProvider Members

        SerializationKeyContainer ISerializationProvider.RootKey
        {
            // A new wrapper is built on each access, always around the root key given to the
            // constructor.
            get { return new RegistryKeyContainer(this.root); }
        }

        bool ISerializationProvider.OpenSubKey(SerializationKeyContainer parentKey, string subPath, out SerializationKeyContainer key, bool create)
        {
            key = null;

            RegistryKey xParentKey = RegistryKeyContainer.GetKey(parentKey);
            if (xParentKey == null)
                return false;

            // With create set, CreateSubKey opens an existing key or makes a new one; otherwise
            // OpenSubKey opens read-only and yields null when the key is absent.
            RegistryKey xKey = create ? xParentKey.CreateSubKey(subPath) : xParentKey.OpenSubKey(subPath);
            // The container is assigned even when the key is null, so only the return value tells
            // success.
            key = new RegistryKeyContainer(xKey);

            return (xKey != null);
        }

        bool ISerializationProvider.DeleteSubKey(SerializationKeyContainer parentKey, string subPath)
        {
            RegistryKey xParentKey = RegistryKeyContainer.GetKey(parentKey);
            if (xParentKey == null)
                return false;

            // Passing false means an absent tree is not an error; success is judged by trying to
            // reopen the path afterwards.
            xParentKey.DeleteSubKeyTree(subPath, false);

            return (xParentKey.OpenSubKey(subPath, false) == null);
        }

        bool ISerializationProvider.ReadValue(MemberInfo member, out object value, SerializationKeyContainer key)
        {
            value = null;

            RegistryKey xKey = RegistryKeyContainer.GetKey(key);
            if (xKey == null)
                return false;

            // GetValue yields null for a missing value, yet the method still returns true; only a
            // missing key gives false.
            value = xKey.GetValue(member.Name);

            return true;
        }

        bool ISerializationProvider.WriteValue(MemberInfo member, object value, SerializationKeyContainer key)
        {
            RegistryKey xKey = RegistryKeyContainer.GetKey(key);
            if (xKey == null)
                return false;

            // SetValue picks the registry value kind from the runtime type of value.
            xKey.SetValue(member.Name, value);

            return true;
        }

        #endregion
    }
}
