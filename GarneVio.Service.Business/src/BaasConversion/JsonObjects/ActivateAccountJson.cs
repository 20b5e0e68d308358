/*
 * Builds the JSON body that sends a password with md5_hashed set to 0 and wait set to 20; the
 * constructor fixes those two values, but their setters can change them before serializing.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects
{
    using Newtonsoft.Json;
 
    public class ActivateAccountJson : BaseJsonObject
    {
        public ActivateAccountJson(string password)
        {
            Password = password;
            Md5Hashed = 0;
            Wait = 20;
        }

        [JsonProperty(PropertyName = "password")]
        public string Password { get; set; }

        [JsonProperty(PropertyName = "md5_hashed")]
        public int Md5Hashed { get; set; }

        [JsonProperty(PropertyName = "wait")]
        public int Wait { get; set; }
    }
}
