/*
 * Scheme parameters. BackupSchedule and BackupTypeRule are left out of the JSON when null, while
 * Items is always written, as null if unset.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
	using Newtonsoft.Json.Linq;

	using Newtonsoft.Json;

	public class Parameters
	{
        [JsonProperty("backupSchedule", NullValueHandling = NullValueHandling.Ignore)]
        public BackupSchedule BackupSchedule { get; set; }

		[JsonProperty("backupTypeRule", NullValueHandling = NullValueHandling.Ignore)]
		public string BackupTypeRule { get; set; }

		[JsonProperty("items")]
		public Item[] Items { get; set; }
	}
}
