/*
 * One entry of Parameters.Items, pairing a Kind with its Schedule.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
	using Newtonsoft.Json.Linq;

	using Newtonsoft.Json;

	public class Item
	{
		[JsonProperty("kind")]
		public Kind Kind { get; set; }

		[JsonProperty("schedule")]
		public Schedule Schedule { get; set; }
	}
}
