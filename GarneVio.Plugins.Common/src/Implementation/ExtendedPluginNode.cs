/*
 * Plugin tree node that behaves like SimplePluginNode but also carries a string-keyed property
 * bag, created empty by the constructor.
 */
using System.Collections.Generic;
using GarneVio.Plugins.Common.Enums;
using GarneVio.Plugins.Common.Interfaces;

namespace GarneVio.Plugins.Common.Implementation
{
    public class ExtendedPluginNode : SimplePluginNode
    {
        public ExtendedPluginNode(string title, bool isSelectable, PluginNodeState state = PluginNodeState.NotSelected, IPluginNode parentNode = null)
            : base(title, isSelectable, state, parentNode)
        {
            Properties = new Dictionary<string, object>();
        }

        public IDictionary<string, object> Properties { get; private set; }
    }
}
