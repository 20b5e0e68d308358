/*
 * Brackets batched changes; each BeginUpdate call is paired with a later EndUpdate.
 */
namespace GarneVio.Client.Shared.Generic
{
    public interface ILockingUpdate
    {
        void BeginUpdate();
        void EndUpdate();
    }
}
