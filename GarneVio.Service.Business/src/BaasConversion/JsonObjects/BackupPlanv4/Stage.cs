/*
 * A stage with a location, its retention configuration and the available next operations.
 * AvailableLocationRoots is left out when null; the other three are written even when null.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlanv4
{
    using Newtonsoft.Json.Linq;

    using Newtonsoft.Json;

    public class Stage
    {
        [JsonProperty("availableNextStageOperations")]
        public object[] AvailableNextStageOperations { get; set; }

        [JsonProperty("location")]
        public Location Location { get; set; }

        [JsonProperty("availableLocationRoots", NullValueHandling = NullValueHandling.Ignore)]
        public AvailableLocationRoot[] AvailableLocationRoots { get; set; }

        [JsonProperty("retentionConfiguration")]
        public RetentionConfiguration RetentionConfiguration { get; set; }
    }
}
