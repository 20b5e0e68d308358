/*
 * Callback type that takes a restored file's path and version number and returns a string.
 */
namespace GarneVio.ConsoleHelper.Commands.Restore
{
    public delegate string FileVersionRestoredEvent(string restoredFile, int fileVersion);
}
