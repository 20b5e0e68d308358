/*
 * Contract shared by all handlers: print a console message for one exception.
 */
using System;

namespace GarneVio.ConsoleHelper.Exceptions.Handlers
{
    public interface IExceptionHandler
    {
        void Process(Exception exception);
    }
}
