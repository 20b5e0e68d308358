/*
 * Plugins get an IServiceHelper in Initialize for settings, diagnostics and message handlers.
 */
namespace GarneVio.Service.ManagementFramework
{
    public interface IManagementPlugin
    {
        void Initialize(IServiceHelper serviceHelper);
    }
}
