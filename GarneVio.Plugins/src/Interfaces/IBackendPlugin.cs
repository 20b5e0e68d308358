using System;
using System.Collections;

using System.Windows.Forms;

// generic plugns
using PluginBackupMethod = GarneVio.Plugins.Enums.PluginBackupMethod;
using PluginBackupItemType = GarneVio.Plugins.Enums.PluginBackupItemType;

namespace GarneVio.Plugins.Interfaces
{
    /// <summary>
    /// Main Backup Interface
    /// </summary>
    /// <remarks>The backend engine uses this interface to backup or restore a subsystem
    /// in a consistent manner. This is the rough API to the backend.</remarks>
    public interface IBackendPlugin
    {
        // init
        /// <summary>
        /// load the config from supplied object
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        bool LoadConfig(PluginConfig config);
        /// <summary>
        /// Retrieves the current config state of the plugin
        /// </summary>
        /// <returns></returns>
        PluginConfig GetConfig();
        /// <summary>
        /// Load the config and iniaitlize the plugin
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        bool Initialize(PluginConfig config);
        /// <summary>
        /// Initializes the plugin to get ready for an action after
        /// it has been configured
        /// </summary>
        /// <returns></returns>
        bool Initialize();

        // Summary
        /// <summary>
        /// Retrieves the main backup node with sub nodes possibly for the plugin
        /// </summary>
        /// <returns></returns>
        TreeNode GetBackupItems();
		/// <summary>
		/// Retrieves an appropriate tree node for restores
		/// </summary>
		/// <returns></returns>
        TreeNode GetRestoreItems();

        // backup/restore
		/// <summary>
		/// given a file path, return a list of all valid paths represented
		/// </summary>
		/// <param name="fullpath"></param>
		/// <returns></returns>
        ArrayList GetValidPaths(String fullpath);
        
		/// <summary>
		/// Performs the backup as designated by the object setup
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
        ArrayList Backup(object item);
        /// <summary>
        /// Retrieves a list of {lcoal) backup files before performing
        /// a backup with "Type"
        /// </summary>
        /// <param name="fullpath"></param>
        /// <returns></returns>
		ArrayList Backup(String fullpath );

		/// <summary>
		/// Loads the serialized restore file
		/// </summary>
		/// <param name="serializedfile"></param>
		/// <returns></returns>
        bool LoadRestoreConfig(String serializedfile);

        /// <summary>
        /// Loads the serialized restore file and reset restore options
        /// </summary>
        /// <param name="serializedfile"></param>
        /// <param name="reset"></param>
        /// <returns></returns>
        bool LoadRestoreConfig(string serializedfile, bool reset);

        /// <summary>
        /// restore the backed up object
        /// </summary>
        /// <returns></returns>
        bool DoRestore();
    }
}
