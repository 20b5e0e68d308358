/*
 * Maps a JSON object whose id, login and server_url keys Newtonsoft.Json binds to UserId, Login
 * and ServerUrl.
 */
using Newtonsoft.Json;

namespace GarneVio.Service.Business.BaasConversion.JsonObjects
{
    public class AccountRouting
    {
        [JsonProperty("id")]
        public int UserId { get; set; }

        [JsonProperty("login")]
        public string Login { get; set; }

        [JsonProperty("server_url")]
        public string ServerUrl { get; set; }
    }
}
