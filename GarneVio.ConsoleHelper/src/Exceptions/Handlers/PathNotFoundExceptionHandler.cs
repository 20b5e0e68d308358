/*
 * Prints the missing path, in quotes, to standard error.
 */
using System;

using GarneVio.ConsoleHelper.Exceptions;

// ReSharper disable once CheckNamespace
namespace GarneVio.ConsoleHelper.Exceptions.Handlers
{
    public class PathNotFoundExceptionHandler : IExceptionHandler
    {
        public void Process(Exception exception)
        {
            // Throws InvalidCastException for any other type; ProcessException routes only this
            // exact type here.
            var pathNotFoundException = (PathNotFoundException)exception;
            Console.Error.WriteLine(@"Error: ""{0}"" file or folder not found.", pathNotFoundException.Path);
        }
    }
}
