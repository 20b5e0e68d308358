/*
 * Escapes characters for XML output: each character in the listed non-printable ranges, and U+FFFE
 * and U+FFFF, becomes "0x" plus its unpadded uppercase hex code, while other characters pass
 * through. Null or empty input is returned as is.
 */
using System.Collections.Generic;
using System.Text;

namespace GarneVio.Logging.Encoding

{
    public static class XmlEncoder
    {
		// Not printable chars
		static XmlEncoder()
		{
			ranges = new List<CharRange>();
			
			ranges.Add(new CharRange(0, 8));
			ranges.Add(new CharRange(11, 12));
			ranges.Add(new CharRange(14, 31));
			ranges.Add(new CharRange(127, 132));
			ranges.Add(new CharRange(134, 159));
			ranges.Add(new CharRange(64976, 64991));
			
		}

		public static string Encode(string source)
		{
			if (string.IsNullOrEmpty(source))
			{
				return source;
			}

			var target = string.Empty;
			foreach (var ch in source)
			{
				bool notPrintable = ranges.Exists(range => range.IsSymbolInRange(ch));
				string hex = ((int)ch).ToString("X");
				
				// Example: code 1 becomes "0x1" and code 31 becomes "0x1F"; codes 9, 10 and 13 lie
				// between the ranges and are kept as they are.
				if (notPrintable || hex.EndsWith("FFFE") || hex.EndsWith("FFFF"))
				{
					target += "0x" + hex;
				}
				else
				{
					target += ch;					
				}				
			}

			return target;
		}
		
		private static List<CharRange> ranges;
    }
}
