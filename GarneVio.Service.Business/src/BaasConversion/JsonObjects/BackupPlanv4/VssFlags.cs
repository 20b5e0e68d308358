/*
 * The selected VSS mode as a string, the available modes, and an enabled flag.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlanv4
{
    using Newtonsoft.Json.Linq;

    using Newtonsoft.Json;

    public class VssFlags
    {
        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("availableVssModes")]
        public string[] AvailableVssModes { get; set; }

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }
    }
}
