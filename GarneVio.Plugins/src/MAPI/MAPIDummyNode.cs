using System;
using GarneVio.Plugins.Enums;

namespace GarneVio.Plugins.MAPI
{
    /// <summary>
    /// this node is added just to have a plus sign in the tree view
    /// </summary>
    [Serializable]
    public class MAPIDummyNode : MAPIBaseNode
    {
        public MAPIDummyNode()
            : base(false)
        {
            Text = "#Dummy#";
            Type = PluginBackupItemType.Mapi_Dummy;
        }
    }
}
