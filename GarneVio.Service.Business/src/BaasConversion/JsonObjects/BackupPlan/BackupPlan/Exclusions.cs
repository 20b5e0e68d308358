/*
 * Holds two boolean filter flags, which are always written, and exclusion and inclusion mask
 * arrays, which are left out of the JSON when null.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
    using Newtonsoft.Json.Linq;

    using Newtonsoft.Json;

    public class Exclusions
    {
        [JsonProperty("excludeSystem")]
        public bool ExcludeSystem { get; set; }

        [JsonProperty("excludeHidden")]
        public bool ExcludeHidden { get; set; }

        [JsonProperty("exclusionMasks", NullValueHandling = NullValueHandling.Ignore)]
        public string[] ExclusionMasks { get; set; }

        [JsonProperty("inclusionMasks", NullValueHandling = NullValueHandling.Ignore)]
        public string[] InclusionMasks { get; set; }
    }
}
