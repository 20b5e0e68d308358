/*
 * Abstract logging service plus a static registry that hands out one Log4NetDiagnosticImpl per
 * LoggerInstance name. The registry key is the enum member's name, which is also passed on as the
 * log4net logger name. Subclasses implement listener registration, reporting and logging. Callers
 * reach them through Instance, GetDiagnosticsService or CreateDiagnosticsService.
 */
using System;
using System.Collections.Generic;

namespace GarneVio.Diagnostics.Interfaces
{
    public abstract class DiagnosticsService
    {
        #region Singleton

        /// <summary>
        /// Keyed by LoggerInstance.ToString(); an entry stays until it is replaced.
        /// </summary>
        private static Dictionary<string, DiagnosticsService> diagnosticsServices = new Dictionary<string, DiagnosticsService>();

        /// <summary>
        /// Rebuilds the entries for main4NetLogger, Scheduler and ServiceState with the given flag,
        /// replacing any earlier instances; entries for LocalFile or FTP are left as they are.
        /// </summary>
        public static void ForceCreateDiagnosticsService(bool activateDiagnostics)
        {
            ResetDiagnosticServices(LoggerInstance.main4NetLogger, activateDiagnostics);
            ResetDiagnosticServices(LoggerInstance.Scheduler, activateDiagnostics);
            ResetDiagnosticServices(LoggerInstance.ServiceState, activateDiagnostics);
        }

        private static void ResetDiagnosticServices(LoggerInstance logger, bool activateDiagnostics)
         {
            string loggerInstance = logger.ToString();
             if (diagnosticsServices.ContainsKey(loggerInstance))
             {
                 diagnosticsServices[loggerInstance] = new Log4NetDiagnosticImpl(loggerInstance, activateDiagnostics);
             }
             else
             {
                diagnosticsServices.Add(loggerInstance, new Log4NetDiagnosticImpl(loggerInstance, activateDiagnostics));       
             }
        }    

        /// <summary>
        /// The flag matters only on first creation for a name; a later call with a different flag
        /// returns the existing instance unchanged.
        /// </summary>
        public static DiagnosticsService CreateDiagnosticsService(LoggerInstance logger, bool activateDiagnostics)
        {
            string loggerInstance = logger.ToString();
            if (!diagnosticsServices.ContainsKey(loggerInstance))
            {
                diagnosticsServices[loggerInstance] = new Log4NetDiagnosticImpl(loggerInstance, activateDiagnostics);
            }

            return diagnosticsServices[loggerInstance];
        }

        public static DiagnosticsService CreateDiagnosticsService()
        {
            return DiagnosticsService.CreateDiagnosticsService(LoggerInstance.main4NetLogger, false);
        }

        /// <summary>
        /// Passes false, so if this is the first request for a name, that logger stays inactive and
        /// returns false from every log call. It stays that way until ForceCreateDiagnosticsService
        /// rebuilds it, for the three names that method covers.
        /// </summary>
        public static DiagnosticsService GetDiagnosticsService(LoggerInstance logger)
        {
            return DiagnosticsService.CreateDiagnosticsService(logger, false); 
        }

        public static DiagnosticsService Instance
        {
            get
            {
                return DiagnosticsService.CreateDiagnosticsService(LoggerInstance.main4NetLogger, false);
            }
        }
        #endregion

        protected DiagnosticsService()
        {
        }

        public abstract bool RegisterDiagnosticsListner(IDiagnosticsListner diagnosticsListner);
        public abstract bool UnRegisterDiagnosticsListner(IDiagnosticsListner diagnosticsListner);
        public abstract bool ReportDiagnosticsInfo(DiagnosticsInfo diagnosticsInfo);
        public abstract bool ReportDiagnosticsInfo(DiagnosticLevel diagnosticlevel, object[] parameter, string extraInformation, string exceptions, string stacktraces);
        public abstract bool ReportDiagnosticsInfo(DiagnosticLevel diagnosticlevel, object[] parameter, string extraInformation);
        public abstract bool ReportDiagnosticsInfo(DiagnosticLevel diagnosticlevel, object[] parameter, Exception exception);
        public abstract bool Log(object[] parameter, Exception exception);
        public abstract bool Log(DiagnosticLevel level, string message);
        public abstract bool Log(string message);
        
        public abstract void Exit();
    }
}
