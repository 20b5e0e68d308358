/*
 * Contract for views that do their work when DoIdle is called.
 */
namespace GarneVio.Client.Forms.Interfaces
{
    public interface IViewIdle
    {
        void DoIdle();
    }
}
