/*
 * Reads or writes a whole object at the registry location named by its RegistryStorageAttribute:
 * the chosen hive plus RootPath\ProjectPath. Each call opens the key, wraps it in a
 * provider-backed serializer, hands the object to the base class and disposes the key afterwards.
 */
using System.Diagnostics;
using Microsoft.Win32;

namespace GarneVio.Reflection.Serialization.Specific
{
    public class RegistrySerializer : BaseSerializer
    {
        #region Constructors

        private RegistrySerializer(RegistryKey root) : base(new RegistrySerializationProvider(root))
        {
        }

        #endregion

        #region Static methods

        public static void ReadObject(object obj)
        {
            Trace.Assert(obj != null, "Object to Serialize cannot be null");

            RegistryKey xRootKey = RegistryStorageAttribute.GetObjectStorageKey(obj);
            string xStoragePath = RegistryStorageAttribute.GetObjectStoragePath(obj);

            // Opened read-only; a missing key leaves the object untouched.
            RegistryKey xKey = xRootKey.OpenSubKey(xStoragePath, false);
            if (xKey == null)
                return;

            using (xKey)
            {
                RegistrySerializer xSerializer = new RegistrySerializer(xKey);
                xSerializer.DoReadObject(obj);
            }
        }

        public static void WriteObject(object obj)
        {
            Trace.Assert(obj != null, "Object to Serialize cannot be null");

            RegistryKey xRootKey = RegistryStorageAttribute.GetObjectStorageKey(obj);
            string xStoragePath = RegistryStorageAttribute.GetObjectStoragePath(obj);

            // CreateSubKey builds the whole path if needed and opens it writable.
            using (RegistryKey xKey = xRootKey.CreateSubKey(xStoragePath))
            {
                RegistrySerializer xSerializer = new RegistrySerializer(xKey);
                xSerializer.DoWriteObject(obj);
            }
        }

        #endregion
    }
}
