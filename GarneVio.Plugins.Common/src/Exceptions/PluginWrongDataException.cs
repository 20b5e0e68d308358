/*
 * Reports wrong data given to a plugin; unlike the other plugin exceptions it adds no properties,
 * so all detail travels in Message and InnerException.
 */
#region Usings

using System;
using System.Runtime.Serialization;

#endregion

namespace GarneVio.Plugins.Common.Exceptions
{
    [Serializable]
    public class PluginWrongDataException : ApplicationException
    {
        public PluginWrongDataException()
        {
        }

        public PluginWrongDataException(string message) : base(message)
        {
        }

        public PluginWrongDataException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Restores the exception from serialized data.
        /// </summary>
        public PluginWrongDataException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
