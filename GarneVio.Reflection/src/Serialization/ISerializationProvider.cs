/*
 * Abstracts a hierarchical store as opaque key containers: callers start at RootKey, open or
 * create child keys by path, and read or write one value per member on a key.
 */
using System.Reflection;

namespace GarneVio.Reflection.Serialization
{
    /// <summary>
    /// Encapsulates hierarchical serialization operations.
    /// </summary>
    public interface ISerializationProvider
    {
        SerializationKeyContainer RootKey
        {
            get;
        }

        bool OpenSubKey(SerializationKeyContainer parentKey, string subKeyPath, out SerializationKeyContainer key, bool create);
        bool DeleteSubKey(SerializationKeyContainer parentKey, string subKeyPath);
        bool ReadValue(MemberInfo member, out object value, SerializationKeyContainer key);
        bool WriteValue(MemberInfo member, object value, SerializationKeyContainer key);
    }
}
