namespace GarneVio.Plugins.ExchangeServer
{
    /// <summary>
    /// Configuration object for the ExchangeServer backend
    /// </summary>
    public class ExchangeServerConfig : PluginConfig
    {
        /// <summary>
        /// Hostname of the Exchange server
        /// </summary>
        public string HostName { get; set; }
    }
}
