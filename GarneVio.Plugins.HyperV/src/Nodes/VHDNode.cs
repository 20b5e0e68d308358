using GarneVio.Plugins.Common.Enums;
using GarneVio.Plugins.Common.Implementation;
using GarneVio.Plugins.Common.Interfaces;

namespace GarneVio.Plugins.HyperV.Nodes
{
    /// <summary>
    /// A virtual hard disk of a virtual machine, with its chain of parent disks.
    /// </summary>
    public class VHDNode : SimplePluginNode
    {
        public VHDNode(VMDiskInformation disk, IPluginNode parentNode, PluginNodeState state = PluginNodeState.NotSelected)
            : base(System.IO.Path.GetFileName(disk.Path), false, state, parentNode)
        {
            Disk = disk;
            LocalPath = disk.Path;
        }

        public VMDiskInformation Disk { get; private set; }
    }
}
