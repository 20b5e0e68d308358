namespace GarneVio.ScheduleTask4Fromat.Code
{
    /// <summary>
    /// Same members and order as GarneVio.DomainObjects.ForceFullBackupType (the converter casts one to the other).
    /// </summary>
    public enum ForceFullBackupType
    {
        Auto,
        Always,
        Never
    }
}
