/*
 * Command contract: it receives CommandParameters and, on Execute, returns an ICommandResult.
 */
namespace GarneVio.ConsoleHelper.Base
{
    public interface ICommand
    {
        ICommandResult Execute();

        void SetCommandParameters(CommandParameters commandParamenters);
    }
}
