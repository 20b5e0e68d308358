/*
 * Raised when a path has no parent segment to split off; keeps the offending path in Path.
 */
using GarneVio.ConsoleHelper.Base;


namespace GarneVio.ConsoleHelper.Exceptions
{
    public class CantGetParentFolderException : CommandException
    {
        public string Path
        {
            get;
            private set;
        }

        public CantGetParentFolderException(string path)
        {
            Path = path;
        }
    }
}
