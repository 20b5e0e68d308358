/*
 * Callback contract whose single method receives a DiagnosticsEvent.
 */
namespace GarneVio.Diagnostics.Interfaces
{
    public interface IDiagnosticsListner
    {
        void AddedDiagnosticsInfomation(DiagnosticsEvent diagnosticsEvent);
    }
}
