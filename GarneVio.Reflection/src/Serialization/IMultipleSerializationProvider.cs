namespace GarneVio.Reflection.Serialization
{
    /// <summary>
    /// This interface give the serializer the ability to select multiple keys.
    /// </summary>
    public interface IMultipleSerializationProvider : ISerializationProvider
    {
        bool SelectSubKeys(SerializationKeyContainer parentKey, string subPath, out SerializationKeyContainer[] subKeys);
        bool CreateSubKeys(SerializationKeyContainer parentKey, string subPath, out SerializationKeyContainer[] subKeys, int count);
    }
}
