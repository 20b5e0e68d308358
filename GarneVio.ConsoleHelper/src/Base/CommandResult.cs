/*
 * Describes a command outcome through an optional exception: no exception means success, and
 * Message switches between a success text and the exception's message. ExitCode stays null unless
 * a caller or subclass sets it.
 */
namespace GarneVio.ConsoleHelper.Base
{
    using System;

    public class CommandResult : ICommandResult
    {
        #region Members

        protected Exception Exception { get; set; }

        #endregion

        #region Constructors

        public CommandResult(Exception exception)
        {
            this.Exception = exception;
        }

        #endregion

        #region Properties

        protected virtual string SuccessulMessage
        {
            get { return CommandConstants.SuccessfulCommandResult; }
        }

        protected virtual string ErrorMessage
        {
            get { return this.Exception.Message; }
        }

        #endregion

        #region ICommandResult Members

        /// <summary>
        /// Success depends only on the exception being null, so passing null to the constructor
        /// builds a success result.
        /// </summary>
        public virtual bool IsSuccessful()
        {
            return this.Exception == null;
        }

        public System.Exception GetException()
        {
            return this.Exception;
        }

        /// <summary>
        /// ErrorMessage is read only on failure, because it dereferences Exception.
        /// </summary>
        public string Message
        {
            get
            {
                string message = this.SuccessulMessage;

                if (!this.IsSuccessful())
                {
                    message = this.ErrorMessage;
                }

                return message;
            }
        }

        public int? ExitCode { get; set; }

        #endregion
    }
}
