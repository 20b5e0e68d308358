using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Service.Communication;
using System;

namespace GarneVio.Business.Backuper.Retention
{
    /// <summary>
    /// The retention communication.
    /// </summary>
    public class RetentionCommunication : IRetentionCommunication
    {
        /// <summary>
        /// Update retention info.
        /// </summary>
        /// <param name="records">
        /// The records.
        /// </param>
        /// <param name="retentionValue">
        /// The retention value.
        /// </param>
        /// <param name="backupDate">
        /// The backup date.
        /// </param>
        public void UpdateRetentionInfo(RetentionRecord[] records, int retentionValue, DateTime backupDate)
        {
            if (records != null && records.Length > 0)
            {
                RetryProcessHelper.UpdateRetentionInfo(records, retentionValue, backupDate);
            }
        }
    }
}
