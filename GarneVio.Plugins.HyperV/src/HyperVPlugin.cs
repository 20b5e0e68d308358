using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using GarneVio.Plugins.Common.Exceptions;
using GarneVio.Plugins.Common.Implementation.Base;
using GarneVio.Plugins.Common.Interfaces;
using GarneVio.DomainObjects.Plugins;
using GarneVio.Plugins.Management;

namespace GarneVio.Plugins.HyperV
{
    /// <summary>
    /// Plugin for backing up Hyper-V virtual machines.
    /// </summary>
    public class HyperVPlugin : BasePlugin
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public override String Name
        {
            get { return "Hyper-V"; }
        }

        /// <summary>
        /// Gets the UID.
        /// </summary>
        /// <value>
        /// The UID.
        /// </value>
        public override Guid Uid
        {
            get { return PluginManager.HyperVPluginId; }
        }

        /// <summary>
        /// Initializes the specified configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="selectedResources">The selected resources.</param>
        /// <returns></returns>
        /// <exception cref="GarneVio.Plugins.Common.Exceptions.PluginNotSupportedException"></exception>
        public override Boolean Initialize(IPluginConfiguration configuration, IList<PluginResourceDo> selectedResources = null)
        {
            if (!IsHyperVRoleInstalled())
            {
                throw new PluginNotSupportedException("Hyper-V Role is not installed.");
            }

            return base.Initialize(configuration, selectedResources);
        }

        /// <summary>
        /// Initializes the specified configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="storage">The storage.</param>
        /// <param name="selection">The selection.</param>
        /// <returns></returns>
        /// <exception cref="PluginNotSupportedException">Hyper-V Role is not installed.</exception>
        public override Boolean Initialize(IPluginConfiguration configuration, IStorage storage, IList<PluginResourceDo> selection = null)
        {
            if (!IsHyperVRoleInstalled())
            {
                throw new PluginNotSupportedException("Hyper-V Role is not installed.");
            }

            return base.Initialize(configuration, storage, selection);
        }

        /// <summary>
        /// Gets the plugin context.
        /// </summary>
        /// <returns></returns>
        protected override IList<IPluginContext> GetContext(IList<PluginResourceDo> selectedResources = null)
        {
            return this.GetContext(null, selectedResources);
        }


        /// <summary>
        /// Gets the context.
        /// </summary>
        /// <param name="storage">The storage.</param>
        /// <param name="selection">The selection.</param>
        /// <returns></returns>
        protected override IList<IPluginContext> GetContext(IStorage storage, IList<PluginResourceDo> selection = null)
        {
            if ((selection == null || selection.Count == 0))
            {
                return new List<IPluginContext> { new HyperVPluginContext(this, storage, null) };
            }

            return selection.Select(resource => (IPluginContext)new HyperVPluginContext(this, storage, resource)).ToList();
        }

        /// <summary>
        /// Determines whether [is hyper-V role installed].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is hyper-V role installed]; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="GarneVio.Plugins.Common.Exceptions.PluginNotInitializedException"></exception>
        public static bool IsHyperVRoleInstalled()
        {
            try
            {
                var connectionOptions = new ConnectionOptions();
                connectionOptions.Locale = "MS_409";
                var managementScope = new ManagementScope(@"\\.\root\cimv2", connectionOptions);
                managementScope.Connect();
                var query = new ObjectQuery("SELECT * FROM Win32_ServerFeature WHERE ID=20");
                using (var searcher = new ManagementObjectSearcher(managementScope, query))
                using (var searchResults = searcher.Get())
                {
                    if (searchResults != null && searchResults.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw new PluginNotInitializedException("Error during checking HyperV role.", ex);
            }
        }


        public override System.Collections.Generic.List<INode> GetNodes(string path)
        {
            throw new NotSupportedException();
        }
    }
}
