/*
 * Result of the dir command: wraps an optional exception and supplies
 * DirConstants.SuccessfulDirCommandResult as its success message.
 */
using GarneVio.ConsoleHelper.Base;

namespace GarneVio.ConsoleHelper.Commands.Dir
{
    public class DirCommandResult : CommandResult
    {
        public DirCommandResult(System.Exception e)
			: base( e ) {
        }

        protected override string SuccessulMessage
        {
            get { return DirConstants.SuccessfulDirCommandResult; }
        }
    }
}
