using System.Threading;

namespace GarneVio.Entities
{
    /// <summary>
    /// Long-lived worker threads of the running program, kept so that each is started only once.
    /// </summary>
    public static class Global
    {
        public static Thread InitPluginsThread { get; set; }

        public static Thread SchedulerServiceThread { get; set; }

        public static Thread HeartbeatThread { get; set; }
    }
}
