/*
 * Holds an inclusive range of character codes, swapping reversed bounds, and tests whether a
 * character falls inside it.
 */
using System.Text;

namespace GarneVio.Logging.Encoding
{
    public class CharRange
    {
		public CharRange(int begin, int end)
		{
			rangeBegin = begin;
			rangeEnd = end;

			if (begin > end)
			{
				rangeBegin = end;
				rangeEnd = begin;
			}
		}

		public bool IsSymbolInRange(char symbol)
		{
			return (symbol >= rangeBegin && symbol <= rangeEnd);
		}

		private int rangeBegin;

		private int rangeEnd;
    }
}
