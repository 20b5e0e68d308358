/*
 * Event categories; each name becomes a DeskMetrics event name.
 */
namespace GarneVio.Diagnostics
{
    public enum AnalyticsEvents
    {
        Plugin,
        Tasks,
        BandwidthThrottling,
        DataUsage,
        Application,
    }
}
