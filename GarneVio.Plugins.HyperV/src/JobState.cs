namespace GarneVio.Plugins.HyperV
{
    /// <summary>
    /// JobState of a WMI job (CIM_ConcreteJob).
    /// </summary>
    public enum JobState : ushort
    {
        New = 2,
        Starting = 3,
        Running = 4,
        Suspended = 5,
        ShuttingDown = 6,
        Completed = 7,
        Terminated = 8,
        Killed = 9,
        Exception = 10,
        Service = 11,
        CompletedWithWarnings = 32768,
    }
}
