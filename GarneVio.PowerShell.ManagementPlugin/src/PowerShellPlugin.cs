namespace GarneVio.PowerShell.ManagementPlugin
{
    using KnownObjects.Framework;
    using PowerShell.Communication.Service;
    using PowerShell.ManagementPlugin.Communication;
    using PowerShell.ManagementPlugin.Notifications;
    using Service.ManagementFramework;
    using System;

    /// <summary>
    /// Class representing a garnevio agent plugin.
    /// </summary>
    public class PowerShellPlugin : Singleton<PowerShellPlugin>, IManagementPlugin, IDisposable
    {
        private PowerShellPlugin()
        {
        }

        /// <summary>
        /// Gets the service helper.
        /// </summary>
        /// <value>
        /// The service helper.
        /// </value>
        internal IServiceHelper ServiceHelper { get; private set; }

        /// <summary>
        /// Initializes the specified service helper.
        /// </summary>
        /// <param name="serviceHelper">The service helper.</param>
        public void Initialize(IServiceHelper serviceHelper)
        {
            this.ServiceHelper = serviceHelper;
            try
            {
                ServiceHelper.RegisterMessageHandler(Singleton<PowerShellHandler>.Instance);
            }
            catch (TypeInitializationException ex)
            {
                // A host without a PowerShell runspace (the service under Mono): event scripts are not run, the cmdlets are still served.
                ServiceHelper.Diagnostics.Log(Diagnostics.Interfaces.DiagnosticLevel.Error, "PowerShell event handler not started: " + (ex.InnerException ?? ex).Message);
            }
            PluginCommunicationServiceHelper<PluginCommunicationService>.Instance.Start();
        }

        #region IDisposable implementation

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            PluginCommunicationServiceHelper<PluginCommunicationService>.Instance.Stop();
        }

        #endregion IDisposable implementation
    }
}
