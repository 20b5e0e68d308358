/*
 * Lists Exchange Server versions, with the not-installed and pre-2007 values negative and Unknown
 * at zero.
 */
namespace GarneVio.ExchangeVssHelper
{
    public enum ExchangeVersion
    {
        NotInstalled = -3,
        Exchange2000 = -2,
        Exchange2003 = -1,
        Unknown = 0,
        Exchange2007 = 1,
        Exchange2010 = 2,
        Exchange2013 = 3
    }
}
