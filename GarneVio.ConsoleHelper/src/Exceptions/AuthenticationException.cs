/*
 * Thrown by LoginCommand when the sign-in error carries LoginConstants.ErrorCode.
 */
using GarneVio.ConsoleHelper.Base;

namespace GarneVio.ConsoleHelper.Exceptions
{
    public class AuthenticationException : CommandException
    {
    }
}
