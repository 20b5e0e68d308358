/*
 * Builds the top node of the Exchange folder-level tree, optionally carrying an exception that
 * switches its icon to GetHiveFailed.
 */
using System;
using GarneVio.Plugins.Enums;
using GarneVio.Client.Shared.Common;

namespace GarneVio.Plugins.MAPI
{
    [Serializable]
    public class MAPIRootNode : MAPIBaseNode
    {
        private const string ROOT_NODE_NAME = "MS Exchange (folder level)";
        private Exception _error;

        public MAPIRootNode(Exception error) : base(false)
        {
            _error = error;
            Text = ROOT_NODE_NAME;
            Type= PluginBackupItemType.Mapi_Root;
            // A null error gives the Root icon, and any exception gives GetHiveFailed. The
            // parameterless constructor leaves Error null.
            ImageIndex = Helper.IIf<int>(_error == null, (int)IMAGE_INDEX.Root, (int)IMAGE_INDEX.GetHiveFailed);
        }
        public MAPIRootNode()
            : base(false)
        {
            Text = ROOT_NODE_NAME;
            Type = PluginBackupItemType.Mapi_Root;
            ImageIndex = (int)IMAGE_INDEX.Root;
        }

        public Exception Error
        {
            get { return _error; }
        }
    }
}
