/*
 * Names the top-level Windows registry hives a store may start from.
 */
namespace GarneVio.Reflection.Serialization.Specific
{
    public enum RootRegistryKey
    {
        ClassesRoot,
        CurrentConfig,
        CurrentUser,
        DynData,
        LocalMachine,
        PerformanceData,
        Users,
    }
}
