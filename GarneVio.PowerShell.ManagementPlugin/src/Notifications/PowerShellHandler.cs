/*
 * Runs a PowerShell script for each incoming notification message, queuing the runs so they
 * execute one after another on background tasks. HandleMessage asks EventScriptManager for the
 * script file of the message's event code and falls back to the file stored for event 0. It then
 * builds a command from that file and runs it in one runspace, which is opened when the singleton
 * is built and closed by Dispose. Script output and failures go to the plugin's diagnostics log.
 */
using System.Threading.Tasks;

namespace GarneVio.PowerShell.ManagementPlugin.Notifications
{
    using KnownObjects.Framework;
    using Service.ManagementFramework.Notifications;
    using System;
    using System.Management.Automation.Runspaces;
    using System.Text;

    internal partial class PowerShellHandler : Singleton<PowerShellHandler>, IMessageHandler, IDisposable
    {
        /// <summary>
        /// One runspace serves every script run; because the runs are chained in HandleMessage,
        /// they do not use it at the same time.
        /// </summary>
        private Runspace runSpace;

        /// <summary>
        /// Tail of the chain of queued runs; null until the first message arrives.
        /// </summary>
        private System.Threading.Tasks.Task handlerTask;
        /// <summary>
        /// Guards reading and replacing handlerTask, so two messages arriving together both join
        /// the chain instead of one replacing the other.
        /// </summary>
        private object syncRoot = new object();

        #region Constructors

        private PowerShellHandler()
        {
            OpenPowershell();
        }

        #endregion Constructors

        #region IMessageHandler implementation

        public void HandleMessage(IMessage message)
        {
            Action taskAction = () =>
                {
                    string scriptPath = Singleton<EventScriptManager>.Instance.GetScriptFileForEvent((int)message.EventCode);

                    // An empty path means no script file exists for this event code.
                    if (string.IsNullOrWhiteSpace(scriptPath))
                    {
                        // use default script
                        scriptPath = Singleton<EventScriptManager>.Instance.GetScriptFileForEvent(0);
                    }

                    // Still empty when there is also no event 0 script, in which case the message
                    // is skipped without a log entry.
                    if (!string.IsNullOrWhiteSpace(scriptPath))
                    {
                        Command psCommand = new Command(scriptPath);
                        PopulateCommand(message, psCommand);
                        RunPowerShell(message, psCommand);
                    }
                };

            lock (syncRoot)
            {
                // The first message starts a task, and each later one continues after the current
                // tail. ContinueWith runs whatever the previous outcome, so for messages A then B,
                // B's script runs after A's even if A's task faulted.
                handlerTask = handlerTask == null ? Task.Factory.StartNew(taskAction) : handlerTask.ContinueWith((task) => taskAction());
            }
        }

        #endregion IMessageHandler implementation

        #region IDisposable implementation

        public void Dispose()
        {
            ClosePowerShell();
        }

        #endregion IDisposable implementation

        #region Private methods

        private void RunPowerShell(IMessage message, Command psCommand)
        {
            StringBuilder output = new StringBuilder();
            // The PowerShell object is disposed after each run, while the runspace it uses stays
            // open for later runs.
            using (var psPipeline = System.Management.Automation.PowerShell.Create())
            {
                psPipeline.Runspace = runSpace;
                psPipeline.Commands.AddCommand(psCommand);

                try
                {
                    var results = psPipeline.Invoke();
                    foreach (var psObject in results)
                    {
                        // Each result's underlying object goes on its own line; when the script
                        // returns nothing, no verbose entry is logged.
                        output.AppendLine(psObject.BaseObject.ToString());
                    }

                    if (output.Length > 0)
                    {
                        Singleton<PowerShellPlugin>.Instance.ServiceHelper.Diagnostics.Log(Diagnostics.Interfaces.DiagnosticLevel.Verbose,
                            string.Format("Script execution result for event {0} (ID = {1}).\nOutput:\n{2} ", message.EventCode, message.Id, output));
                    }
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged and nothing is rethrown, so the task
                    // completes normally.
                    Singleton<PowerShellPlugin>.Instance.ServiceHelper.Diagnostics.Log(Diagnostics.Interfaces.DiagnosticLevel.Error,
                        string.Format("Script execution failed for event {0} (ID = {1})! \n Error message: \n {2} ", message.EventCode, message.Id, ex.Message));
                }
            }
        }

        private void OpenPowershell()
        {
            runSpace = RunspaceFactory.CreateRunspace();
            runSpace.Open();
        }

        private void ClosePowerShell()
        {
            runSpace.Close();
        }

        #endregion Private methods
    }
}
