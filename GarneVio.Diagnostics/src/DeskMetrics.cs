/*
 * Declares P/Invoke entry points into the native DeskMetrics.dll, one static extern method per
 * exported function. Strings are marshalled as UTF-16 and every call uses stdcall, so the DLL's
 * exports must match these signatures. Each function returns an int status. AnalyticsLogger calls
 * Start, Stop, SyncNow and TrackEvent and ignores that status. The DLL is loaded on first call, so
 * a missing file surfaces then as DllNotFoundException, which AnalyticsLogger's catch blocks
 * absorb.
 */
namespace GarneVio.Diagnostics
{
    using System.Runtime.InteropServices;

    public class DeskMetrics
    {
        /// <summary>
        /// The bool is marshalled as a 4-byte Win32 BOOL, the default for bool parameters in
        /// P/Invoke.
        /// </summary>
        [DllImport("DeskMetrics.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "DeskMetricsDebugMode")]
        public static extern int DeskMetricsDebugMode(bool Enabled);

        [DllImport("DeskMetrics.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "DeskMetricsIdentify")]
        public static extern int DeskMetricsIdentify(string CustomID, string Email);

        [DllImport("DeskMetrics.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "DeskMetricsProxyConfig")]
        public static extern int DeskMetricsProxyConfig(string Username, string Password, string HostIP, int Port);

        [DllImport("DeskMetrics.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "DeskMetricsStart")]
        public static extern int DeskMetricsStart(string ApplicationID, string ApplicationVersion);

        [DllImport("DeskMetrics.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "DeskMetricsStop")]
        public static extern int DeskMetricsStop();

        [DllImport("DeskMetrics.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "DeskMetricsSyncNow")]
        public static extern int DeskMetricsSyncNow();

        /// <summary>
        /// Properties is passed as text; AnalyticsLogger builds it as a one-pair JSON object such
        /// as {"key": "value"}.
        /// </summary>
        [DllImport("DeskMetrics.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "DeskMetricsTrackEvent")]
        public static extern int DeskMetricsTrackEvent(string Name, string Properties);

        [DllImport("DeskMetrics.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "DeskMetricsTrackInstallation")]
        public static extern int DeskMetricsTrackInstallation(string ApplicationID, string ApplicationVersion);

        [DllImport("DeskMetrics.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "DeskMetricsTrackLog")]
        public static extern int DeskMetricsTrackLog(string Text);

        [DllImport("DeskMetrics.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "DeskMetricsTrackUninstallation")]
        public static extern int DeskMetricsTrackUninstallation(string ApplicationID, string ApplicationVersion);

        [DllImport("DeskMetrics.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "DeskMetricsUseHTTPS")]
        public static extern int DeskMetricsUseHTTPS(bool Enabled);
    }
}
