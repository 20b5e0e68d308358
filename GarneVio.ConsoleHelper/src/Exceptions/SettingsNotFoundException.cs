/*
 * Command error with no data; its handler prints a fixed missing-config message.
 */
using GarneVio.ConsoleHelper.Base;

namespace GarneVio.ConsoleHelper.Exceptions
{
    public class SettingsNotFoundException : CommandException
    { }
}
