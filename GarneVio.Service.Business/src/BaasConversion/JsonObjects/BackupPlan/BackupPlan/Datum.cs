/*
 * One plan entry in BackupPlanList's data array. It repeats most keys of Data, with Id as a
 * string, and adds editable, title, type, tenant, status and host_name.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
    using Newtonsoft.Json.Linq;
    using System;

    using Newtonsoft.Json;

    public class Datum
    {
        [JsonProperty("editable")]
        public bool Editable { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("scheme")]
        public Scheme Scheme { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("origin")]
        public string Origin { get; set; }

        [JsonProperty("route")]
        public Route Route { get; set; }

        /// <summary>
        /// Tenant holds the owning tenant's id, name and parent ids.
        /// </summary>
        [JsonProperty("tenant")]
        public Tenant Tenant { get; set; }

        [JsonProperty("options")]
        public Options Options { get; set; }

        [JsonProperty("backupType")]
        public string BackupType { get; set; }

        [JsonProperty("target")]
        public Target Target { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        /// <summary>
        /// This is the only snake_case key in this class, spelled the same way
        /// RemoteConnectionResult spells its host name key.
        /// </summary>
        [JsonProperty("host_name")]
        public string HostName { get; set; }
    }
}
