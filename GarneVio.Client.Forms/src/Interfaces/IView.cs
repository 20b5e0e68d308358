/*
 * View lifecycle driven by Controller: the guards GoTo consults, then the BeforeActivate,
 * Activated and Deactivated calls.
 */
namespace GarneVio.Client.Forms.Interfaces
{
	///<summary>
	/// Interface for view
	///</summary>
	public interface IView
    {
		bool CanActivate(bool onActivation);
		void BeforeActivate();
		void Activated();

		bool CanDeactivate(bool onDeactivation);
        void Deactivated();
    }
}
