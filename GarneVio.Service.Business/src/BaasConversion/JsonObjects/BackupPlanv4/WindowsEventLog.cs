/*
 * Event log tracing settings: a trace state flag, a trace level string, and a flag for whether a
 * global configuration is used.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlanv4
{
    using Newtonsoft.Json.Linq;

    using Newtonsoft.Json;

    public class WindowsEventLog
    {
        [JsonProperty("traceState")]
        public bool TraceState { get; set; }

        [JsonProperty("traceLevel")]
        public string TraceLevel { get; set; }

        [JsonProperty("isGlobalConfigurationUsed")]
        public bool IsGlobalConfigurationUsed { get; set; }
    }
}
