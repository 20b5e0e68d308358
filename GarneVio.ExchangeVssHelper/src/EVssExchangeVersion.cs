/*
 * Exchange version for VSS, with one value equal to ExchangeVersion.Exchange2007.
 */
namespace GarneVio.ExchangeVssHelper
{
    public enum EVssExchangeVersion
    {
        EVssExchangeVersion2007 = ExchangeVersion.Exchange2007
    }
}
