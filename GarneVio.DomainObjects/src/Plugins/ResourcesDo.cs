using GarneVio.DomainObjects.Resources;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace GarneVio.DomainObjects.Plugins
{
    /// <summary>
    /// Stored Plugin Resources Data - base for all plugins
    /// </summary>
    [Serializable]
    [ComVisible(false)]
    public class ResourcesDo
    {
        private List<BaseResourceDo> items;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourcesDo"/> class.
        /// </summary>
        public ResourcesDo()
		{
			Items = new List<BaseResourceDo>();
		}

		/// <summary>
		/// Gets or sets the Resource Items.
		/// </summary>
		/// <value>The items.</value>
		[ComVisible(false)]
		public List<BaseResourceDo> Items
		{
			[ComVisible(false)]
			get => items;
			[ComVisible(false)]
			set => items = value;
		}
	}
}
