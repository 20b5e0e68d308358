/*
 * Represents one Exchange server in the tree, labelled with the server's name and shown with the
 * Server icon. Its store count starts at zero and is set by callers.
 */
using System;
using GarneVio.Plugins.Enums;

namespace GarneVio.Plugins.MAPI
{
    [Serializable]
    public class MAPIServerNode : MAPIBaseNode
    {
        private string _name;
        private int _storesCount;

        public MAPIServerNode(MAPIPlugin.Wrapper.SERVER server)
            : base(false)
        {
            _name = server.Name;
            _storesCount = 0;
            Text = _name;
            Type = PluginBackupItemType.Mapi_Server;
            ImageIndex = (int)IMAGE_INDEX.Server;
        }
        public int StoresCount
        {
            get { return _storesCount; }
            set { _storesCount = value; }
        }
        public string Name
        {
            get { return _name; }
        }
    }
}
