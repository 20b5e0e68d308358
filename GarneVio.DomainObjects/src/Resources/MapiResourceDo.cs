using System;
using System.Runtime.InteropServices;

namespace GarneVio.DomainObjects.Resources
{
    /// <summary>
    /// Stored mapi resource infromations only 
    /// </summary>
    [Serializable]
    [ComVisible(false)]
    public class MapiResourceDo : ResourceDo
    {
        private uint _type;
        
        /// <summary>
        /// gets or sets mapi stre type
        /// </summary>
        [ComVisible(false)]
        public uint Type
        {
            [ComVisible(false)]
            get => _type;
            [ComVisible(false)]
            set => _type = value;
        }


    }
}
