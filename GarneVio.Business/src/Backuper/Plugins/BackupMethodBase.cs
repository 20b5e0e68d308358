using GarneVio.Plugins.Enums;

namespace GarneVio.Business.Backuper.Plugins
{
    /// <summary>
    /// The plug-in backup methods that a forced setting chooses.
    /// </summary>
    public static class BackupMethodBase
    {
        public const PluginBackupMethod PluginBackupMethodFull = PluginBackupMethod.FULL;

        public const PluginBackupMethod PluginBackupMethodIncremental = PluginBackupMethod.INCREMENTAL;
    }
}
