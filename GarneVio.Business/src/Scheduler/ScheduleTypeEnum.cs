namespace GarneVio.Business.Scheduler
{
    /// <summary>
    /// 
    /// </summary>
    public enum ScheduleType
    {

        ///<summary>
        /// Monthly
        ///</summary>
        Monthly = 0,

        ///<summary>
        /// Weekly
        ///</summary>
        Weekly = 1,
        
        ///<summary>
        /// Once
        ///</summary>
        Once = 3,

        ///<summary>
        /// Multi day
        ///</summary>
        MultiDay = 4
    }

    /// <summary>
    /// 
    /// </summary>
    public enum ActionResult
    {

        /// <summary>
        /// There are no resources  matched to pattern
        /// </summary>
        NothingToDo = 0,

        
        /// <summary>
        /// Successfully backed uped
        /// </summary>
        Successful = 1,

        
        /// <summary>
        /// Backup filed
        /// </summary>
        Failed = 2
    }

    /// <summary>
    /// 
    /// </summary>
    public enum ResourceType
    {
        
        /// <summary>
        /// File
        /// </summary>
        File=0,
        
        /// <summary>
        /// Folder
        /// </summary>
        Folder,
        /// <summary>
        /// PluginResource
        /// </summary>
        PluginResource,
        SystemState
    }
}
