/*
 * Holds a plan's backup options and specific parameters; both Data and Datum carry it under the
 * options key.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
    using Newtonsoft.Json.Linq;

    using Newtonsoft.Json;

    public class Options
    {
        [JsonProperty("backupOptions")]
        public BackupOptions BackupOptions { get; set; }

        [JsonProperty("specificParameters")]
        public SpecificParameters SpecificParameters { get; set; }
    }
}
