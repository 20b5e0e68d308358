namespace GarneVio.ExchangeVssHelper
{
    public enum ExchangeVersion
    {
        Unknown = 0,
        Exchange2007 = 1,
        Exchange2010 = 2,
        Exchange2013 = 3
    }
}
