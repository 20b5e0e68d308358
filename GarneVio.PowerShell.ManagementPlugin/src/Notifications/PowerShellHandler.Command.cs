/*
 * Fills a PowerShell command's parameters from a notification message, so the handler script
 * receives the message's data.
 */
namespace GarneVio.PowerShell.ManagementPlugin.Notifications
{
    using Service.ManagementFramework.Notifications;
    using Service.ManagementFramework.Notifications.Utility;
    using System.Management.Automation.Runspaces;

    internal partial class PowerShellHandler
    {
        /// <summary>
        /// Passes the message's properties (those Get-EventList names) to the script as its parameters.
        /// </summary>
        private static void PopulateCommand(IMessage message, Command psCommand)
        {
            foreach (var property in message.GetType().GetProperties())
            {
                // Only public properties marked with MessagePropertyAttribute become parameters,
                // each named exactly like its property; all other properties are skipped.
                if (property.IsDefined(typeof(MessagePropertyAttribute), true))
                {
                    psCommand.Parameters.Add(property.Name, property.GetValue(message, null));
                }
            }
        }
    }
}
