/*
 * Result of the restore command: wraps an optional exception and supplies
 * RestoreConstants.SuccessfulRestoreCommandResult as its success message.
 */
using System;
using GarneVio.ConsoleHelper.Base;


namespace GarneVio.ConsoleHelper.Commands.Restore
{
    public class RestoreCommandResult : CommandResult
    {
        public RestoreCommandResult(Exception e)
			: base( e ) {
        }

        protected override string SuccessulMessage
        {
            get { return RestoreConstants.SuccessfulRestoreCommandResult; }
        }
    }
}
