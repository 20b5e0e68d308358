namespace GarneVio.Business.Common
{
    /// <summary>
    /// Contain constant values about tasks
    /// </summary>
    public class TaskConstants
    {
        public static readonly string OPTIONS_TASK = "show-options";
    }
}
