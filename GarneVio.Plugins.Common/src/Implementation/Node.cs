using GarneVio.Plugins.Common.Interfaces;

namespace GarneVio.Plugins.Common.Implementation
{
    /// <summary>
    /// Class used to represents node in the jstree format returned to agent. This is used
    /// by the View only.
    /// </summary>
    public class Node : INode
    {
        #region Properties

        public string Name { get; set; }

        public string FullPath { get; set; }

        public bool IsChecked { get; set; }

        public bool IsEnabled { get; set; }

        #endregion Properties
    }
}
