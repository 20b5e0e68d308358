/*
 * Two classes that each carry only a type string, bound to the JSON name type.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlanv4
{
    using Newtonsoft.Json;

    public class AvailableLocationRoot
    {
        [JsonProperty("type")]
        public string Type { get; set; }
    }

    public class Scheme
    {
        [JsonProperty("type")]
        public string Type { get; set; }
    }
}
