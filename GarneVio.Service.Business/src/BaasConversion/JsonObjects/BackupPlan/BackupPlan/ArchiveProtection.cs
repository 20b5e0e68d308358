/*
 * Carries archive password settings. The only constructor needs a password, sets Algorithm to 3
 * and sets UsePassword to true for any password passed in, null included.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
    using Newtonsoft.Json.Linq;

    using Newtonsoft.Json;

    public class ArchiveProtection
    {
        [JsonProperty("algorithm")]
        public int Algorithm { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("usePassword")]
        public bool UsePassword { get; set; }

        public ArchiveProtection(string password)
        {
            Algorithm = 3;
            Password = password;
            UsePassword = true;
        }
    }
}
