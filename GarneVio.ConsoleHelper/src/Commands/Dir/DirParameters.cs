/*
 * Carries the dir command's depth, display mode and path in the base indexer under DirConstants
 * keys, and rejects a non-positive depth on validation.
 */
using GarneVio.ConsoleHelper.Base;
using GarneVio.ConsoleHelper.Exceptions;

namespace GarneVio.ConsoleHelper.Commands.Dir
{
    public class DirParameters : CommandParameters, IVerifier
    {
		public DirParameters(int browseDepth, ShowType showType, string path)
        {
            this[DirConstants.BrowseDepth] = browseDepth;
            this[DirConstants.ShowType] = showType;
            this[DirConstants.Path] = path;
        }

        public int BrowseDepth
        {
            get { return (int) this[DirConstants.BrowseDepth]; }
        }

        public string Path
        {
            get { return this[DirConstants.Path] as string; }
        }

        public ShowType ShowType
        {
            get { return (ShowType) this[DirConstants.ShowType]; }
        }

        /// <summary>
        /// DirCommand starts at depth 1 and recurses only while the current depth is below
        /// BrowseDepth, so a value of 1 lists a single level; zero or less is refused here.
        /// </summary>
        public void Validate()
        {
			if ( BrowseDepth <= 0 ) {
				throw new RuleException( DirConstants.BrowseDepthRule );
			}
        }
    }
}
