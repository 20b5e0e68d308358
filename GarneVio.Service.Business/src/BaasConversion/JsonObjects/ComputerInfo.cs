/*
 * Identifies a computer by integer external id, name and integer user id, serialized with
 * snake_case keys, and derives from BaseJsonObject.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects
{
    using Newtonsoft.Json;

    public class ComputerInfo : BaseJsonObject
    {
        [JsonProperty("external_id")]
        public int ExternalId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("user_id")]
        public int UserId { get; set; }
    }
}
