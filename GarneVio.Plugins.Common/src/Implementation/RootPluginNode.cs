/*
 * Top node of a plugin tree that carries the IPluginContext it belongs to, so GetPluginContext
 * calls from descendants stop here instead of asking a parent. With IsDependent true, the default,
 * state changes spread like any SimplePluginNode; otherwise ChangeState sets only this node's
 * State, touching no children or parent and raising no StateChanged event.
 */
using GarneVio.Plugins.Common.Enums;
using GarneVio.Plugins.Common.Interfaces;

namespace GarneVio.Plugins.Common.Implementation
{
    public class RootPluginNode : SimplePluginNode
    {
        public RootPluginNode(IPluginContext pluginContext, string title, bool isSelectable, PluginNodeState state = PluginNodeState.NotSelected, bool isDependent = true)
            : base(title, isSelectable, state)
        {
            PluginContext = pluginContext;
            IsDependent = isDependent;
        }

        public IPluginContext PluginContext { get; private set; }

        public bool IsDependent { get; private set; }

        public override void ChangeState(PluginNodeState state, bool changeChildrenAndParentState = true)
        {
            if (IsDependent)
            {
                base.ChangeState(state, changeChildrenAndParentState);
                return;
            }

            // update only this node state
            State = state;
        }

        public override IPluginContext GetPluginContext()
        {
            return PluginContext;
        }
    }
}
