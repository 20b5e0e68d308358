/*
 * Time of day as integer hour, minute and second, the same fields as StartTime in a different key
 * order.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlanv4
{
    using Newtonsoft.Json.Linq;

    using Newtonsoft.Json;

    public class StartAt
    {
        [JsonProperty("second")]
        public int Second { get; set; }

        [JsonProperty("hour")]
        public int Hour { get; set; }

        [JsonProperty("minute")]
        public int Minute { get; set; }
    }
}
