/*
 * Runs an options dialog session and gives per-path reflection and lookup of the loaded views.
 */
namespace GarneVio.Client.Options.Interfaces
{
    public interface IOptionsDialogController
    {
        bool CallOptionsDialog();
        void ReflectView(string path, bool read);
        void NavigateView(string path);
        bool ContainsView(string path);
    }
}
