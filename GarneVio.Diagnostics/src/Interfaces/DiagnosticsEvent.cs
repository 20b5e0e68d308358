/*
 * Abstract shape of a diagnostics record handed to IDiagnosticsListner. Subclasses supply getters
 * for time, class, function, parameters, level name and number, message, information, exception
 * and stack trace.
 */
namespace GarneVio.Diagnostics.Interfaces
{
    using System;

    public abstract class DiagnosticsEvent
    {
        protected DiagnosticsEvent()
        {
        }

        public abstract DateTime GetCreationDateTime();
        public abstract string GetClassName();
        public abstract string GetDiagnostigMessage();
        public abstract int GetInfoLevel();
        public abstract string GetInformation();
        public abstract string GetStacktrace();
        public abstract string GetParameters();
        public abstract string GetLevel();
        public abstract string GetFunctionName();
        public abstract string GetException();
    }
}
