/*
 * A validity flag with a list of issues kept as untyped objects.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlanv4
{
    using Newtonsoft.Json.Linq;

    using Newtonsoft.Json;

    public class State
    {
        [JsonProperty("isValid")]
        public bool IsValid { get; set; }

        [JsonProperty("issues")]
        public object[] Issues { get; set; }
    }
}
