/*
 * Mode and integer value, the same shape as DiskSpeed, held in BackupOptions.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
    using Newtonsoft.Json.Linq;

    using Newtonsoft.Json;

    public class NetworkSpeed
    {
        [JsonProperty("mode")]
        public string Mode { get; set; }

        [JsonProperty("value")]
        public int Value { get; set; }
    }
}
