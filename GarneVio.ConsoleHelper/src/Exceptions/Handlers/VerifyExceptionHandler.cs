/*
 * Reports a missing parameter's name, in lower case, on standard output.
 */
using System;

using GarneVio.ConsoleHelper.Exceptions;

// ReSharper disable once CheckNamespace
namespace GarneVio.ConsoleHelper.Exceptions.Handlers
{
    public class VerifyExceptionHandler : IExceptionHandler
    {
        public void Process(Exception exception)
        {
            var verifyException = (VerifyException)exception;
            // Example: "Login" prints "Error: Missing login parameter." and then a line holding
            // one space; a null name throws.
            Console.WriteLine(@"Error: Missing {0} parameter.
 ", verifyException.ParamaterName.ToLower());
        }
    }
}
