/*
 * Password setting with a usePassword flag and an algorithm string. Password is left out of the
 * JSON when null, unlike in ArchiveProtection, where it is always written.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlanv4
{
    using Newtonsoft.Json.Linq;

    using Newtonsoft.Json;

    public class Value
    {
        [JsonProperty("usePassword")]
        public bool UsePassword { get; set; }

        [JsonProperty("algorithm")]
        public string Algorithm { get; set; }

        [JsonProperty("password", NullValueHandling = NullValueHandling.Ignore)]
        public string Password { get; set; }
    }
}
