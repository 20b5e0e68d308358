/*
 * Registers a VSS-based system state backup with the plugin framework under a fixed name and the
 * system state plugin id. Both Initialize overloads first pass their arguments to the base class.
 * Only the overload without storage rejects systems whose operating system major version is below
 * 6. Each GetContext overload returns a list holding one SystemstatePluginContext, built from the
 * first selected resource, or from null when the selection is null or empty.
 */
using System;
using System.Collections.Generic;
using GarneVio.DomainObjects.Plugins;
using GarneVio.Plugins.Common;
using GarneVio.Plugins.Common.Exceptions;
using GarneVio.Plugins.Common.Implementation.Base;
using GarneVio.Plugins.Common.Interfaces;
using GarneVio.Plugins.Management;
using Alphaleonis.Win32.Vss;

namespace GarneVio.Plugins.Systemstate
{
    /// <summary>
    /// This is an internal plugin which performs a hot backup of the system's state using the VSS framework.
    /// </summary>
    public class SystemstatePlugin : BasePlugin
    {
        #region IBasePlugin implementation

        public override string Name
        {
            get { return "Systemstate VSS Plugin"; }
        }

        public override Guid Uid
        {
            get { return PluginManager.SystemstatePluginId; }
        }

        public override bool Initialize(IPluginConfiguration configuration, IList<PluginResourceDo> selectedResources = null)
        {
            base.Initialize(configuration, selectedResources);

            var os = Environment.OSVersion;
            // A version of 6.1 passes this check, while 5.1 throws PluginNotSupportedException
            // after base initialization has already run.
            if (os.Version.Major < 6)
                throw new PluginNotSupportedException();

            return true;
        }

        public override bool Initialize(IPluginConfiguration configuration, IStorage storage, IList<PluginResourceDo> selection = null)
        {
            base.Initialize(configuration, storage, selection);

            return true;
        }

        protected override IList<IPluginContext> GetContext(IList<PluginResourceDo> selectedResources = null)
        {
            // Only element 0 is used, so a selection of three resources still gives one context;
            // an empty list gives a context with a null resource.
            return new List<IPluginContext> { new SystemstatePluginContext(this, selectedResources != null && selectedResources.Count > 0 ? selectedResources[0] : null) };
        }

        protected override IList<IPluginContext> GetContext(IStorage storage, IList<PluginResourceDo> selection = null)
        {
            // This follows the same first-resource rule as above and also hands the storage on to
            // the context.
            return new List<IPluginContext> { new SystemstatePluginContext(this, storage, selection != null && selection.Count > 0 ? selection[0] : null) };
        }

        public override List<INode> GetNodes(string path)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
