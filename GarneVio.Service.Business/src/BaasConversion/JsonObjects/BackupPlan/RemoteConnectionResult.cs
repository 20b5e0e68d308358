/*
 * Connection details under snake_case keys: version, user name, host name and login page as
 * strings. home_page is typed object, so it accepts any JSON value, null included.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan
{
    using Newtonsoft.Json.Linq;
    using System;

    using Newtonsoft.Json;

    public class RemoteConnectionResult
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("user_name")]
        public string UserName { get; set; }

        [JsonProperty("host_name")]
        public string HostName { get; set; }

        [JsonProperty("home_page")]
        public object HomePage { get; set; }

        [JsonProperty("login_page")]
        public string LoginPage { get; set; }
    }
}
