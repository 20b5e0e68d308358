namespace GarneVio.Interfaces
{
	/// <summary>
	/// Observer pattern implementation defining methods to listen for updates from the subject.
	/// </summary>
	public interface IObserver
	{
		/// <summary>
		/// Method defined by observers of specific subject instances to receive change notifications.
		/// </summary>
		void Update(ISubject subject, string mode, object data);
	}
}
