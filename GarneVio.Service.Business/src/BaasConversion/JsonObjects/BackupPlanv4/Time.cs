/*
 * Pairs a Period with a backup set string.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlanv4
{
    using Newtonsoft.Json.Linq;

    using Newtonsoft.Json;

    public class Time
    {
        [JsonProperty("period")]
        public Period Period { get; set; }

        [JsonProperty("backupSet")]
        public string BackupSet { get; set; }
    }
}
