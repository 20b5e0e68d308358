/*
 * Lists the states the controller reports to each IOptionsView as views are docked, activated,
 * deactivated and undocked.
 */
namespace GarneVio.Client.Options
{
    public enum OptionsViewState
    {
        None,
        Docking,
        Docked,
        Active,
        Inactive,
        UnDocking,
        UnDocked
    }
}
