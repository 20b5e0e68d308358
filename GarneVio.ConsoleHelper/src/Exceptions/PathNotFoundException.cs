/*
 * Command error that carries the missing file or folder path so that its handler can print it.
 */
using GarneVio.ConsoleHelper.Base;

namespace GarneVio.ConsoleHelper.Exceptions
{
    public class PathNotFoundException : CommandException
    {
        public string Path { get; private set; }

        public PathNotFoundException(string path)
        {
            Path = path;
        }
    }
}
