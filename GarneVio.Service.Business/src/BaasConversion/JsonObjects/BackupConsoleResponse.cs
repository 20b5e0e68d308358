/*
 * Maps a JSON reply holding token, host and url strings; any key missing from the reply leaves its
 * property null.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects
{
    using Newtonsoft.Json;
        
    class BackupConsoleResponse : BaseJsonObject
    {
        [JsonProperty(PropertyName = "token")]
        public string Token { get; set; }
        
        [JsonProperty(PropertyName = "host")]
        public string Host { get; set; }
        
        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }
    }
}
