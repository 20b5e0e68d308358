/*
 * Owner of a listed plan as Datum carries it: id and name strings plus the ParentIds object.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
    using Newtonsoft.Json.Linq;

    using Newtonsoft.Json;

    public class Tenant
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("parentIds")]
        public ParentIds ParentIds { get; set; }
    }
}
