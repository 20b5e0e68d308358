/*
 * Kinds of list view; the values run from 0 to 4 in declared order.
 */
namespace GarneVio.Client.Explorer.Enums
{
    public enum ListViews
    {
        Explorer = 0,
        Exchange,
        SqlServer,
        SystemState,
        Mapi
    }
}
