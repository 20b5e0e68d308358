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
        Events
    }
}
