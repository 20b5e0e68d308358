/*
 * Abstract plugin base that fixes the initialization sequence and leaves the name, id, node
 * listing and context creation to subclasses. Either Initialize overload stores the configuration,
 * asks the subclass for its contexts (from selected resources, or from a storage plus selection),
 * publishes them through Context, then raises Initialized and returns true. Handlers of
 * Initialized can therefore read both Configuration and Context.
 */
using System;
using System.Collections.Generic;
using GarneVio.DomainObjects.Plugins;
using GarneVio.Plugins.Common.Enums;
using GarneVio.Plugins.Common.Interfaces;

namespace GarneVio.Plugins.Common.Implementation.Base
{
    public abstract class BasePlugin : IPlugin
    {
        #region IPlugin Members

        public abstract string Name { get; }

        public abstract Guid Uid { get; }

        protected BasePlugin()
        {

        }

        public IPluginConfiguration Configuration { get; private set; }

        public abstract List<INode> GetNodes(string path);

        public IList<IPluginContext> Context { get; protected set; }

        protected abstract IList<IPluginContext> GetContext(IList<PluginResourceDo> selectedResources = null);

        protected abstract IList<IPluginContext> GetContext(IStorage storage, IList<PluginResourceDo> selection = null);

        public virtual bool Initialize(IPluginConfiguration configuration, IList<PluginResourceDo> selectedResources = null)
        {
            this.Configuration = configuration;
            // GetContext runs after Configuration is assigned, so a subclass can read
            // Configuration while building its contexts.
            this.Context = this.GetContext(selectedResources);

            this.RaiseInitialized();

            return true;
        }

        public virtual bool Initialize(IPluginConfiguration configuration, IStorage storage, IList<PluginResourceDo> selection = null)
        {
            this.Configuration = configuration;
            this.Context = this.GetContext(storage, selection);

            this.RaiseInitialized();

            return true;
        }

        #endregion IPlugin Members

        #region Raise events

        public event Action<IPlugin> Initialized;

        protected virtual void RaiseInitialized()
        {
            // With no subscribers the null-conditional call does nothing.
            this.Initialized?.Invoke(this);
        }

        #endregion Raise events
    }
}
