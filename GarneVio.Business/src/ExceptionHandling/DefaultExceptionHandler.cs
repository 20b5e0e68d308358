/*
 * Fallback handler that logs an exception and every inner exception at Error level through
 * DiagnosticsService, then rethrows the original exception, so a call to Execute never returns
 * normally.
 */
using System;
using GarneVio.KnownObjects.Framework;
using GarneVio.Diagnostics.Interfaces;

namespace GarneVio.Business.ExceptionHandling
{
    internal class DefaultExceptionHandler: Singleton<DefaultExceptionHandler>
    {
        private const string LogUnhandledException = "Caught unhandled exception";

        private DefaultExceptionHandler()
        {
        }

        public void Execute(Exception exceptionInstance, string message, params object[] args)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Error, new object[] {}, LogUnhandledException);
            Exception _exception = exceptionInstance;
            while (_exception != null)
            {
                // The caller's message and format args go only with the outermost exception; each
                // inner exception is logged with an empty message and no args.
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Error,
                    _exception == exceptionInstance ? args : new object[] {},
                    _exception == exceptionInstance ? message : string.Empty,
                    _exception.ToString(), _exception.StackTrace);
                _exception = _exception.InnerException;
            }
            // Rethrows the same instance that was passed in, after the whole chain has been
            // logged.
            throw exceptionInstance;
        }
    }
}
