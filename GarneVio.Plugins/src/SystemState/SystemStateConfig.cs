namespace GarneVio.Plugins.SystemState
{
    /// <summary>
    /// Configuration object for the SystemState backend
    /// </summary>
    public class SystemStateConfig : PluginConfig
    {
        /// <summary>
        /// Contructor
        /// </summary>
        public SystemStateConfig() : base()
        {
        }

        /// <summary>
        /// The filename of the systemstate backup
        /// </summary>
        public string TempFile
        {
            get;
            set;
        }
    }
}
