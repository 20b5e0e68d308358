namespace GarneVio.Business.Backuper
{
    /// <summary>
    /// Describe backup resource file
    /// </summary>
    public enum ResourceFileType
    {
        /// <summary>
        /// REsource type undefined
        /// </summary>
        Undefined = 0,
        
        /// <summary>
        /// Local file
        /// </summary>
        LocalFile = 1, 

        /// <summary>
        /// Exchange Store
        /// </summary>
        ExchangeStoreFile = 2,    
    
        /// <summary>
        /// Plugin
        /// </summary>
        PluginExchange = 3,

        /// <summary>
        /// SQL Server Plugin
        /// </summary>
        PluginSQL = 4,

        /// <summary>
        /// System State Plugin
        /// </summary>
        PluginSystemstate = 5,
        

        /// <summary>
        /// MAPI Plugin
        /// </summary>
        PluginMAPI = 6,

        /// <summary>
        /// Plugin VSS Exchange
        /// </summary>
        PluginVssExchange = 7,

    }

    /// <summary>
    /// This enum describes the next step of process for missed file
    /// </summary>
    public enum MissedFileThrowStep
    {
        NotSet = 0,
        UnTransfer,
        CheckSumCalculation
    }

    /// <summary>
    /// Action to take after an exception during processing
    /// </summary>
    public enum ProcessExceptionAction
    {
        NONE = 0,
        ABORT = 1,
        SKIP = 2,
        RETRY = 4,
        UPDATE_REQUIRED = 8
    }
}
