/*
 * Declares one check that reports whether the given data is acceptable.
 */
namespace GarneVio.Client.Shared.Common
{
    public interface IValidator
    {
        bool Validate(object data);
    }
}
