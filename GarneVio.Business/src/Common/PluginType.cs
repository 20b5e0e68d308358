/*
 * Two resource classifications; in both PluginTaskResourceType and PluginType, Unknown is 0, so a
 * value that was never assigned reads as Unknown.
 */
namespace GarneVio.Business.Common
{
    public enum PluginTaskResourceType
    {
        Unknown = 0,
        File,
        Sql,
        ExchangeVss,
        Mapi,
        SystemState,
        HyperV,
        VSS_COMPONENTS,
        VSSAwareData
    }

    public enum PluginType
    {
        Unknown,
        File,
        Sql,
        Exchange,
        Exchange2003,
        Exchange2007,
        Exchange2010,
        Exchange2013,
        SystemState,
        HyperV
    }
}
