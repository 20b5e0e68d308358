/*
 * Describes the backup plan JSON tree that Json.NET reads and writes. BackupPlanV4 holds an array
 * of full plan entries (Datum), each with scheme, destination stages and Options, while
 * BackupPlans holds only id and name pairs. Within this file only BackupPlans, BackupPlanV4,
 * Options and PlanIdInput derive from BaseJsonObject, so only they get its JSON ToString. Every
 * property carries an explicit JSON name, so a C# name can change freely but the string must keep
 * matching the key; numbers and flags absent from the input read as 0 or false.
 */
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlanv4
{
    using System;
    using Newtonsoft.Json;


    /// <summary>
    /// Pairs the list of encryption type names with the chosen value; nothing in this class checks
    /// that the value matches one of the listed types.
    /// </summary>
    public class ArchiveProtection
    {
        [JsonProperty(PropertyName = "availableEncryptionTypes")]
        public string[] AvailableEncryptionTypes { get; set; }
        
        [JsonProperty(PropertyName = "value")]
        public Value Value { get; set; }
    }
    
    /// <summary>
    /// One scheduling choice, given by its type string plus an interval that some types leave out.
    /// </summary>
    public class AvailableScheduling
    {
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        /// <summary>
        /// With NullValueHandling.Ignore a null interval is dropped from the output, so an entry
        /// without one serializes as {"type":...} rather than carrying "interval":null.
        /// </summary>
        [JsonProperty(PropertyName = "interval", NullValueHandling = NullValueHandling.Ignore)]
        public Interval Interval { get; set; }
    }
    
    /// <summary>
    /// Light plan list: each entry carries only id and name, enough to pick a plan before loading
    /// its full BackupPlanV4 form.
    /// </summary>
    public class BackupPlans : BaseJsonObject
    {
        [JsonProperty(PropertyName = "data")]
        public DatumSmall[] Data { get; set; }
    }

    /// <summary>
    /// Full plan list; an empty "data" array reads as a zero-length array, while a missing key
    /// leaves Data null, so callers must handle both.
    /// </summary>
    public class BackupPlanV4 : BaseJsonObject
    {
        [JsonProperty(PropertyName = "data")]
        public Datum[] Data { get; set; }
    }

    /// <summary>
    /// Speed limit as a number whose meaning depends on the mode string read with it.
    /// </summary>
    public class BackupSpeed
    {
        [JsonProperty(PropertyName = "value")]
        public int Value { get; set; }

        [JsonProperty(PropertyName = "mode")]
        public string Mode { get; set; }
    }
    
    /// <summary>
    /// Retention cleanup rule: a type string plus an array of time entries.
    /// </summary>
    public class Cleanup
    {
        [JsonProperty(PropertyName = "time")]
        public Time[] Time { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
    }
    
    /// <summary>
    /// Retry settings on error; the flag, the count and the time frame are read separately, and
    /// nothing here makes the count or frame depend on reattemptOnError being true.
    /// </summary>
    public class CommonErrorHandling
    {
        [JsonProperty(PropertyName = "silentMode")]
        public bool SilentMode { get; set; }

        [JsonProperty(PropertyName = "reattemptOnError")]
        public bool ReattemptOnError { get; set; }

        [JsonProperty(PropertyName = "reattemptsCount")]
        public int ReattemptsCount { get; set; }

        [JsonProperty(PropertyName = "reattemptTimeFrame")]
        public ReattemptTimeFrame ReattemptTimeFrame { get; set; }
    }
    
    /// <summary>
    /// Selection of items to back up, with the rules chosen and the rule names on offer, plus type
    /// and access strings.
    /// </summary>
    public class Content
    {
        [JsonProperty(PropertyName = "items")]
        public Item[] Items { get; set; }

        /// <summary>
        /// Typed as object, so Json.NET fills each element with whatever token it finds (JObject,
        /// JValue and so on) and writes it back unchanged.
        /// </summary>
        [JsonProperty(PropertyName = "selectedRules")]
        public object[] SelectedRules { get; set; }

        [JsonProperty(PropertyName = "availableRules")]
        public string[] AvailableRules { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "access")]
        public string Access { get; set; }
    }
    
    /// <summary>
    /// One complete plan: its id and name plus the source, scheme, destination, state and options
    /// sections, each mapped by its own class.
    /// </summary>
    public class Datum
    {
        [JsonProperty(PropertyName = "sourceConfiguration")]
        public SourceConfiguration SourceConfiguration { get; set; }
        
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
        
        [JsonProperty(PropertyName = "schemeConfiguration")]
        public SchemeConfiguration SchemeConfiguration { get; set; }
        
        [JsonProperty(PropertyName = "planName")]
        public string PlanName { get; set; }
        
        [JsonProperty(PropertyName = "state")]
        public State State { get; set; }
        
        [JsonProperty(PropertyName = "destinationConfiguration")]
        public DestinationConfiguration DestinationConfiguration { get; set; }
        
        [JsonProperty(PropertyName = "options")]
        public Options Options { get; set; }
    }

    /// <summary>
    /// Id and name of one plan as listed in BackupPlans.
    /// </summary>
    public class DatumSmall
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// Ordered destination stages plus an untyped issues array read as raw JSON tokens.
    /// </summary>
    public class DestinationConfiguration
    {
        [JsonProperty(PropertyName = "issues")]
        public object[] Issues { get; set; }

        [JsonProperty(PropertyName = "stages")]
        public Stage[] Stages { get; set; }
    }
    
    /// <summary>
    /// Start and end of a schedule's validity, each held as separate year, month and day numbers.
    /// </summary>
    public class EffectiveDates
    {
        [JsonProperty(PropertyName = "from")]
        public From From { get; set; }

        [JsonProperty(PropertyName = "to")]
        public To To { get; set; }
    }
    
    /// <summary>
    /// Wraps the common retry settings together with the bad-sector flag.
    /// </summary>
    public class ErrorHandling
    {
        [JsonProperty(PropertyName = "commonErrorHandling")]
        public CommonErrorHandling CommonErrorHandling { get; set; }

        [JsonProperty(PropertyName = "ignoreBadSectors")]
        public bool IgnoreBadSectors { get; set; }
    }
    
    /// <summary>
    /// Masks are kept as plain strings; nothing here parses or checks them.
    /// </summary>
    public class Exclusions
    {
        [JsonProperty(PropertyName = "excludeSystem")]
        public bool ExcludeSystem { get; set; }

        [JsonProperty(PropertyName = "exclusionMasks")]
        public string[] ExclusionMasks { get; set; }

        [JsonProperty(PropertyName = "inclusionMasks")]
        public string[] InclusionMasks { get; set; }

        [JsonProperty(PropertyName = "excludeHidden")]
        public bool ExcludeHidden { get; set; }
    }
    
    public class FileLevelSnapshot
    {
        [JsonProperty(PropertyName = "mode")]
        public string Mode { get; set; }
    }
    
    /// <summary>
    /// Plain integers with no date check, so day 31 in month 2 is kept as given; a missing key
    /// reads as 0.
    /// </summary>
    public class From
    {
        [JsonProperty(PropertyName = "year")]
        public int Year { get; set; }

        [JsonProperty(PropertyName = "month")]
        public int Month { get; set; }

        [JsonProperty(PropertyName = "day")]
        public int Day { get; set; }
    }
    
    /// <summary>
    /// A number that only has meaning together with its type string, which names the unit.
    /// </summary>
    public class Interval
    {
        [JsonProperty(PropertyName = "value")]
        public int Value { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
    }
    
    /// <summary>
    /// One selected item, with its name, full path, id and machine id.
    /// </summary>
    public class Item
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "machineId")]
        public string MachineId { get; set; }

        [JsonProperty(PropertyName = "fullPath")]
        public string FullPath { get; set; }

        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
    }
    
    /// <summary>
    /// A path string paired with a type string that says how to read it.
    /// </summary>
    public class Location
    {
        [JsonProperty(PropertyName = "path")]
        public string Path { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
    }
    
    /// <summary>
    /// Derives from BaseJsonObject, so an options block can be serialized on its own through
    /// ToString as well as inside a Datum.
    /// </summary>
    public class Options : BaseJsonObject
    {
        [JsonProperty(PropertyName = "operationPriority")]
        public string OperationPriority { get; set; }

        [JsonProperty(PropertyName = "prePostDataCommands")]
        public PrePostDataCommands PrePostDataCommands { get; set; }

        [JsonProperty(PropertyName = "backupSpeed")]
        public BackupSpeed BackupSpeed { get; set; }

        [JsonProperty(PropertyName = "errorHandling")]
        public ErrorHandling ErrorHandling { get; set; }

        [JsonProperty(PropertyName = "weeklyBackupDay")]
        public string WeeklyBackupDay { get; set; }

        [JsonProperty(PropertyName = "scheduling")]
        public Scheduling Scheduling { get; set; }

        [JsonProperty(PropertyName = "availableScheduling")]
        public AvailableScheduling[] AvailableScheduling { get; set; }

        [JsonProperty(PropertyName = "vssFlags")]
        public VssFlags VssFlags { get; set; }

        [JsonProperty(PropertyName = "prePostCommands")]
        public PrePostCommands PrePostCommands { get; set; }

        [JsonProperty(PropertyName = "specificOptions")]
        public SpecificOption[] SpecificOptions { get; set; }

        [JsonProperty(PropertyName = "archiveProtection")]
        public ArchiveProtection ArchiveProtection { get; set; }

        [JsonProperty(PropertyName = "windowsEventLog")]
        public WindowsEventLog WindowsEventLog { get; set; }
    }
    
    /// <summary>
    /// Same value-and-type pair as Interval, kept as a separate class.
    /// </summary>
    public class Period
    {
        [JsonProperty(PropertyName = "value")]
        public int Value { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
    }

    /// <summary>
    /// DraftId is written under the key "PlanID"; Json.NET matches keys case-insensitively when
    /// reading but writes that exact spelling, which differs from the "planId" used by PlanIdInput.
    /// </summary>
    public class Plan
    {
        [JsonProperty(PropertyName = "PlanID")]
        public string DraftId { get; set; }
    }

    /// <summary>
    /// Single-field body carrying a plan id under "planId".
    /// </summary>
    public class PlanIdInput : BaseJsonObject
    {
        [JsonProperty(PropertyName = "planId")]
        public string PlanId { get; set; }
    }

    /// <summary>
    /// Same fields as PreCommands, declared as a separate type, so a change to one does not carry
    /// over to the other.
    /// </summary>
    public class PostCommands
    {
        [JsonProperty(PropertyName = "commandArguments")]
        public string CommandArguments { get; set; }

        [JsonProperty(PropertyName = "continueOnCommandError")]
        public bool ContinueOnCommandError { get; set; }

        [JsonProperty(PropertyName = "waitCommandComplete")]
        public bool WaitCommandComplete { get; set; }

        [JsonProperty(PropertyName = "workingDirectory")]
        public string WorkingDirectory { get; set; }

        [JsonProperty(PropertyName = "command")]
        public string Command { get; set; }
    }
    
    /// <summary>
    /// A command line with its arguments, working directory, and flags for waiting on it and
    /// continuing after it fails.
    /// </summary>
    public class PreCommands
    {
        [JsonProperty(PropertyName = "commandArguments")]
        public string CommandArguments { get; set; }

        [JsonProperty(PropertyName = "continueOnCommandError")]
        public bool ContinueOnCommandError { get; set; }

        [JsonProperty(PropertyName = "waitCommandComplete")]
        public bool WaitCommandComplete { get; set; }

        [JsonProperty(PropertyName = "workingDirectory")]
        public string WorkingDirectory { get; set; }

        [JsonProperty(PropertyName = "command")]
        public string Command { get; set; }
    }
    
    /// <summary>
    /// Pre and post commands, each with its own use flag plus useDefaultCommands; the objects are
    /// kept even when their flag is false.
    /// </summary>
    public class PrePostCommands
    {
        [JsonProperty(PropertyName = "preCommands")]
        public PreCommands PreCommands { get; set; }

        [JsonProperty(PropertyName = "usePreCommands")]
        public bool UsePreCommands { get; set; }

        [JsonProperty(PropertyName = "postCommands")]
        public PostCommands PostCommands { get; set; }

        [JsonProperty(PropertyName = "useDefaultCommands")]
        public bool UseDefaultCommands { get; set; }

        [JsonProperty(PropertyName = "usePostCommands")]
        public bool UsePostCommands { get; set; }
    }
    
    /// <summary>
    /// Same shape as PrePostCommands but a separate type, stored under the "prePostDataCommands"
    /// key of Options.
    /// </summary>
    public class PrePostDataCommands
    {
        [JsonProperty(PropertyName = "preCommands")]
        public PreCommands PreCommands { get; set; }

        [JsonProperty(PropertyName = "usePreCommands")]
        public bool UsePreCommands { get; set; }

        [JsonProperty(PropertyName = "postCommands")]
        public PostCommands PostCommands { get; set; }

        [JsonProperty(PropertyName = "useDefaultCommands")]
        public bool UseDefaultCommands { get; set; }

        [JsonProperty(PropertyName = "usePostCommands")]
        public bool UsePostCommands { get; set; }
    }
    
    /// <summary>
    /// Length of the retry window, as a number plus a unit type string.
    /// </summary>
    public class ReattemptTimeFrame
    {
        [JsonProperty(PropertyName = "value")]
        public int Value { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
    }
    
    /// <summary>
    /// The chosen cleanup rule alongside lists of backup set names and retention type names.
    /// </summary>
    public class RetentionConfiguration
    {
        [JsonProperty(PropertyName = "cleanup")]
        public Cleanup Cleanup { get; set; }

        [JsonProperty(PropertyName = "availableBackupSets")]
        public string[] AvailableBackupSets { get; set; }

        [JsonProperty(PropertyName = "availableRetentionTypes")]
        public string[] AvailableRetentionTypes { get; set; }
    }
    
    /// <summary>
    /// Calendar schedule: a type string, day names, a start time and the date range in which it
    /// applies.
    /// </summary>
    public class Schedule
    {
        [JsonProperty(PropertyName = "daysOfWeek")]
        public string[] DaysOfWeek { get; set; }

        [JsonProperty(PropertyName = "startAt")]
        public StartAt StartAt { get; set; }

        [JsonProperty(PropertyName = "effectiveDates")]
        public EffectiveDates EffectiveDates { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
    }
    
    /// <summary>
    /// The plan's chosen scheduling; like AvailableScheduling, it leaves "interval" out of the
    /// output when it is null.
    /// </summary>
    public class Scheduling
    {
        [JsonProperty(PropertyName = "interval", NullValueHandling = NullValueHandling.Ignore)]
        public Interval Interval { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
    }

    /// <summary>
    /// The chosen scheme, the list of scheme type names and an untyped issues array.
    /// </summary>
    public class SchemeConfiguration
    {
        [JsonProperty(PropertyName = "issues")]
        public object[] Issues { get; set; }

        [JsonProperty(PropertyName = "scheme")]
        public Scheme Scheme { get; set; }

        [JsonProperty(PropertyName = "availableSchemeTypes")]
        public string[] AvailableSchemeTypes { get; set; }
    }
}
