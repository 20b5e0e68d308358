/*
 * Matches an item name against a mask where '*' stands for any run of characters and '?' for one
 * character. As on Windows, "*.*" matches every name, with or without an extension.
 */
using System.Text.RegularExpressions;

namespace Xceed.Utils.Files
{
  internal static class FileMatching
  {
    public static bool MatchName( string name, string mask, bool caseSensitive )
    {
      if( mask == "*.*" )
        mask = "*";

      string pattern = "^" + Regex.Escape( mask ).Replace( @"\*", ".*" ).Replace( @"\?", "." ) + "$";
      return Regex.IsMatch( name, pattern, caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase | RegexOptions.CultureInvariant );
    }
  }
}
