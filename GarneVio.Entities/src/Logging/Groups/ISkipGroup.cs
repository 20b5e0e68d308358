/*
 * Exposes a reason as text through ReasonStr.
 */
namespace GarneVio.Entities.Logging.Groups
{
    public interface ISkipGroup
    {
        string ReasonStr { get; }
    }
}
