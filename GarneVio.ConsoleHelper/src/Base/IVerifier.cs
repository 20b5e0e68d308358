/*
 * Contract for a check run through Validate, which returns nothing.
 */
namespace GarneVio.ConsoleHelper.Base
{
    public interface IVerifier
    {
        void Validate();
    }
}
