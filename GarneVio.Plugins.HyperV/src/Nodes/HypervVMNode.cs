/*
 * A Hyper-V virtual machine in the plugin's node tree, keeping the VM's GUID beside the title,
 * state and parent held by the base node.
 */
using System;
using GarneVio.Plugins.Common.Enums;
using GarneVio.Plugins.Common.Implementation;
using GarneVio.Plugins.Common.Interfaces;

namespace GarneVio.Plugins.HyperV.Nodes
{
    /// <summary>
    /// A virtual machine; its children are its disks (VHDNode).
    /// </summary>
    public class HypervVMNode : SimplePluginNode
    {
        public HypervVMNode(string title, Guid vmId, IPluginNode parentNode, PluginNodeState state = PluginNodeState.NotSelected)
            : base(title, true, state, parentNode)
        {
            VmId = vmId;
        }

        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public Guid VmId { get; private set; }
    }
}
