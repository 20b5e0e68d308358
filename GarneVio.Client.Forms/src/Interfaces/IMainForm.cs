/*
 * The hosting form's contract used by Controller and TasksController: view activation and
 * deactivation, tasks whose view is not registered, and enabling views.
 */
using GarneVio.Client.Forms.Facade;

namespace GarneVio.Client.Forms.Interfaces
{
	///<summary>
	/// Interface for Main Form
	///</summary>
	public interface IMainForm
	{
		void ActivateView(string view);
		void DeactivateView(string view);
		bool CanExecuteTask(Task task);
		void ExecuteTask(Task task);

		void SetViewEnabled(string viewName, bool enabled);
	}
}
