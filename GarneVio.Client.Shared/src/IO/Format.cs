/*
 * Turns a byte count into a short string with one decimal place, dividing by 1024-based units.
 */
namespace GarneVio.Client.Shared.IO
{
    public class Format
    {
        private const long Kilo = 1024;
        private const long Mega = 1048576;
        private const long Giga = 1073741824;

        public static string GetHumanSize(long size)
        {
            double retVal = size;

            // Each threshold is a strict greater-than, so 1536 gives 1.5KB while exactly 1024
            // stays 1024.0B; zero and negative sizes also fall through to bytes.
            if (size > Kilo)
            {
                if (size > Mega)
                {
                    if (size > Giga)
                    {
                        retVal = retVal / Giga;
                        return string.Format("{0}GB", retVal.ToString("f1"));
                    }
                    retVal = retVal / Mega;
                    return string.Format("{0}MB", retVal.ToString("f1"));
                }
                retVal = retVal / Kilo;
                return string.Format("{0}KB", retVal.ToString("f1"));
            }
            return string.Format("{0}B", retVal.ToString("f1"));
        }
    }
}
