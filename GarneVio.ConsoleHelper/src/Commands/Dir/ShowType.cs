/*
 * Listing style for Dir; default(ShowType) is BrowseLong, with value 0.
 */
namespace GarneVio.ConsoleHelper.Commands.Dir
{
    public enum ShowType
    {
        BrowseLong,

        BrowseShort
    }
}
