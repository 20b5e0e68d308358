/*
 * Contract for wizard views that move to the next view and report IsFocusOnNext.
 */
namespace GarneVio.Client.Forms.Interfaces
{
    public interface IWizardView
    {
        void NextView();
        bool IsFocusOnNext();
    }
}
