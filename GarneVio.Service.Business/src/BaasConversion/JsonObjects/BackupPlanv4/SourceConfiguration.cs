/*
 * Lists the available source types together with their content and any issues, the issues kept as
 * untyped objects.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlanv4
{
    using Newtonsoft.Json.Linq;

    using Newtonsoft.Json;

    public class SourceConfiguration
    {
        [JsonProperty("availableSourceTypes")]
        public string[] AvailableSourceTypes { get; set; }

        [JsonProperty("content")]
        public Content Content { get; set; }

        [JsonProperty("issues")]
        public object[] Issues { get; set; }
    }
}
