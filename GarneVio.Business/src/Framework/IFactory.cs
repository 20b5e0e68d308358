namespace GarneVio.Business.Framework
{
    /// <summary>
    /// Creates instances by key
    /// </summary>
    public interface IFactory<TKey, TBaseType>
    {
        TBaseType Create(TKey key);
    }

    /// <summary>
    /// Creates instances by key with an additional parameter
    /// </summary>
    public interface IFactory<TKey, TBaseType, TParam>
    {
        TBaseType Create(TKey key, TParam param);
    }
}
