/*
 * Distribution settings of an Alarm. The constructor disables distribution and sets interval and
 * method to 0, and both Alarm constructors use it unchanged.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
	using Newtonsoft.Json.Linq;

	using Newtonsoft.Json;

	public class Distribution
	{
		public Distribution()
		{
			Enabled = false;
			Interval = 0;
			Method = 0;
		}

		[JsonProperty("enabled")]
		public bool Enabled { get; set; }

		[JsonProperty("interval")]
		public int Interval { get; set; }

		[JsonProperty("method")]
		public int Method { get; set; }
	}
}
