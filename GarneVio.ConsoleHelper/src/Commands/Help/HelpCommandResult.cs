/*
 * Result of the help command: wraps an optional exception and returns string.Empty as its success
 * message.
 */
using System;
using GarneVio.ConsoleHelper.Base;

namespace GarneVio.ConsoleHelper.Commands.Help
{
    public class HelpCommandResult : CommandResult
    {
        public HelpCommandResult(Exception e)
			: base( e ) {
        }

        protected override string SuccessulMessage
        {
            get { return string.Empty; }
        }
    }
}
