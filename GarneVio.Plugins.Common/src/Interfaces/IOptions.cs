/*
 * Typed option lookup keyed by an option value, optionally with a fallback default.
 */
namespace GarneVio.Plugins.Common.Interfaces
{
    public interface IOptions<in TEnum>
    {
        TResult GetOption<TResult>(TEnum option);

        TResult GetOption<TResult>(TEnum option, TResult defaultValue);
    }
}
