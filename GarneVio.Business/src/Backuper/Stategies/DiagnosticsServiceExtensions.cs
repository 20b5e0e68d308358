using System;
using System.Linq;
using GarneVio.Diagnostics.Interfaces;

namespace GarneVio.Business.Backuper.Stategies
{
    /// <summary>
    /// Diagnostics calls that name their parameters as lambdas, followed by texts or the exception.
    /// </summary>
    internal static class DiagnosticsServiceExtensions
    {
        public static bool ReportDiagnosticsInfo(this DiagnosticsService d, DiagnosticLevel level, params Func<object>[] p)
        {
            return d.ReportDiagnosticsInfo(level, Values(p), string.Empty);
        }

        public static bool ReportDiagnosticsInfo(this DiagnosticsService d, DiagnosticLevel level, Func<object> p1, Exception e)
        {
            return d.ReportDiagnosticsInfo(level, Values(p1), e);
        }

        public static bool ReportDiagnosticsInfo(this DiagnosticsService d, DiagnosticLevel level, Func<object> p1, Func<object> p2, Func<object> p3, Exception e)
        {
            return d.ReportDiagnosticsInfo(level, Values(p1, p2, p3), e);
        }

        public static bool ReportDiagnosticsInfo(this DiagnosticsService d, DiagnosticLevel level, Func<object> p1, string info, string exception = null, string stack = null)
        {
            return d.ReportDiagnosticsInfo(level, Values(p1), info, exception, stack);
        }

        public static bool ReportDiagnosticsInfo(this DiagnosticsService d, DiagnosticLevel level, Func<object> p1, Func<object> p2, Func<object> p3, Func<object> p4,
            string info, string exception = null, string stack = null)
        {
            return d.ReportDiagnosticsInfo(level, Values(p1, p2, p3, p4), info, exception, stack);
        }

        public static bool ReportDiagnosticsInfo(this DiagnosticsService d, DiagnosticLevel level, Func<object> p1, Func<object> p2, Func<object> p3, Func<object> p4,
            Func<object> p5, string info, string exception = null, string stack = null)
        {
            return d.ReportDiagnosticsInfo(level, Values(p1, p2, p3, p4, p5), info, exception, stack);
        }

        public static bool ReportDiagnosticsInfo(this DiagnosticsService d, DiagnosticLevel level, Func<object> p1, Func<object> p2, Func<object> p3, Func<object> p4,
            Func<object> p5, Func<object> p6, string info, string exception = null, string stack = null)
        {
            return d.ReportDiagnosticsInfo(level, Values(p1, p2, p3, p4, p5, p6), info, exception, stack);
        }

        private static object[] Values(params Func<object>[] p)
        {
            return p.Select(f => f()).ToArray();
        }
    }
}
