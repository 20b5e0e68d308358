namespace GarneVio.Plugins.Common.Enums
{
    public enum PluginNodeState
    {
        NotSelected, 
        Selected, 
        SelectedParent, 
        SelectedChild
    }
}
