namespace GarneVio.KnownObjects
{
    public enum LogAction
    {
        Installation = 1,
        Upgrade = 2,
        Configuration = 3,
        ScriptExecution = 4,
        Backup = 5,
        Restore = 6,
        Report = 7,
        Signin = 8,
        Unknown = 9
    }
    
    public enum LogStep
    {
        Backup = 1,
        Restore = 2,
        Unknown = 9
    }

    public enum LogResult
    {
        Informational = 1,
        Successful = 2,
        Failed = 3,
        Warning = 4,
        Unknown = 9
    }

    public enum LogType
    {
        Files = 1,
        Exchange = 2,
        Sql = 3,
        MySql = 4,
        SystemState = 5,
        Unknown = 9
    }
}
