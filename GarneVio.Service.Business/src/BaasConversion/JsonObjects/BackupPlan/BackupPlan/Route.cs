/*
 * Holds the plan's stages as an array under the stages key.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
    using Newtonsoft.Json.Linq;

    using Newtonsoft.Json;

    public class Route
    {
        [JsonProperty("stages")]
        public Stage[] Stages { get; set; }
    }
}
