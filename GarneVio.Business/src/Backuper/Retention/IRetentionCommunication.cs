/*
 * Contract that sends retention records, a retention value and a backup date in one update call.
 */
using GarneVio.GarneVioWebService.GarneVioServiceReference;

namespace GarneVio.Business.Backuper.Retention
{
    public interface IRetentionCommunication
    {
        void UpdateRetentionInfo(RetentionRecord[] records, int retentionValue, System.DateTime backupDate);
    }

}
