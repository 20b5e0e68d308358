using System;
using System.Management;

namespace GarneVio.Plugins.HyperV
{
    public static class HyperVHelper
    {
        private static bool? isV1NamespaceSupported = null;

        /// <summary>
        /// Gets the WMI namespace.
        /// </summary>
        /// <value>
        /// The WMI namespace.
        /// </value>
        public static String WmiNamespace
        {
            get
            {
                return IsV1NamespaceSupported ? @"\\.\root\virtualization" : @"\\.\root\virtualization\v2";
            }
        }

        /// <summary>
        /// Gets the WMI namespace global.
        /// </summary>
        /// <value>
        /// The WMI namespace global.
        /// </value>
        public static String WmiNamespaceGlobal
        {
            get
            {
                return IsV1NamespaceSupported ? @"\root\virtualization" : @"\root\virtualization\v2";
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is v1 namespace supported.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is v1 namespace supported; otherwise, <c>false</c>.
        /// </value>
        public static Boolean IsV1NamespaceSupported
        {
            get
            {
                if (!isV1NamespaceSupported.HasValue)
                {
                    try
                    {
                        // Create the WMSI scope and locale.
                        var options = new ConnectionOptions() { Locale = "MS_409" };
                        var scope = new ManagementScope(@"\\.\root\virtualization", options);

                        // Connect to the scope (actually not really needed due to the 
                        // real call just after this, but good to teach how to do it!)
                        scope.Connect();

                        // Perform the base image management query.
                        var imageManagementService = new ManagementPath("Msvm_ImageManagementService");
                        using (var imageManagementClass = new ManagementClass(scope, imageManagementService, null))
                        {
                            imageManagementClass.GetInstances().Dispose(); // this will raise an exception if not supported
                        }

                        isV1NamespaceSupported = true;
                    }
                    catch (ManagementException ex)
                    {
                        Diagnostics.Interfaces.DiagnosticsService.Instance.Log("Excception: " + ex.Message);
                        Diagnostics.Interfaces.DiagnosticsService.Instance.Log("Stacktrace: " + ex.StackTrace);
                        Diagnostics.Interfaces.DiagnosticsService.Instance.Log("isV1NamespaceSupported: false");
                        isV1NamespaceSupported = false;
                    }
                }

                return isV1NamespaceSupported.Value;
            }
        }

        /// <summary>
        /// Determines whether [is job complete] [the specified job state].
        /// </summary>
        /// <param name="jobStateObj">State of the job.</param>
        /// <returns>
        ///   <c>true</c> if [is job complete] [the specified job state]; otherwise, <c>false</c>.
        /// </returns>
        public static Boolean IsJobComplete(object jobStateObj)
        {
            JobState jobState = (JobState)(UInt16)jobStateObj;

            switch (jobState)
            {
                case JobState.Completed:
                case JobState.CompletedWithWarnings:
                case JobState.Terminated:
                case JobState.Exception:
                case JobState.Killed: return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether [is job successful] [the specified job state obj].
        /// </summary>
        /// <param name="jobStateObj">The job state obj.</param>
        /// <returns>
        ///   <c>true</c> if [is job successful] [the specified job state obj]; otherwise, <c>false</c>.
        /// </returns>
        public static Boolean IsJobSuccessful(object jobStateObj)
        {
            JobState jobState = (JobState)(UInt16)jobStateObj;

            return jobState == JobState.Completed || jobState == JobState.CompletedWithWarnings;
        }
    }
}
