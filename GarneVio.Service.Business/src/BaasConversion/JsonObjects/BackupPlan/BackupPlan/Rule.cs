/*
 * Retention rule of a stage. The parameterless constructor leaves all members at their defaults,
 * with the nested objects null. Rule(int) sets AfterBackup, puts the given number of days into
 * DeleteOlderThan, zeroes DeleteYoungerThan and the numeric limits, and attaches a default
 * RetentionSchedule.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan
{
    using Newtonsoft.Json.Linq;
    using System;

    using Newtonsoft.Json;

    public class Rule
    {
		public Rule()
		{

		}

		/// <summary>
		/// For example, Rule(30) serializes deleteOlderThan as value 30 with type days, plus a
		/// retention schedule whose maxDelayPeriod is -1.
		/// </summary>
		public Rule(int retentionDays)
		{
			AfterBackup = true;
			BackupCountUpperLimit = 0;
			// BackupSetIndex has no null handling, so this null is written to the JSON as a null
			// value.
			BackupSetIndex = null;
			BackupUpperLimitSize = 0;
			BeforeBackup = false;
			ConsolidateBackup = false;
			DeleteOlderThan = new DeleteOlderThan
			{
				Type = "days",
				Value = retentionDays
			};
			DeleteYoungerThan = new DeleteYoungerThan
			{
				Type = "days",
				Value = 0
			};
			OnSchedule = false;
			RetentionSchedule = new RetentionSchedule();
			StagingOperationType = 0;
		}

        [JsonProperty("deleteOlderThan")]
        public DeleteOlderThan DeleteOlderThan { get; set; }

        [JsonProperty("backupCountUpperLimit")]
        public int BackupCountUpperLimit { get; set; }

        [JsonProperty("backupSetIndex")]
        public object BackupSetIndex { get; set; }

        [JsonProperty("beforeBackup")]
        public bool BeforeBackup { get; set; }

        [JsonProperty("onSchedule")]
        public bool OnSchedule { get; set; }

        [JsonProperty("deleteYongerThan")]
        public DeleteYoungerThan DeleteYoungerThan { get; set; }

        [JsonProperty("retentionSchedule")]
        public RetentionSchedule RetentionSchedule { get; set; }

        [JsonProperty("afterBackup")]
        public bool AfterBackup { get; set; }

        [JsonProperty("consolidateBackup")]
        public bool ConsolidateBackup { get; set; }

        [JsonProperty("stagingOperationType")]
        public int StagingOperationType { get; set; }

        [JsonProperty("backupUpperLimitSize")]
        public int BackupUpperLimitSize { get; set; }
    }
}
