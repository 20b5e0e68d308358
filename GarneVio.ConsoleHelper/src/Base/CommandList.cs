/*
 * Keeps an ArrayList of commands with a typed indexer that returns ICommand and refuses
 * non-command values on assignment with InvalidCastException.
 */
namespace GarneVio.ConsoleHelper.Base
{
    public class CommandList : System.Collections.ArrayList
    {
        /// <summary>
        /// Get yields null for a stored item that is not an ICommand.
        /// </summary>
        public new ICommand this[int index]
        {
            get
            {
                return base[index] as ICommand;
            }
            set
            {
                this.VerifyValueCommand(value);
                base[index] = value;
            }
        }

        protected virtual void VerifyValueCommand(object valueParameter)
        {
            if (!(valueParameter is ICommand))
            {
                throw new System.InvalidCastException();
            }
        }
    }
}
