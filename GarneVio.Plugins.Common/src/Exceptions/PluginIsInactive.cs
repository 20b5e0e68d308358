/*
 * Reports that a plugin is not active, holding the plugin itself when built from the IPlugin
 * constructor; the message and serialization constructors leave Plugin null.
 */
using System;
using System.Runtime.Serialization;
using GarneVio.Plugins.Common.Interfaces;

namespace GarneVio.Plugins.Common.Exceptions
{
    [Serializable]
    public class PluginIsInactive : ApplicationException
    {
        public PluginIsInactive()
        {
        }

        public PluginIsInactive(string message) : base(message)
        {
        }

        public PluginIsInactive(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public PluginIsInactive(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Message keeps its default text, since no message reaches the base.
        /// </summary>
        public PluginIsInactive(IPlugin plugin)
        {
            Plugin = plugin;
        }

        public IPlugin Plugin { get; private set; }
    }
}
