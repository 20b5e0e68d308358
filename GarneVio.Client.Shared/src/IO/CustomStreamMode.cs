/*
 * Tells a stream whether it serves backup or restore; zero matches neither member.
 */
namespace GarneVio.Client.Shared.IO
{
    public enum CustomStreamMode
    {
        Backup = 1,
        Restore = 2,
    }
}
