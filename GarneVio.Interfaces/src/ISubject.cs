namespace GarneVio.Interfaces
{
	/// <summary>
	/// ISubject defines two required methods for any type that wants to support the Observer pattern.
	/// </summary>
	public interface ISubject
	{
		/// <summary>
		/// Method to attach an interested observer to the subject.
		/// </summary>
		void Attach(IObserver observer);

		/// <summary>
		/// Method to detach an observer from the subject.
		/// </summary>
		void Detach(IObserver observer);
	}
}
