/*
 * Lets a tree node supply its own icons for normal and selected display.
 */
using System.Drawing;

namespace GarneVio.Plugins.Common.Interfaces
{
    public interface ICustomizableTreeNode
    {
        Icon GetIcon();

        Icon GetSelectedIcon();
    }
}
