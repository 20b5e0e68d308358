/*
 * Runs a command as a template: Execute calls the subclass's VerifyParameterns and then DoExecute.
 * Command-layer exceptions it recognises are reported as fatal diagnostics and turned into a
 * failed CommandResult with a matching exit code. SetCommandParameters must be called before
 * Execute, since subclasses read the parameters in both steps. Exceptions of other types are not
 * caught here and leave Execute.
 */
namespace GarneVio.ConsoleHelper.Base
{
    using GarneVio.Diagnostics.Interfaces;

    using GarneVio.ConsoleHelper.Exceptions;

    public abstract class AbstractCommand : ICommand
    {
        /// <summary>
        /// Shared with subclasses, which cast it to their own parameter type.
        /// </summary>
        protected CommandParameters CommandParameters { get; set; }

        #region ICommand Members

        /// <summary>
        /// Verification runs first, so a VerifyParameterns that throws means DoExecute never runs.
        /// InactiveAccountException and NotSupportedOsException derive from CommandException, so
        /// their catches must stay ahead of the CommandException catch, because C# rejects a
        /// derived catch placed after its base.
        /// </summary>
        public virtual ICommandResult Execute()
        {
            ICommandResult res;
            try
            {
                this.VerifyParameterns();
                res = this.DoExecute();
            }
            catch (AuthenticationException e)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(
                    DiagnosticLevel.Fatal, new object[0], e);
                res = new CommandResult(e);
                res.ExitCode = (int)ConsoleHelper.ExitCodes.InvalidCredentialsException;
            }
            catch (InactiveAccountException e)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(
                    DiagnosticLevel.Fatal, new object[0], e);
                res = new CommandResult(e);
                res.ExitCode = (int)ConsoleHelper.ExitCodes.InactiveAccountException;
            }
            catch (NotSupportedOsException e)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(
                    DiagnosticLevel.Fatal, new object[0], e);
                res = new CommandResult(e);
                res.ExitCode = (int)ConsoleHelper.ExitCodes.NotSupportedOsException;
            }
            catch (CommandException e)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(
                    DiagnosticLevel.Fatal, new object[0], e);
                res = new CommandResult(e);
                res.ExitCode = (int)ConsoleHelper.ExitCodes.CommandException;
            }

            return res;
        }

        #endregion

        public virtual void SetCommandParameters(CommandParameters commandParamenters)
        {
            this.CommandParameters = commandParamenters;
        }

        protected abstract ICommandResult DoExecute();

        protected abstract void VerifyParameterns();
    }
}
