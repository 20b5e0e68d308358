/*
 * Hides file system access behind a call that gets a file name from a path.
 */
namespace GarneVio.Client.Shared.IO
{
    public interface IFileSystemHelper
    {
        string GetFileName(string path);
    }
}
