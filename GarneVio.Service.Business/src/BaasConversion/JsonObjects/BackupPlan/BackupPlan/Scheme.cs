/*
 * Pairs a type string with the Parameters that hold the schedules and items.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
    using Newtonsoft.Json.Linq;
    using System;

    using Newtonsoft.Json;

    public class Scheme
    {
        [JsonProperty("parameters")]
        public Parameters Parameters { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }
}
