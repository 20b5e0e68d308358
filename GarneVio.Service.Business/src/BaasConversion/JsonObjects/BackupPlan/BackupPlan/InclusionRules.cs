/*
 * A rules type string with an array of rule strings; Rules is written as null when unset.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
    using Newtonsoft.Json.Linq;

    using Newtonsoft.Json;

    public class InclusionRules
    {
        [JsonProperty("rulesType")]
        public string RulesType { get; set; }

        [JsonProperty("rules")]
        public string[] Rules { get; set; }
    }
}
