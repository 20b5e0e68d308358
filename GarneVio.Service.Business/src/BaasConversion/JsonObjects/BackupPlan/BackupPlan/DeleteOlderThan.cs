/*
 * Age limit for retention; Rule(int) sets Type to days and Value to the number of retention days
 * passed in.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
    using Newtonsoft.Json.Linq;
    using System;

    using Newtonsoft.Json;

    public class DeleteOlderThan
    {
        [JsonProperty("value")]
        public int Value { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }
}
