/*
 * Lets a view hear its docking lifecycle state and take part in data reflection.
 */
namespace GarneVio.Client.Options.Interfaces
{
    public interface IOptionsView
    {
        void UpdateState(OptionsViewState state);
        void Reflect(bool read, object data);
    }
}
