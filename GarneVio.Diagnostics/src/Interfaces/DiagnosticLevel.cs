namespace GarneVio.Diagnostics.Interfaces
{
    public enum DiagnosticLevel
    {
        BelowLow,
        Low,
        Low_Medium,
        Medium,
        Medium_High,
        High,
        High_Paranoid,
        Paranoid,
        Events,

        // Names the callers use, logged as Low
        Info = Low,
        INFO = Low,
        ModuleInfo = Low,
        Management = Low,
        Log = Low,
        System = Low,
        Watchdog = Low,
        Execution = Low,

        // Names the callers use, logged as Medium
        Trace = Medium,
        Verbose = Medium,
        VERBOSE = Medium,
        VerboseDebug = Medium,
        Debug = Medium,
        DEBUG = Medium,
        DebugInfo = Medium,
        DebugMessage = Medium,
        FunctionsInput = Medium,
        OnEnter = Medium,
        OnExit = Medium,
        METHODS = Medium,
        Detailed = Medium,
        Intensive = Medium,
        HighlyVerbose = Medium,
        Finest = Medium,
        Fine = Medium,
        FULL = Medium,
        Extended = Medium,
        All = Medium,
        Middle = Medium,

        // Names the callers use, logged as High
        Warn = High,
        Warning = High,

        // Names the callers use, logged as High_Paranoid
        Error = High_Paranoid,
        Exceptions = High_Paranoid,
        Critical = High_Paranoid,
        Hard = High_Paranoid,
        ErrorRedFlag = High_Paranoid,

        // Names the callers use, logged as Paranoid
        Fatal = Paranoid
    }
}
