/*
 * Models a scheme with a type and a schedule. The schedule's type is sent along with whichever
 * optional parts apply, and each null part is left out of written JSON.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.Scheme
{
    using Newtonsoft.Json;

    public class SchemeJson : BaseJsonObject
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("schedule")]
        public ScheduleV4 Schedule { get; set; }
    }

    public class ScheduleV4
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("daysOfWeek", NullValueHandling = NullValueHandling.Ignore)]
        public string[] DaysOfWeek { get; set; }

        /// <summary>
        /// The JSON name keeps the spelling occurence while the property is spelled Occurrence;
        /// changing either one breaks the mapping.
        /// </summary>
        [JsonProperty("occurence", NullValueHandling = NullValueHandling.Ignore)]
        public string[] Occurrence { get; set; }

        [JsonProperty("startAt", NullValueHandling = NullValueHandling.Ignore)]
        public SchemeTime StartAt { get; set; }

        /// <summary>
        /// RepeatInterval pairs a type string with an integer value, and the value is written even
        /// when zero.
        /// </summary>
        [JsonProperty("repeatInterval", NullValueHandling = NullValueHandling.Ignore)]
        public RepeatInterval RepeatInterval { get; set; }

        [JsonProperty("from", NullValueHandling = NullValueHandling.Ignore)]
        public SchemeTime From { get; set; }

        [JsonProperty("to", NullValueHandling = NullValueHandling.Ignore)]
        public SchemeTime To { get; set; }
    }

    public class SchemeTime
    {
        /// <summary>
        /// Hour and minute are plain ints with no range check here.
        /// </summary>
        [JsonProperty("hour")]
        public int Hour { get; set; }

        [JsonProperty("minute")]
        public int Minute { get; set; }
    }

    public class RepeatInterval
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("value")]
        public int Value { get; set; }
    }
}
