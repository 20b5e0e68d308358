/*
 * Stages of an update download; None is zero and so the default.
 */
namespace GarneVio.Client.Shared.Update
{
    public enum UpdateStatus
    {
        None,
        Downloading,
        Decompressing,
        Stopped,
        Releasing,
        Error
    }
}
