/*
 * Plan body carried by PostBackupPlanJson: name, scheme, options, a route of stages, origin,
 * target and backup type. Id is typed object, so it accepts any JSON value, while Datum types the
 * same key as a string.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
    using Newtonsoft.Json.Linq;

    using Newtonsoft.Json;

    public class Data
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("scheme")]
        public Scheme Scheme { get; set; }

        [JsonProperty("options")]
        public Options Options { get; set; }

        [JsonProperty("route")]
        public Route Route { get; set; }

        [JsonProperty("origin")]
        public string Origin { get; set; }

        [JsonProperty("id")]
        public object Id { get; set; }

        [JsonProperty("target")]
        public Target Target { get; set; }

        [JsonProperty("backupType")]
        public string BackupType { get; set; }
    }
}
