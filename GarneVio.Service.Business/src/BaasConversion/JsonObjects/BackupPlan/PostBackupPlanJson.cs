/*
 * Wraps one plan as Data with an action string and an integer wait, serialized under the keys
 * shown, and derives from BaseJsonObject.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan
{
    using System;

    using Newtonsoft.Json;

    using GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan;

    public class PostBackupPlanJson : BaseJsonObject
    {
        [JsonProperty("action")]
        public string Action { get; set; }

        [JsonProperty("data")]
        public Data Data { get; set; }

        [JsonProperty("wait")]
        public int Wait { get; set; }
    }
}
