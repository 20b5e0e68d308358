/*
 * Contract for types that run their setup through a parameterless Initialize call.
 */
namespace GarneVio.Service.Business.Interfaces
{
    interface IInitializable
    {
        void Initialize();
    }
}
