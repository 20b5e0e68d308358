/*
 * Repeat settings within a day. The constructor sets interval 0 and end time 23:59:59, which
 * Alarm's interval constructor overrides.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
	using Newtonsoft.Json.Linq;

	using Newtonsoft.Json;

	public class RepeatAtDay
	{
		public RepeatAtDay()
		{
			TimeInterval = 0;
			EndTime = new EndTime
			{
				Hour = 23,
				Minute = 59,
				Second = 59
			};
		}

		[JsonProperty("endTime")]
		public EndTime EndTime { get; set; }

		[JsonProperty("timeInterval")]
		public int TimeInterval { get; set; }
	}
}
