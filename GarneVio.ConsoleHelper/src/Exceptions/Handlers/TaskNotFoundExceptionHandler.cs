/*
 * Writes to standard error that the task named in the exception was not found.
 */
using System;

using GarneVio.ConsoleHelper.Exceptions;

// ReSharper disable once CheckNamespace
namespace GarneVio.ConsoleHelper.Exceptions.Handlers
{
    public class TaskNotFoundExceptionHandler : IExceptionHandler
    {
        public void Process(Exception exception)
        {
            // Throws InvalidCastException if given anything but a TaskNotFoundException.
            var taskNotFoundException = (TaskNotFoundException)exception;
            Console.Error.WriteLine(@"Error: the specified task {0} could not be found.", taskNotFoundException.TaskName);
        }
    }
}
