/*
 * Turns a plugin's INode into a serializable data contract so that the child nodes of a plugin's
 * tree can be returned to remote clients. RemoteService.GetChildNodes calls the converter once for
 * each node.
 */
using System;
using System.Runtime.Serialization;
using GarneVio.Plugins.Common.Interfaces;

namespace GarneVio.RemoteServices.DataTransferObjects
{
    [DataContract]
    public class NodeTransferObject
    {
        [DataMember]
        public String DisplayName { get; set; }

        [DataMember]
        public String FullPath { get; set; }

        [DataMember]
        public Boolean IsChecked { get; set; }

        [DataMember]
        public Boolean IsEnabled { get; set; }

        /// <summary>
        /// Copies the four fields one to one; a null node throws NullReferenceException before any
        /// object is returned.
        /// </summary>
        internal static NodeTransferObject ConvertFromPluginNode(INode node)
        {
            return new NodeTransferObject
            {
                DisplayName = node.Name,
                FullPath = node.FullPath,
                IsChecked = node.IsChecked,
                IsEnabled = node.IsEnabled
            };
        }
    }
}
