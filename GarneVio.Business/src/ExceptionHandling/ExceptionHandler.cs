using System;
using System.Collections.Generic;
using System.Reflection;
using GarneVio.Diagnostics.Interfaces;
using System.Windows.Forms;
using System.Threading;
using GarneVio.Logging;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Client.Shared.SystemCore.Enums;

namespace GarneVio.Business.ExceptionHandling
{
    /// <summary>
    /// Represents structured class for handling the exceptions occurred during the application running
    /// </summary>
    public static class ExceptionHandler
    {
        #region Private members

        private static readonly IDictionary<Type, ExceptionHandlerRoutine> handlers;
        private static readonly IDictionary<Type, Type> map;

        #endregion region Private members

        static ExceptionHandler()
        {
            handlers = new Dictionary<Type, ExceptionHandlerRoutine>();
            map = new Dictionary<Type, Type>();
            if (Win32Helper.GetOSVersion() == OSVersion.Win7)
            {
                werReportFault = new WERReportFault();    
            }
            
            DefaultExceptionHandler = GarneVio.Business.ExceptionHandling.DefaultExceptionHandler.Instance.Execute;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Application.ThreadException += Application_ThreadException;
        }

        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            try
            {
                EventLogWriter.WriteError(e.Exception);
                Catch(e.Exception, "Unhandled ThreadException occurred", sender, e);
            }
            catch (Exception exp)
            {
                EventLogWriter.WriteError(exp);
            }
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                if (e.ExceptionObject.GetType() != typeof (ThreadAbortException))
                {
                    EventLogWriter.WriteError((Exception) e.ExceptionObject);
                    Catch((Exception) e.ExceptionObject, "UnhandledException occurred", sender, e);
                }
            }
            catch (Exception exp)
            {
                EventLogWriter.WriteError(exp);
            }
        }

        /// <summary>
        /// Contains set of methods for manipulating with the exceptions handlers
        /// </summary>
        public static class Catcher
        {
            /// <summary>
            /// Method for registering an exception handler
            /// </summary>
            /// <param name="exceptionType">contains the type of the exception that should be registered</param>
            /// <param name="routine">contains exception handler routine</param>
            public static void Register(Type exceptionType, ExceptionHandlerRoutine routine)
            {
                if (!handlers.ContainsKey(exceptionType))
                {
                    handlers.Add(exceptionType, routine);
                }
                else
                {
                    handlers[exceptionType] = routine;
                }
            }

            /// <summary>
            /// Method for unregistering an exception handler
            /// </summary>
            /// <param name="exceptionType">contains the type of the exception that should be unregistered</param>
            public static void Unregister(Type exceptionType)
            {
                if (handlers.ContainsKey(exceptionType))
                {
                    handlers.Remove(exceptionType);
                }
            }

            /// <summary>
            /// Method for clearing all exception handlers
            /// </summary>
            public static void Clear()
            {
                handlers.Clear();
            }
        }

        /// <summary>
        /// Contains set of methods for manipulating with exceptions mapping
        /// </summary>
        public static class Map
        {
            /// <summary>
            /// Method for registering the exception with specified type that will be mapped with the other type
            /// </summary>
            /// <param name="exceptionType">contains the type of the exception that should be mapped</param>
            /// <param name="remapExceptionType">contains the type of the exception that should be mapped for first exception</param>
            public static void Register(Type exceptionType, Type remapExceptionType)
            {
                if (!map.ContainsKey(exceptionType))
                {
                    map.Add(exceptionType, remapExceptionType);
                }
                else
                {
                    map[exceptionType] = remapExceptionType;
                }
            }

            /// <summary>
            /// Method for unregistering mapping of exception with specified type
            /// </summary>
            /// <param name="exceptionType">contains the type of the exception that should be unmapped</param>
            public static void Unregister(Type exceptionType)
            {
                if (map.ContainsKey(exceptionType))
                {
                    map.Remove(exceptionType);
                }
            }

            /// <summary>
            /// Method for clearing all exceptions with their mapped types
            /// </summary>
            public static void Clear()
            {
                map.Clear();
            }
        }

        /// <summary>
        /// Method for handling exception
        /// </summary>
        /// <param name="exceptionInstance">Exception instance</param>
        public static void Catch(Exception exceptionInstance, string message)
        {
            Catch(exceptionInstance, message, new object[] {});
        }

        /// <summary>
        /// Method for handling exception
        /// </summary>
        /// <param name="exceptionInstance">Exception instance</param>
        /// <param name="args">Arguments for handling exception routine</param>
        public static void Catch(Exception exceptionInstance, string message, params object [] args)
        {
            try
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Error, new object[]{message, args}, exceptionInstance);
                DiagnosticsService.GetDiagnosticsService(LoggerInstance.main4NetLogger).
                    ReportDiagnosticsInfo(DiagnosticLevel.Error, new object[] {message, args}, exceptionInstance);
            }
            catch (Exception exp) 
            {
                EventLogWriter.WriteError(exp);
            }

            Type key = exceptionInstance.GetType();
            foreach (KeyValuePair<Type, ExceptionHandlerRoutine> iterator in handlers)
            {
                if (iterator.Key.IsAssignableFrom(key))
                {
                    iterator.Value(exceptionInstance, message, args);
                    return;
                }
            }

            if (map.ContainsKey(key))
            {
                ConstructorInfo _constructor = map[key].GetConstructor(new Type[] { typeof(string), typeof(Exception) });
                if (_constructor != null)
                {
                    Exception _instance = (Exception)_constructor.Invoke(new object[] { string.Empty, exceptionInstance });
                    throw _instance;
                }
            }

            DefaultExceptionHandler(exceptionInstance, message, args);
        }

        /// <summary>
        /// Determines whether exception was registered for handling its occurrences
        /// </summary>
        /// <param name="exceptionType">Type of the registered exception</param>
        /// <returns>TRUE if exception was registered and otherwise - FALSE</returns>
        public static bool IsExceptionHasHandler(Type exceptionType)
        {
            return handlers.ContainsKey(exceptionType);
        }

        /// <summary>
        /// Determines whether exception was added to mapping registry
        /// </summary>
        /// <param name="exceptionType">Type of the registered exception</param>
        /// <returns>TRUE if exception was added and otherwise - FALSE</returns>
        public static bool IsExceptionAddToMap(Type exceptionType)
        {
            return map.ContainsKey(exceptionType);
        }

        /// <summary>
        /// Gets handling routine for exception with specified type
        /// </summary>
        /// <param name="exceptionType">Contains the type of exception</param>
        /// <returns>Routine for specified type or null if exception was not registered</returns>
        public static ExceptionHandlerRoutine GetExceptionHandlerRoutine(Type exceptionType)
        {
            ExceptionHandlerRoutine _routine = null;
            if (handlers.ContainsKey(exceptionType))
            {
                _routine = handlers[exceptionType];
            }
            return _routine;
        }

        /// <summary>
        /// Gets mapping type for exception
        /// </summary>
        /// <param name="exceptionType">Contains the type of exception</param>
        /// <returns>Mapping type for specified type or null if exception was not added to mapping registry</returns>
        public static Type GetMapppedExceptionType(Type exceptionType)
        {
            Type _mappedType = null;
            if (map.ContainsKey(exceptionType))
            {
                _mappedType = map[exceptionType];
            }
            return _mappedType;
        }

        public static ExceptionHandlerRoutine DefaultExceptionHandler
        {
            get; set;
        }

        public delegate void ExceptionHandlerRoutine(Exception exceptionInstance, string message, params object [] args);
        #region Private members

        private static WERReportFault werReportFault;

        #endregion Private members

    }
}
