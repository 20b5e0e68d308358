/*
 * Runs a list of child commands in order and reports one combined result.
 */
namespace GarneVio.ConsoleHelper.Base
{
    public class CompositeCommand : AbstractCommand
    {
        private CommandList commands;

        #region Members

        public CommandList Commands
        {
            get
            {
                // The list is created on first access, so Commands never returns null.
                return this.commands ?? (this.commands = new CommandList());
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Unlike the base Execute, nothing is caught here, so anything a child's Execute throws
        /// leaves this method.
        /// </summary>
        public override ICommandResult Execute()
        {
            this.VerifyParameterns();
            return this.DoExecute();
        }

        public override void SetCommandParameters(CommandParameters commandParamenters)
        {
            this.CommandParameters = commandParamenters;
        }

        /// <summary>
        /// Every child runs even after a failure. The result keeps the first failed child result,
        /// or the last child's result if all succeed. For example, results ok, A failed, B failed
        /// give A. With no children the starting success result is returned.
        /// </summary>
        protected override ICommandResult DoExecute()
        {
            ICommandResult result = new CommandResult(null);
            foreach (ICommand item in this.Commands)
            {
                ICommandResult itemResult = item.Execute();
                if (result.IsSuccessful())
                {
                    result = itemResult;
                }
            }

            return result;
        }

        protected override void VerifyParameterns()
        {
        }

        #endregion
    }
}
