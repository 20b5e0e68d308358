/*
 * Sends a caught exception to the handler registered for its exact runtime type, or falls back to
 * a generic message. A table maps each type's full name to a handler instance and is built afresh
 * on every call. On a match, that handler runs and the method returns. Otherwise
 * BaseExceptionHandler prints the exception's Message to standard error. Because the lookup uses
 * the exact type name, a subclass of a listed type is not matched and gets the generic message.
 */
namespace GarneVio.ConsoleHelper.Exceptions.Handlers
{
    using System;
    using System.Collections;

    public class ProcessException : IExceptionHandler
    {
        public void Process(Exception exception)
        {
            // Keys are Type.ToString() full names such as "System.UriFormatException". The
            // initializer calls Add, so listing a type twice would throw ArgumentException on
            // every call.
            var exceptionHandler = new Hashtable
                                       {
                                          { typeof(VerifyException).ToString(), new VerifyExceptionHandler()},
                                          { typeof(TaskNotFoundException).ToString(), new TaskNotFoundExceptionHandler()},
                                          { typeof(PathNotFoundException).ToString(), new PathNotFoundExceptionHandler() },
                                          { typeof(WrongUidException).ToString(), new WrongUidExceptionHandler()},
                                          { typeof(SourcesNotSpecifiedException).ToString(), new SourcesNotSpecifiedExceptionHandler() },
                                          { typeof(CommandNotSpecifiedException).ToString(), new CommandNotSpecifiedExceptionHandler() },
                                          { typeof(UriFormatException).ToString(), new UriFormatExceptionHandler() },
                                          { typeof(AuthenticationException).ToString(), new AuthenticationExceptionHandler() },
                                          { typeof(RuleException).ToString(), new RuleExceptionHandler() },
                                          { typeof(SettingsIncorrectException).ToString(), new SettingsIncorrectExceptionHandler()},
                                          { typeof(SettingsNotFoundException).ToString(), new SettingsNotFoundExceptionHandler() },
                                          { typeof(CantFindSettingsXmlException).ToString(), new CantFindSettingsXmlHandler() },
                                          { typeof(InactiveAccountException).ToString(), new InactiveAccountExceptionHandler() },
                                          { typeof(NotSupportedOsException).ToString(), new NotSupportedOsExceptionHandler() },
                                      };

            // A null exception throws NullReferenceException here, before any handler runs.
            if (exceptionHandler.Contains(exception.GetType().ToString()))
            {
                ((IExceptionHandler)exceptionHandler[exception.GetType().ToString()]).Process(exception);
                return;
            }

            // Example: an ArgumentException has no entry, so the user sees "Error: " followed by
            // its Message.
            var baseExceptionHandler = new BaseExceptionHandler();
            baseExceptionHandler.Process(exception);
        }
    }
}
