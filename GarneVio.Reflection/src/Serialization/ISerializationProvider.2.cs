/*
 * Abstracts a hierarchical store: callers start at RootKey, open or delete subkeys under a parent
 * key, and read or write one member's value per key, each call returning a bool result.
 */
namespace GarneVio.Reflection.Serialization
{
    using System.Reflection;

    public interface ISerializationProvider
    {
        SerializationKeyContainer RootKey { get; }
        bool OpenSubKey(
            SerializationKeyContainer parentKey,
            string subPath,
            out SerializationKeyContainer key,
            bool create);
        bool DeleteSubKey(SerializationKeyContainer parentKey, string subPath);
        bool ReadValue(MemberInfo member, out object value, SerializationKeyContainer key);
        bool WriteValue(MemberInfo member, object value, SerializationKeyContainer key);
    }
}
