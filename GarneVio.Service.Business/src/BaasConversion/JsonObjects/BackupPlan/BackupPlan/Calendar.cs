/*
 * Describes the days on which a trigger repeats. Both Alarm constructors set Type to weekly and
 * WeekInterval to 0 and never set Month or Weeks, so those serialize as 0, since int properties
 * are never null.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
    using Newtonsoft.Json.Linq;
    using System;

    using Newtonsoft.Json;

    public class Calendar
    {
        [JsonProperty("weekInterval", NullValueHandling = NullValueHandling.Ignore)]
        public int WeekInterval { get; set; }

        [JsonProperty("days", NullValueHandling = NullValueHandling.Ignore)]
        public int Days { get; set; }

        [JsonProperty("month", NullValueHandling = NullValueHandling.Ignore)]
        public int Month { get; set; }

        [JsonProperty("weeks", NullValueHandling = NullValueHandling.Ignore)]
        public int Weeks { get; set; }

        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }
    }
}
