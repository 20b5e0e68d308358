/*
 * Declares a parameter type that has no members of its own.
 */
namespace GarneVio.ConsoleHelper.Base
{
    public class CommandParameter
    {
    }
}
