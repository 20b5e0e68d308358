using System.Reflection;

namespace GarneVio.Reflection.Serialization
{
    /// <summary>
    /// Member serialization strategy. Acts based on the type of the member and its storage
    /// </summary>
    public interface IMemberSerializationStrategy
    {
        void ReadField(BaseSerializer serializer, object instance, FieldInfo field, SerializationKeyContainer key);
        void ReadProperty(BaseSerializer serializer, object instance, PropertyInfo property, SerializationKeyContainer key);
        void WriteField(BaseSerializer serializer, object instance, FieldInfo field, SerializationKeyContainer key);
        void WriteProperty(BaseSerializer serializer, object instance, PropertyInfo property, SerializationKeyContainer key);
    }
}
