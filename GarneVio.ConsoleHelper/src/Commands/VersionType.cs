/*
 * Version selector; default(VersionType) is All, the first member, with value 0.
 */
namespace GarneVio.ConsoleHelper.Commands
{
    public enum VersionType
    {
        All,
        Last,
        Number
    }
}
