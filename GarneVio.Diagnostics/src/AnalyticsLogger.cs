/*
 * Sends usage analytics to the native DeskMetrics library without blocking the caller. Every
 * public method starts a new thread that runs a matching private ...Threaded method, and each of
 * those takes the static lockObject so only one thread is inside the library at a time. Arguments
 * reach those threads in small private input objects. All library errors are caught and discarded.
 * Waiting threads get the lock in no guaranteed order, so calls made in quick succession may reach
 * the library in a different order.
 */
namespace GarneVio.Diagnostics
{
    using System;

    public class AnalyticsLogger
    {
        private const string ApplicationId = "YOUR_DESKMETRICS_APPLICATION_ID";
        /// <summary>
        /// Static, so the lock is shared by every AnalyticsLogger instance, not only this one.
        /// </summary>
        private static object lockObject = new object();
        private const bool SendWhileDebugging = true;
        private static Version version;

        /// <summary>
        /// Returns as soon as the start thread is launched, so the session may not be open yet when
        /// the caller tracks its first event.
        /// </summary>
        public static AnalyticsLogger GetStartedInstance()
        {
            AnalyticsLogger logger = new AnalyticsLogger();
            logger.Start();
            return logger;
        }

        public void SendDataAsync()
        {
            System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                // Holding the lock across all three steps keeps other threads from slipping a call
                // between the stop, the restart and the sync. The helpers lock the same object
                // again, which works because a C# lock can be re-entered by the thread that holds
                // it.
                lock (lockObject)
                {
                    this.StopThreaded();
                    this.StartThreaded();
                    this.SendDataAsyncThreaded();
                }
            }));
            thread.Start();
        }

        private void SendDataAsyncThreaded()
        {
            // Lock so only one thread calls the analytics library at a time
            lock (lockObject)
            {
                try
                {
                    DeskMetrics.DeskMetricsSyncNow();
                }
                catch
                {
                }
            }
        }

        public void Start()
        {
            System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(this.StartThreaded));
            thread.Start();
        }

        private void StartThreaded()
        {
            // Lock so only one thread calls the analytics library at a time
            lock (lockObject)
            {
                try
                {
                    version = new Version(System.Windows.Forms.Application.ProductVersion);
                    string applicationVersion = string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);
                    DeskMetrics.DeskMetricsStart(ApplicationId, applicationVersion);
                }
                catch
                {
                    // We ignore errors regarding analytics.
                }
            }
        }

        public void Stop()
        {
            System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(this.StopThreaded));
            thread.Start();
        }

        private void StopThreaded()
        {
            // Lock so only one thread calls the analytics library at a time
            lock (lockObject)
            {
                try
                {
                    DeskMetrics.DeskMetricsStop();
                }
                catch
                {
                }
            }
        }

        private void TrackCustomDataThreaded(object customData)
        {
            // Lock so only one thread calls the analytics library at a time
            lock (lockObject)
            {
                try
                {
                    var data = (TrackCustomDataInput)customData;
                    // Backslashes are doubled before quotes are escaped, so the backslashes added
                    // for quotes are not doubled again. A value a"b becomes {"value": "a\"b"}, and
                    // a null value becomes an empty string.
                    string param = string.Format("\"{0}\": \"{1}\"", "value", (data.CustomDataValue ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\""));
                    param = "{" + param + "}";
                    DeskMetrics.DeskMetricsTrackEvent(data.CustomDataName, param);
                }
                catch
                {
                }
            }
        }

        public void TrackCustomDataR(string customDataName, string customDataValue)
        {
            System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(TrackCustomDataThreaded));
            // Each call gets its own thread, and the input object carries both strings because a
            // parameterized thread start takes one argument.
            thread.Start(new TrackCustomDataInput(customDataName, customDataValue));
        }

        public void TrackEvent(AnalyticsEvents EventCategory, string EventName)
        {
            System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(TrackEventThreaded));
            thread.Start(new TrackEventInput(EventCategory, EventName));
        }

        private void TrackEventThreaded(object trackEvent)
        {
            // Lock so only one thread calls the analytics library at a time
            lock (lockObject)
            {
                try
                {
                    var data = (TrackEventInput)trackEvent;
                    // The event name becomes the property key with the fixed value None:
                    // TrackEvent(AnalyticsEvents.Tasks, "Run") sends name "Tasks" with {"Run":
                    // "None"}.
                    string param = string.Format("\"{0}\": \"{1}\"", data.EventName, "None");
                    param = "{" + param + "}";
                    DeskMetrics.DeskMetricsTrackEvent(data.EventCategory.ToString(), param);
                }
                catch
                {
                }
            }
        }

        private class TrackCustomDataInput
        {
            public TrackCustomDataInput(string customDataName, string customDataValue)
            {
                this.CustomDataName = customDataName;
                this.CustomDataValue = customDataValue;
            }

            public string CustomDataName { get; set; }

            public string CustomDataValue { get; set; }
        }

        private class TrackEventInput
        {
            public TrackEventInput(AnalyticsEvents eventCategory, string eventName)
            {
                this.EventCategory = eventCategory;
                this.EventName = eventName;
            }

            public AnalyticsEvents EventCategory { get; set; }

            public string EventName { get; set; }
        }
    }
}
