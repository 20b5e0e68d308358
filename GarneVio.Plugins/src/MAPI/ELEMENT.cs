using System;

namespace GarneVio.Plugins.MAPI
{
    public struct ELEMENT
    {
        public String Path;
        internal String NormalizedPath;

        /// <summary>
        /// Type of MAPI item
        /// </summary>
        public GarneVio.Plugins.Enums.PluginBackupItemType Type;

        /// <summary>
        /// Entry ID for Mapi item
        /// </summary>
        public String ID;
        public String IDPath;
    };
}
