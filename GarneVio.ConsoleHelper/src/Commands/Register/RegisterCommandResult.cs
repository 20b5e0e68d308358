/*
 * Result of the register command, with its own success message.
 */
namespace GarneVio.ConsoleHelper.Commands.Register
{
    using System;

    using GarneVio.ConsoleHelper.Base;

    public class RegisterCommandResult : CommandResult
    {
        #region Constructors

        /// <summary>
        /// The exit code is kept only on failure, so a successful result has a null ExitCode even
        /// when one is passed.
        /// </summary>
        public RegisterCommandResult(System.Exception e, int? exitCode)
            : base(e)
        {
            if (e != null)
            {
                this.Exception = e;
                this.ExitCode = exitCode;
            }
        }

        #endregion

        #region Overrides of CommandResult

        protected override string SuccessulMessage
        {
            get { return "Register completed successfully"; }
        }
        #endregion
    }
}
