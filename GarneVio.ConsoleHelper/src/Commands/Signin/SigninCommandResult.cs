/*
 * Result of the sign-in command, with its own success message.
 */
namespace GarneVio.ConsoleHelper.Commands.Signin
{
    using GarneVio.ConsoleHelper.Base;

    public class SigninCommandResult : CommandResult
    {
        #region Constructors

        /// <summary>
        /// ExitCode is set only when there is an exception, so success leaves it null.
        /// </summary>
        public SigninCommandResult(System.Exception e, int? exitCode)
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
            get { return "Signin completed successfully"; }
        }
        #endregion
    }
}
