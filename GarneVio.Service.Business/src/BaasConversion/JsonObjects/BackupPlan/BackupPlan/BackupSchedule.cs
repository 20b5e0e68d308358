/*
 * Pairs a Kind with a Schedule; Item has the same two keys and types.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
	using Newtonsoft.Json.Linq;

	using Newtonsoft.Json;

	public class BackupSchedule
	{
		[JsonProperty("kind")]
		public Kind Kind { get; set; }

		[JsonProperty("schedule")]
		public Schedule Schedule { get; set; }
	}
}
