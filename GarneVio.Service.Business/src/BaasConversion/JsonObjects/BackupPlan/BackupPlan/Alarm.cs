/*
 * Models one schedule trigger for Newtonsoft.Json, with nested date, time, repeat, distribution
 * and calendar objects. One constructor builds a weekly trigger that fires at a start time on the
 * given days. The other builds a trigger that repeats on an interval between a start and an end
 * time. Both fill every nested object and set every flag, so a built instance serializes with no
 * null members.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
    using Newtonsoft.Json.Linq;
    using System;

    using Newtonsoft.Json;

    public class Alarm
    {
		/// <summary>
		/// Leaves every nested object null; an instance built this way, for example by
		/// deserialization, writes those members as null when serialized.
		/// </summary>
		public Alarm()
		{

		}

		/// <summary>
		/// Passes days into Calendar.Days unchanged and keeps the default RepeatAtDay, whose
		/// interval is 0 and end time 23:59:59. For example, (5, 2, 30) starts at 02:30:00.
		/// </summary>
		public Alarm(int days, int starthours, int startminutes)
		{    
			this.BeginDate = new BeginDate
			{
				Day = 0,
				Month = 0,
				Year = 0
			};

			this.EndDate = new EndDate
			{
				Day = 0,
				Month = 0,
				Year = 0
			};


			this.RepeatAtDay = new RepeatAtDay();

			this.StartTime = new StartTime
			{
				Hour = starthours,
				Minute = startminutes,
				Second = 0
			};

			this.Distribution = new Distribution();

			this.Calendar = new Calendar
			{
				Days = days,
                Type = "weekly",
                WeekInterval = 0
			};

			MachineWake = false;
			OnceADayFlag = false;
			SkipOccurrences = 0;
			StartTimeDelay = 0;
			Type = "time";
			UtcBasedSettings = false;
		}

		public Alarm(int startHour, int startMinute, int endHour, int endMinute, int interval)
		{

			this.BeginDate = new BeginDate
			{
				Day = 0,
				Month = 0,
				Year = 0
			};

			this.EndDate = new EndDate
			{
				Day = 0,
				Month = 0,
				Year = 0
			};


			// The parameterless RepeatAtDay constructor runs first and sets 23:59:59, then this
			// initializer replaces EndTime. Its Second stays 0, so (9, 30, 17, 0, n) gives a
			// window from 09:30:00 to 17:00:00.
			this.RepeatAtDay = new RepeatAtDay
			{
				TimeInterval = interval,
				EndTime = new EndTime
				{
					Hour = endHour,
					Minute = endMinute
				}
			};

			this.StartTime = new StartTime
			{
				Hour = startHour,
				Minute = startMinute,
				Second = 0
			};

			this.Distribution = new Distribution();

			this.Calendar = new Calendar
			{
				Days = 0,
                Type = "weekly",
                WeekInterval = 0
			};

			MachineWake = false;
			OnceADayFlag = false;
			SkipOccurrences = 0;
			StartTimeDelay = 0;
			Type = "time";
			UtcBasedSettings = false;
		}

        [JsonProperty("beginDate")]
        public BeginDate BeginDate { get; set; }

        [JsonProperty("endDate")]
        public EndDate EndDate { get; set; }

        [JsonProperty("repeatAtDay")]
        public RepeatAtDay RepeatAtDay { get; set; }

        [JsonProperty("startTime")]
        public StartTime StartTime { get; set; }

        [JsonProperty("distribution")]
        public Distribution Distribution { get; set; }

        [JsonProperty("calendar")]
        public Calendar Calendar { get; set; }

        [JsonProperty("machineWake")]
        public bool MachineWake { get; set; }

        [JsonProperty("onceADayFlag")]
        public bool OnceADayFlag { get; set; }

        [JsonProperty("skipOccurrences")]
        public int SkipOccurrences { get; set; }

        [JsonProperty("startTimeDelay")]
        public int StartTimeDelay { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("utcBasedSettings")]
        public bool UtcBasedSettings { get; set; }
    }
}
