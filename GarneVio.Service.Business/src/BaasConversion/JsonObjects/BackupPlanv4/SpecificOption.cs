/*
 * One option entry with a type string and editable and enabled flags that are always written.
 * Every other member is left out of the JSON when null, so an option that sets none of them
 * serializes with just those three keys.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlanv4
{
    using Newtonsoft.Json.Linq;
    using System;

    using Newtonsoft.Json;

    public class SpecificOption
    {
        /// <summary>
        /// Typed object, so any JSON value passes through here.
        /// </summary>
        [JsonProperty("resolvedLocation", NullValueHandling = NullValueHandling.Ignore)]
        public object ResolvedLocation { get; set; }

        [JsonProperty("editable")]
        public bool Editable { get; set; }

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        [JsonProperty("availableLocationRoots", NullValueHandling = NullValueHandling.Ignore)]
        public AvailableLocationRoot[] AvailableLocationRoots { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// These are nullable, so leaving them unset omits the keys, while false is still written.
        /// </summary>
        [JsonProperty("useMultiVolumeSnapshot", NullValueHandling = NullValueHandling.Ignore)]
        public bool? UseMultiVolumeSnapshot { get; set; }

        [JsonProperty("backupMountPoints", NullValueHandling = NullValueHandling.Ignore)]
        public bool? BackupMountPoints { get; set; }

        [JsonProperty("exclusions", NullValueHandling = NullValueHandling.Ignore)]
        public Exclusions Exclusions { get; set; }

        [JsonProperty("fileLevelSnapshot", NullValueHandling = NullValueHandling.Ignore)]
        public FileLevelSnapshot FileLevelSnapshot { get; set; }
    }
}
