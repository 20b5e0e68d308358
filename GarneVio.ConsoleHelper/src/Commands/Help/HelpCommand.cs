/*
 * Prints the console help text from the resources, with the application version from
 * HelpParameters formatted into it; there are no parameters to verify.
 */
using GarneVio.ConsoleHelper.Base;

namespace GarneVio.ConsoleHelper.Commands.Help
{
    public class HelpCommand : AbstractCommand
    {
        protected override ICommandResult DoExecute()
        {
            var param = (HelpParameters)CommandParameters;

            System.Console.WriteLine(Properties.Resources.GarneVioConsole, param.AppVersion);

            return new HelpCommandResult(null);
        }

        protected override void VerifyParameterns()
        {
        }
    }
}
