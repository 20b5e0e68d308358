/*
 * Keys naming the Hyper-V plugin's local restore and VHD mounting options.
 */
namespace GarneVio.Plugins.HyperV
{
    public enum HyperVPluginOptions
    {
        LocalFileRevision,
        LocalLocationPath,
        LocalRestoreLocationType,
        MountVHD,
        RestoreDataTime,
    }
}
