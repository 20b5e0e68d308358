/*
 * Creates plugin instances from a fixed table that maps each plugin id to an assembly-qualified
 * type name, loading the type by name only when asked. GetPluginList and GetChildNodes both go
 * through CreatePlugin, which returns null when the id is unknown, the type cannot be found or
 * creation throws, so callers treat null as a plugin that is not present.
 */
using System;
using System.Collections.Generic;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.KnownObjects.Framework;
using GarneVio.Plugins.Common.Implementation.Base;
using GarneVio.Plugins.Common.Interfaces;

namespace GarneVio.Plugins.Management
{
    /// <summary>
    /// Finds the plugins by their fixed ids in the assemblies of the program's folder (GarneVio.Plugins.*.dll) and creates them.
    /// </summary>
    public class PluginManager : Singleton<PluginManager>
    {
        public static readonly Guid SystemstatePluginId = new Guid("7B31A853-EC8E-422B-B14E-BD680561419B");
        public static readonly Guid HyperVPluginId = new Guid("83B04748-22AB-4454-AEDF-E4C084F5D288");

        /// <summary>
        /// Values are "Namespace.Type, Assembly" names; adding a plugin means adding its id and
        /// such a name here, and Type.GetType resolves the assembly from it.
        /// </summary>
        private static readonly Dictionary<Guid, string> KnownPlugins = new Dictionary<Guid, string>
        {
            { SystemstatePluginId, "GarneVio.Plugins.Systemstate.SystemstatePlugin, GarneVio.Plugins.Systemstate" },
            { HyperVPluginId, "GarneVio.Plugins.HyperV.HyperVPlugin, GarneVio.Plugins.HyperV" },
        };

        private PluginManager()
        {
        }

        /// <summary>
        /// A new instance of every plugin present, by id.
        /// </summary>
        public IDictionary<Guid, IPlugin> GetPluginList()
        {
            var result = new Dictionary<Guid, IPlugin>();
            // Every call builds fresh instances, and an id whose plugin cannot be created is left
            // out rather than mapped to null.
            foreach (Guid id in KnownPlugins.Keys)
            {
                IPlugin plugin = CreatePlugin(id);
                if (plugin != null)
                {
                    result.Add(id, plugin);
                }
            }

            return result;
        }

        public IPlugin CreatePlugin(Guid id)
        {
            string typeName;
            if (!KnownPlugins.TryGetValue(id, out typeName))
            {
                return null;
            }

            try
            {
                // With throwOnError false a missing type gives null; load errors that still throw,
                // and exceptions from the plugin constructor, are logged below.
                Type type = Type.GetType(typeName, false);
                return type == null ? null : (IPlugin)Activator.CreateInstance(type);
            }
            catch (Exception exception)
            {
                DiagnosticsService.Instance.Log(new object[] { "Plugin " + typeName + " can not be created" }, exception);
                return null;
            }
        }

        public List<INode> GetChildNodes(Guid id, string path)
        {
            // Creates a new instance on each call; a plugin that is not a BasePlugin gives an
            // empty list.
            var plugin = CreatePlugin(id) as BasePlugin;
            return plugin == null ? new List<INode>() : plugin.GetNodes(path);
        }
    }
}
