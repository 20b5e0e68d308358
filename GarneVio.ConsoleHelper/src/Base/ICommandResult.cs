/*
 * Outcome of a command; ExitCode is a nullable, settable int, so null means no code has been
 * assigned.
 */
using System;

namespace GarneVio.ConsoleHelper.Base
{
    public interface ICommandResult
    {
        string Message { get; }

        bool IsSuccessful();

        Exception GetException();

        int? ExitCode { get; set; }
    }
}
