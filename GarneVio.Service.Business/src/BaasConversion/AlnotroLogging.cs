namespace GarneVio.Service.Business.BaasConversion
{
    using System;
    using System.Text;
    using KnownObjects.Framework;

    /// <summary>
    /// Logging message
    /// </summary>
    public class AlnotroLogging : Singleton<AlnotroLogging>
    {
        private AlnotroLogging()
        {
        }

        /// <summary>
        /// Gets or sets the Log for the logging string
        /// </summary>
        public StringBuilder Log { get; set; }

        /// <summary>
        /// Log information message
        /// </summary>
        /// <param name="message">Message to log</param>
        public void LogInfo(string message)
        {
            if (Log == null)
            {
                Log = new StringBuilder();
            }
            Log.AppendLine(string.Format("{0} - {1}", DateTime.Now, message));
        }
    }
}
