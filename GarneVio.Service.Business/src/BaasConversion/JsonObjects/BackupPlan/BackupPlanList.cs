/*
 * Wraps an array of Datum plan entries under data, together with a subscriptionTarget string.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan
{
    using Newtonsoft.Json.Linq;

    using Newtonsoft.Json;

    public class BackupPlanList
    {
        [JsonProperty("data")]
        public BackupPlan.Datum[] Data{ get; set; }

        [JsonProperty("subscriptionTarget")]
        public string SubscriptionTarget { get; set; }
    }
}
