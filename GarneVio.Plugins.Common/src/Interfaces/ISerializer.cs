/*
 * Two-way conversion between a source type and its serialized form.
 */
namespace GarneVio.Plugins.Common.Interfaces
{
    public interface ISerializer<TSource, TSerialized>
    {
        TSerialized SerializeObject(TSource toSerialize);

        TSource DeserializeObject(TSerialized toDeserialize);
    }
}
