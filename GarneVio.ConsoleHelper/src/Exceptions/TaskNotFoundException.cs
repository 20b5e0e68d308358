/*
 * Command error naming the task that could not be found; TaskNotFoundExceptionHandler prints that
 * name to standard error.
 */
using GarneVio.ConsoleHelper.Base;

namespace GarneVio.ConsoleHelper.Exceptions
{
    public class TaskNotFoundException : CommandException
    {
        public string TaskName { get; private set; }

        public TaskNotFoundException(string taskName)
        {
            TaskName = taskName;
        }
    }
}
