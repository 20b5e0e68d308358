/*
 * One stage of a Route, with its location, credentials and retention rules. Location URI, archive
 * name, credentials, maintenance window and rules are left out of the JSON when null.
 * DestinationKind is written even when null, and the two flags always appear.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
    using Newtonsoft.Json.Linq;

    using Newtonsoft.Json;

    public class Stage
    {
        [JsonProperty("locationUri", NullValueHandling = NullValueHandling.Ignore)]
        public string LocationUri { get; set; }

        [JsonProperty("destinationKind")]
        public string DestinationKind { get; set; }

        [JsonProperty("useProtectionPlanCredentials")]
        public bool UseProtectionPlanCredentials { get; set; }

        [JsonProperty("archiveName", NullValueHandling = NullValueHandling.Ignore)]
        public string ArchiveName { get; set; }

        [JsonProperty("locationCredentials", NullValueHandling = NullValueHandling.Ignore)]
        public LocationCredentials LocationCredentials { get; set; }

        /// <summary>
        /// Typed object, so any JSON value passes through here.
        /// </summary>
        [JsonProperty("maintenanceWindow", NullValueHandling = NullValueHandling.Ignore)]
        public object MaintenanceWindow { get; set; }

        [JsonProperty("cleanUpIfNoSpace")]
        public bool CleanUpIfNoSpace { get; set; }

        [JsonProperty("rules", NullValueHandling = NullValueHandling.Ignore)]
        public Rule[] Rules { get; set; }
    }
}
