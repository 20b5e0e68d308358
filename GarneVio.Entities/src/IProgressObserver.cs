/*
 * Receives a running operation's task name, current file name and percentage.
 */
namespace GarneVio.Entities
{
    public interface IProgressObserver
    {
        void UpdateOperationTaskName(string currentTaskName);
        void UpdateOperationFileName(string fileName);
        void UpdateOperationPercent(int persent);
    }
}
