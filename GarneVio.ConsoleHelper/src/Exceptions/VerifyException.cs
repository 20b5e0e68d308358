/*
 * Command error carrying a missing parameter's name, which VerifyExceptionHandler lower-cases and
 * prints.
 */
using GarneVio.ConsoleHelper.Base;

namespace GarneVio.ConsoleHelper.Exceptions
{
    public class VerifyException : CommandException
    {
        public string ParamaterName { get; private set; }

        public VerifyException(string paramaterName)
        {
            ParamaterName = paramaterName;
        }
    }
}
