/*
 * Sort order; Ascending is 0 and therefore the default value.
 */
namespace GarneVio.Client.Explorer.Enums
{
    public enum SortDirection
    {
        Ascending = 0,
        Descending,
    }

}
