/*
 * Schedule body for a BackupSchedule or an Item, holding the Alarm triggers plus retry, delay and
 * wake settings.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
    using Newtonsoft.Json.Linq;

    using Newtonsoft.Json;

    public class Schedule
    {
        [JsonProperty("unique")]
        public bool Unique { get; set; }

        [JsonProperty("retryPeriod")]
        public int RetryPeriod { get; set; }

        /// <summary>
        /// Holds the triggers that Alarm's constructors build.
        /// </summary>
        [JsonProperty("alarms")]
        public Alarm[] Alarms { get; set; }

        [JsonProperty("preventFromSleeping")]
        public bool PreventFromSleeping { get; set; }

        [JsonProperty("conditions")]
        public object[] Conditions { get; set; }

        /// <summary>
        /// This is a string here, whereas RetentionSchedule keeps the same key as an int.
        /// </summary>
        [JsonProperty("waitActionType")]
        public string WaitActionType { get; set; }

        [JsonProperty("maxDelayPeriod")]
        public int MaxDelayPeriod { get; set; }

        [JsonProperty("maxRetries")]
        public int MaxRetries { get; set; }
    }
}
