/*
 * Wraps explorer data as backup items. Two PluginBackupItem subclasses each pair a path with
 * either a tree node collection or a SQLServerBackend, set their Type to File, and report
 * themselves as backupable without any check. BackupPlugin pairs a display name and resource type
 * with the root TreeNode of a source's tree.
 */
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

        /// <summary>
        /// Keeps the nodes under this entry so later code can walk its children.
        /// </summary>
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

        /// <summary>
        /// Holds the backend this item was built from, so it can be reached from the item.
        /// </summary>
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

namespace GarneVio.Client.Explorer.Entities
{
    using System.Windows.Forms;
    using GarneVio.Business.Common;

    /// <summary>A data source the user can back up (files and folders or a plug-in), with the root of its tree.</summary>
    public class BackupPlugin
    {
        public BackupPlugin(string name, TreeNode rootPluginNode, PluginTaskResourceType pluginTaskResourceType)
        {
            Name = name;
            RootPluginNode = rootPluginNode;
            PluginTaskResourceType = pluginTaskResourceType;
        }

        public string Name { get; private set; }
        public TreeNode RootPluginNode { get; private set; }
        public PluginTaskResourceType PluginTaskResourceType { get; private set; }

        /// <summary>
        /// Returning Name lets controls that show items through ToString, such as a combo box,
        /// display the plug-in name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
