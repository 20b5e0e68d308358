/*
 * Schedule data attached to a retention Rule. The constructor sets MaxDelayPeriod to -1, empty
 * alarm and condition arrays, WaitActionType to 2 and PreventFromSleeping to true. Unique,
 * RetryPeriod and MaxRetries stay false or 0.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
	using Newtonsoft.Json.Linq;

	using Newtonsoft.Json;

	public class RetentionSchedule
	{
		public RetentionSchedule()
		{
			MaxDelayPeriod = -1;
			// Uses empty arrays rather than null, so the JSON carries [] for both keys.
			Alarms = new object[] { };
			Conditions = new object[] { };
			WaitActionType = 2;
			PreventFromSleeping = true;
		}

		[JsonProperty("conditions")]
		public object[] Conditions { get; set; }

		[JsonProperty("unique")]
		public bool Unique { get; set; }

		[JsonProperty("preventFromSleeping")]
		public bool PreventFromSleeping { get; set; }

		[JsonProperty("waitActionType")]
		public int WaitActionType { get; set; }

		[JsonProperty("alarms")]
		public object[] Alarms { get; set; }

		[JsonProperty("maxDelayPeriod")]
		public int MaxDelayPeriod { get; set; }

		[JsonProperty("retryPeriod")]
		public int RetryPeriod { get; set; }

		[JsonProperty("maxRetries")]
		public int MaxRetries { get; set; }
	}
}
