/*
 * Carries a single informational text for wizard message events. The message is fixed at
 * construction and cannot be set from outside.
 */
using System;

namespace GarneVio.Client.Views.Wizard
{
    /// <summary>
    /// Used to show info messages
    /// </summary>
    public class WizardInfoMessageEventArgs : EventArgs
    {
        public WizardInfoMessageEventArgs(string message)
        {
            this.Message = message;
        }

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message { get; private set; }
    }
}
