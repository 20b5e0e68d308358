/*
 * One inclusion, identified by a key string; Target holds an array of these.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
    using Newtonsoft.Json.Linq;

    using Newtonsoft.Json;

    public class Inclusion
    {
        [JsonProperty("key")]
        public string Key { get; set; }
    }
}
