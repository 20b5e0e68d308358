/*
 * Declares a contract for objects that refresh their user-facing text.
 */
namespace GarneVio.Client.WpfForms.Interfaces
{
	public interface ILocalizable
	{
		void Localize();
	}
}
