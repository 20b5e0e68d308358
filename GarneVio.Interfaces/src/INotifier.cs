namespace GarneVio.Interfaces
{
	/// <summary>
	/// INotifier defines the required interface members for implementing a notification source in the Observer pattern.
	/// </summary>
	public interface INotifier : ISubject
	{
		/// <summary>
		/// Method for notifying Observers.
		/// </summary>
		void Notify(string mode, object data);
	}
}
