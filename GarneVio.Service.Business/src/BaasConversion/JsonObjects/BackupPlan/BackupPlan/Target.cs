/*
 * Holds the plan's Inclusion entries under the inclusions key.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
    using Newtonsoft.Json.Linq;

    using Newtonsoft.Json;

    public class Target
    {
        [JsonProperty("inclusions")]
        public Inclusion[] Inclusions { get; set; }
    }
}
