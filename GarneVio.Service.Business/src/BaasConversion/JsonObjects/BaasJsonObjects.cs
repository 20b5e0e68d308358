/*
 * Plain data classes that Json.NET maps to and from JSON, each property tied to its wire name by
 * JsonProperty, such as access_token or migration_status. Some derive from BaseJsonObject and some
 * do not. Three of them wrap a data array, two of those sharing the DatumV4 element type.
 * Properties marked NullValueHandling.Ignore are left out of written JSON while null; the others
 * are written as null.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects
{
    using Newtonsoft.Json;

    public class PostLoginJson : BaseJsonObject
    {
        /// <summary>
        /// With no parameterless constructor, Json.NET deserializing this type calls this one,
        /// matching username and password to the JSON property names.
        /// </summary>
        public PostLoginJson(string username, string password)
        {
            UserName = username;
            Password = password;
        }

        [JsonProperty("username")]
        public string UserName { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }
    }

    public class PostRemoteConnectionJson : BaseJsonObject
    {
        public PostRemoteConnectionJson(string accessToken)
        {
            AccessToken = accessToken;
        }

        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }

    public class TcpEndpoint
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("host")]
        public string Host { get; set; }

        [JsonProperty("port")]
        public int Port { get; set; }
    }

    public class ComputerMigrationInfo : BaseJsonObject
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// migration_status is read as a bare number; no enum names its values here.
        /// </summary>
        [JsonProperty("migration_status")]
        public int MigrationStatus { get; set; }
    }

    public class AlnotroLogEntity : BaseJsonObject
    {
        public AlnotroLogEntity(string log)
        {
            Log = log;
        }

        [JsonProperty("log")]
        public string Log { get; set; }
    }

    public class GetResourcesJson
    {
        /// <summary>
        /// Elements are the Datum type from the BackupPlan namespace, unlike the DatumV4 arrays
        /// below.
        /// </summary>
        [JsonProperty("data")]
        public BackupPlan.BackupPlan.Datum[] Data { get; set; }
    }

    public class DatumV4
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("parentId")]
        public string ParentId { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// ip is an array, so one entry can list several addresses.
        /// </summary>
        [JsonProperty("ip")]
        public string[] Ip { get; set; }
    }

    public class GetResourcesWithPluginsJson
    {
        [JsonProperty("data")]
        public DatumV4[] Data { get; set; }
    }

    public class ResourcesList
    {
        [JsonProperty("data")]
        public DatumV4[] Data { get; set; }
    }

    public class NetworkCredentials : BaseJsonObject
    {
        /// <summary>
        /// Address and category are omitted from written JSON while null; username and password are
        /// always written, as null if unset.
        /// </summary>
        [JsonProperty("address", NullValueHandling = NullValueHandling.Ignore)]
        public string Address { get; set; }

        [JsonProperty("category", NullValueHandling = NullValueHandling.Ignore)]
        public string Category { get; set; }

        [JsonProperty("username")]
        public string UserName { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        /// <summary>
        /// Nullable, so leaving it unset drops obscured from the JSON instead of writing false.
        /// </summary>
        [JsonProperty("obscured", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Obscured { get; set; }
    }

    public class PlanDraft : BaseJsonObject
    {
        [JsonProperty("sourceType")]
        public string SourceType { get; set; }

        [JsonProperty("resourcesIds")]
        public string[] ResourcesIds { get; set; }
    }

    public class PlanDraftResponse
    {
        /// <summary>
        /// Bound to DraftID in this capitalization, unlike the draftId sent in CreatePlanObject.
        /// </summary>
        [JsonProperty("DraftID")]
        public string DraftID { get; set; }
    }

    public class PlanNameObject : BaseJsonObject
    {
        [JsonProperty("planName")]
        public string PlanName { get; set; }
    }

    public class CreatePlanObject : BaseJsonObject
    {
        [JsonProperty("draftId")]
        public string DraftId { get; set; }
    }

    public class LocationJson : BaseJsonObject
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// path is left out while null, so a location can be sent with its type alone.
        /// </summary>
        [JsonProperty("path", NullValueHandling = NullValueHandling.Ignore)]
        public string Path { get; set; }
    }

    public class SqlCredentialsJson : BaseJsonObject
    {
        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("category")]
        public string Category { get; set; }

        [JsonProperty("machineId")]
        public string MachineId { get; set; }

        [JsonProperty("username")]
        public string UserName { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }
    }

    /// <summary>
    /// Adds a path and machineId to a username and password; all four are written even when null.
    /// </summary>
    public class ResolveNetworkResourceObject : BaseJsonObject
    {
        [JsonProperty("path")]
        public string Path { get; set; }

        [JsonProperty("machineId")]
        public string MachineId { get; set; }

        [JsonProperty("username")]
        public string UserName { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }
    }
}
