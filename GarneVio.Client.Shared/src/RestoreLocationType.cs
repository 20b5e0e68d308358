/*
 * Chooses where restored data is placed; numbering starts at 1, so zero matches no member.
 */
namespace GarneVio.Client.Shared
{
    public enum RestoreLocationType
    {
        Default = 1,
        Original = 2,
        Alternative = 3
    }
}
