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
			var result = (symbol >= rangeBegin && symbol <= rangeEnd);
			return result;
		}

		private int rangeBegin;

		private int rangeEnd;
    }
}
