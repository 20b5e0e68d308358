namespace GarneVio.Service.Business.Interfaces
{
    interface IInitializable
    {
        void Ininialize();
    }
}
