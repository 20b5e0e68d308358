/*
 * Groups the exclusion, disk speed, network speed and archive protection settings of a plan.
 * ArchiveProtection is left out of the JSON when null, while the other three are written as null
 * when unset.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
    using Newtonsoft.Json.Linq;

    using Newtonsoft.Json;

    public class BackupOptions
    {
        [JsonProperty("exclusions")]
        public Exclusions Exclusions { get; set; }

        [JsonProperty("diskSpeed")]
        public DiskSpeed DiskSpeed { get; set; }

        [JsonProperty("networkSpeed")]
        public NetworkSpeed NetworkSpeed { get; set; }

        [JsonProperty("archiveProtection", NullValueHandling = NullValueHandling.Ignore)]
        public ArchiveProtection ArchiveProtection { get; set; }
    }
}
