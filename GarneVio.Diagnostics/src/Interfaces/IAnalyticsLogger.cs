/*
 * Internal contract for an analytics logger: start, stop and sync, plus tracking of events, custom
 * data and log messages, each with an R-suffixed twin.
 */
namespace GarneVio.Diagnostics.Interfaces
{
    internal interface IAnalyticsLogger
    {
        void SendDataAsync();
        void Start();
        void Stop();
        void TrackCustomData(string CustomDataName, string CustomDataValue);
        void TrackCustomDataR(string CustomDataName, string CustomDataValue);
        void TrackEvent(string EventCategory, string EventName);
        void TrackEventR(string EventCategory, string EventName);
        void TrackLog(string Message);
        void TrackLogR(string Message);
    }
}
