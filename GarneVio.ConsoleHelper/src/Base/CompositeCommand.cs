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
                return this.commands ?? (this.commands = new CommandList());
            }
        }

        #endregion

        #region Methods

        public override ICommandResult Execute()
        {
            this.VerifyParameterns();
            this.DoExecute();
            return null;
        }

        public override void SetCommandParameters(CommandParameters commandParamenters)
        {
            this.CommandParameters = commandParamenters;
        }

        protected override ICommandResult DoExecute()
        {
            foreach (ICommand item in this.Commands)
            {
                item.Execute();
            }

            return null;
        }

        protected override void VerifyParameterns()
        {
        }

        #endregion
    }
}
