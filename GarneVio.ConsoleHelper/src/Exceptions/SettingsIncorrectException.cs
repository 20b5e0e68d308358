/*
 * Command error naming a setting that the config file lacks; its handler prints that name in
 * quotes.
 */
using GarneVio.ConsoleHelper.Base;

namespace GarneVio.ConsoleHelper.Exceptions
{
    public class SettingsIncorrectException : CommandException
    {
        public string ParameterName { get; private set; }

        public SettingsIncorrectException(string parameterName)
        {
            ParameterName = parameterName;
        }
    }
}
