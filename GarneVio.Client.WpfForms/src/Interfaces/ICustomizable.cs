/*
 * Declares a contract for objects that apply their own custom resources.
 */
namespace GarneVio.Client.WpfForms.Interfaces
{
    public interface ICustomizable
    {		
		void ApplyCustomResources();
    }
}
