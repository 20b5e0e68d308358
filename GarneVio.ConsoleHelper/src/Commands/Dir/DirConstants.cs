/*
 * Holds the keys that DirParameters stores its values under, plus the dir command's message texts;
 * the private constructor keeps the class from being instantiated.
 */
namespace GarneVio.ConsoleHelper.Commands.Dir
{
    public class DirConstants
    {
    	public const string SuccessfulDirCommandResult = "";

        public const string BrowseDepth = "BrowseDepth";
        public const string ShowType = "ShowType";
        public const string Path = "Path";
        public const string PathNotFound = "File or folder not found";
		public const string BrowseDepthRule = "Browse depth must be greater than zero.";

        // declares a parameterless constructor
        // with private scope
        private DirConstants()
        {
        }
    }
}
