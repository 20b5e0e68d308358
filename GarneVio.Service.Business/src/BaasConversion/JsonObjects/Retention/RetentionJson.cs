/*
 * Carries a retention type and an optional array of time entries; the time array is omitted from
 * written JSON while null.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.Retention
{
    using GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlanv4;
    using Newtonsoft.Json;

    public class RetentionJson : BaseJsonObject
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("time", NullValueHandling = NullValueHandling.Ignore)]
        public Time[] Time { get; set; }
    }
}
