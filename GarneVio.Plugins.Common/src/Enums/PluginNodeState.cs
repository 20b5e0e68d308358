/*
 * Selection states of a plugin tree node, plus alias names for some of them.
 */
namespace GarneVio.Plugins.Common.Enums
{
    public enum PluginNodeState
    {
        NotSelected, 
        Selected, 
        SelectedParent, 
        SelectedChild,
        Included,
        Imported,
        CheckedState,
        /// <summary>
        /// The aliases reuse existing values, so Unselected, None and NotSelected compare equal.
        /// </summary>
        Unselected = NotSelected,
        None = NotSelected,
        Manual = Selected,
        Partial = SelectedChild
    }
}
