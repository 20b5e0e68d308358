/*
 * Carries a resource's data string, description and a flag marking it missed; it is
 * binary-serializable but has no XML or data contract attributes.
 */
using System;
using System.Runtime.InteropServices;

namespace GarneVio.DomainObjects.Plugins
{
    [Serializable]
    [ComVisible(false)]
    public class BaseResourceDo
    {
        #region Properties

        [ComVisible(false)]
        public string Data { get; set; }

        [ComVisible(false)]
        public string Description { get; set; }

        [ComVisible(false)]
        public bool IsMissed { get; set; }

        public BaseResourceDo()
        {
            // This constructor intentionally left empty
        }

        #endregion
    }
}
