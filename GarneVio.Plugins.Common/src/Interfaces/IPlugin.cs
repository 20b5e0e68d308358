using System;
using System.Collections.Generic;
using GarneVio.DomainObjects.Plugins;

namespace GarneVio.Plugins.Common.Interfaces
{
    /// <summary>
    /// Represents a plugin which can holds it's own child plugins.
    /// </summary>
    public interface IPlugin
    {
        #region Properties

        string Name { get; }

        /// <summary>
        /// Represents plugin unique id
        /// </summary>
        Guid Uid { get; }

        /// <summary>
        /// Plugin configuration. It is set by #Initialize method.
        /// </summary>
        IPluginConfiguration Configuration { get; }

        /// <summary>
        /// Represents list of plugin context for backup mode.
        /// </summary>
        IList<IPluginContext> Context { get; }

        #endregion Properties

        #region Events

        /// <summary>
        /// Raised when the plugin is initialized
        /// </summary>
        event Action<IPlugin> Initialized;

        #endregion Events

        #region Methods

        /// <summary>
        ///     Initializes the plugin configuration and context bases.
        /// </summary>
        /// <param name="configuration">The plugin configuration object.</param>
        /// <param name="selectedResources"></param>
        bool Initialize(IPluginConfiguration configuration, IList<PluginResourceDo> selectedResources = null);

        bool Initialize(IPluginConfiguration configuration, IStorage storage, IList<PluginResourceDo> selection = null);

        #endregion Methods
    }
}
