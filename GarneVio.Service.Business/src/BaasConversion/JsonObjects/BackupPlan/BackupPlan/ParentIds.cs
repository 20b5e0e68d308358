/*
 * Binds only the one numeric key shown, as an untyped value.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
    using Newtonsoft.Json.Linq;

    using Newtonsoft.Json;

    public class ParentIds
    {
        [JsonProperty("13541")]
        public object Property13541 { get; set; }
    }
}
