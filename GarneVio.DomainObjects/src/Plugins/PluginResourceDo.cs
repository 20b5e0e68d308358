/*
 * Pairs the resource item list inherited from ResourcesDo with a Guid, and PluginResourcesScopeDo
 * keeps a list of these objects.
 */
using System;
using System.Runtime.InteropServices;

namespace GarneVio.DomainObjects.Plugins
{
    [Serializable]
    [ComVisible(false)]
    public class PluginResourceDo : ResourcesDo
    {
        private Guid uid;

        /// <summary>
        /// Gets or sets the uid.
        /// </summary>
        /// <value>The uid.</value>
        [ComVisible(false)]
        public Guid Uid
        {
            [ComVisible(false)]
            get => uid;
            [ComVisible(false)]
            set => uid = value;
        }

        public PluginResourceDo() { }
        /// <summary>
        /// Items still starts as an empty list; Uid is the only value set beyond the parameterless
        /// form.
        /// </summary>
        public PluginResourceDo(Guid uid) : this()
        {
            Uid = uid;
        }
    }
}
