namespace GarneVio.Plugins.Common.Interfaces
{
    /// <summary>
    /// Represents the result of a request
    /// </summary>
    public interface IRequestResult
    {
        T GetResult<T>();
    }
}
