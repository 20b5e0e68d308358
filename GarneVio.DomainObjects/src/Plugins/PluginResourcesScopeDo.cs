using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace GarneVio.DomainObjects.Plugins
{
    /// <summary>
    /// Stored plugin resources of all plugins
    /// </summary>
    [Serializable]
    [ComVisible(false)]
    public class PluginResourcesScopeDo
    {
        private List<PluginResourceDo> storeItems;

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginResourcesScopeDo"/> class.
        /// </summary>
        public PluginResourcesScopeDo()
        {
            StoreItems = new List<PluginResourceDo>();
        }

        /// <summary>
        /// Gets or sets the stored plugin resources.
        /// </summary>
        [ComVisible(false)]
        public List<PluginResourceDo> StoreItems
        {
            [ComVisible(false)]
            get => storeItems;
            [ComVisible(false)]
            set => storeItems = value;
        }
    }
}
