/*
 * Command error holding the command's name, which its handler puts into a message saying files are
 * required.
 */
using GarneVio.ConsoleHelper.Base;

namespace GarneVio.ConsoleHelper.Exceptions
{
    public class SourcesNotSpecifiedException : CommandException
    {
        public string CommandName { get; private set; }

        public SourcesNotSpecifiedException(string commandName)
        {
            CommandName = commandName;
        }
    }
}
