/*
 * JSON body made of an action string, a string array under "data" and an integer wait, written
 * under lowercase key names.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects
{
    using System;
    using Newtonsoft.Json;

    public class BackupPlanActivation : BaseJsonObject
    {
        [JsonProperty(PropertyName = "action")]
        public string Action { get; set; }

        [JsonProperty(PropertyName = "data")]
        public string[] Data { get; set; }
       
        [JsonProperty(PropertyName = "wait")]
        public int Wait { get; set; }
    }
}
