/*
 * User name and password for a stage location, with an Obscured flag serialized next to the
 * password as given.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
    using Newtonsoft.Json.Linq;

    using Newtonsoft.Json;

    public class LocationCredentials
    {
        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("obscured")]
        public bool Obscured { get; set; }

        [JsonProperty("userName")]
        public string UserName { get; set; }
    }
}
