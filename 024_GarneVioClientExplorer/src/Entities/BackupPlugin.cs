namespace GarneVio.Client.Explorer.Entities
{
    using System;
    using GarneVio.Client.Explorer;
    using GarneVio.Plugins;
    using GarneVio.Plugins.Enums;
    using GarneVio.Plugins.SQLServer;
    using System.Windows.Forms;

    internal class ExchStorageGroup : PluginBackupItem
    {
        public ExchStorageGroup(TreeNodeCollection childNodes, string fullPath)
        {
            this.Type = PluginBackupItemType.File;
            this.FullPath = fullPath;
            this.ChildNodes = childNodes;
        }

        public TreeNodeCollection ChildNodes { get; set; }

        public override bool IsBackupable
        {
            get
            {
                return true;
            }
        }
    }

    internal class SqlDbServer : PluginBackupItem
    {
        public SqlDbServer(SQLServerBackend dbServer, string fullPath)
        {
            this.Type = PluginBackupItemType.File;
            this.FullPath = fullPath;
            this.DbServer = dbServer;
        }

        public SQLServerBackend DbServer { get; set; }

        public override bool IsBackupable
        {
            get
            {
                return true;
            }
        }
    }
}
