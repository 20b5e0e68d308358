using System;
using System.Collections.Generic;
using System.Linq;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.DomainObjects.Plugins;
using GarneVio.KnownObjects.Framework;
using GarneVio.Plugins.Common.Implementation;
using GarneVio.Plugins.Common.Interfaces;

namespace GarneVio.Plugins.Management
{
    /// <summary>
    /// Hands on the contexts of the plugins: for backup (selection of a task) or for restore and delete (over a storage).
    /// A plugin that is not available on this computer gives no context.
    /// </summary>
    public class PluginsContextManager : Singleton<PluginsContextManager>
    {
        private PluginsContextManager()
        {
        }

        /// <summary>
        /// Backup contexts of every available plugin, each with its items of the selection.
        /// </summary>
        public IList<IPluginContext> GetContext(IList<PluginResourceDo> selection)
        {
            var result = new List<IPluginContext>();
            foreach (IPlugin plugin in PluginManager.Instance.GetPluginList().Values)
            {
                var items = (selection ?? new List<PluginResourceDo>()).Where(item => item.Uid == plugin.Uid).ToList();
                AddContext(result, plugin, () => plugin.Initialize(null, items));
            }

            return result;
        }

        /// <summary>
        /// Restore contexts of the plugins named in the scope, reading from the storage.
        /// </summary>
        public IList<IPluginContext> GetContext(PluginResourcesScopeDo scope, IStorage storage)
        {
            var result = new List<IPluginContext>();
            foreach (var items in scope.StoreItems.GroupBy(item => item.Uid))
            {
                IPlugin plugin = PluginManager.Instance.CreatePlugin(items.Key);
                if (plugin != null)
                {
                    AddContext(result, plugin, () => plugin.Initialize(null, storage, items.ToList()));
                }
            }

            return result;
        }

        public PluginResourcesScopeDo GetResourcesScope(IEnumerable<IPluginContext> contexts)
        {
            var scope = new PluginResourcesScopeDo();
            scope.StoreItems.AddRange(contexts.Select(context => context.GetResourceSelection()).Where(item => item != null));
            return scope;
        }

        public bool EqualsResourcesScopes(IList<PluginResourceDo> current, PluginResourcesScopeDo scope)
        {
            var comparer = new BaseResourceEqualityComparer();
            current = current ?? new List<PluginResourceDo>();
            return current.Count == scope.StoreItems.Count
                && current.Zip(scope.StoreItems, (x, y) => x.Uid == y.Uid && x.Items.Count == y.Items.Count && !x.Items.Except(y.Items, comparer).Any()).All(equal => equal);
        }

        private static void AddContext(List<IPluginContext> result, IPlugin plugin, Func<bool> initialize)
        {
            try
            {
                if (initialize())
                {
                    result.AddRange(plugin.Context);
                }
            }
            catch (Exception exception)
            {
                DiagnosticsService.Instance.Log(new object[] { "Plugin " + plugin.Name + " is not available" }, exception);
            }
        }
    }
}
