/*
 * Wraps the InclusionRules under the inclusionRules key, written as null when unset.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
    using Newtonsoft.Json.Linq;

    using Newtonsoft.Json;

    public class SpecificParameters
    {
        [JsonProperty("inclusionRules")]
        public InclusionRules InclusionRules { get; set; }
    }
}
