/*
 * Prints "Error: " and the exception's rule text to standard output; any other exception type
 * fails the cast.
 */
using System;

namespace GarneVio.ConsoleHelper.Exceptions.Handlers
{
    public class RuleExceptionHandler : IExceptionHandler
    {
        public void Process(Exception exception)
        {
            var ruleException = (RuleException)exception;
            Console.WriteLine(@"Error: {0}", ruleException.RuleText);
        }
    }
}
