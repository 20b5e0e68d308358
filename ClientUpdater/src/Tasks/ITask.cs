/*
 * Contract for an update step that does all its work when Execute is called.
 */
namespace ClientUpdater.Tasks
{
    public interface ITask
    {
        void Execute();
    }
}
