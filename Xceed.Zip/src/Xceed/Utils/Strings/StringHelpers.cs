/*
 * Returns the given string, or string.Empty when it is null.
 */
using System.Runtime.InteropServices;

namespace Xceed.Utils.Strings
{
  class StringHelpers
  {
    [ComVisible( false )]
    public static string ReplaceNull( string value )
    {
      return ( value == null ? string.Empty : value );
    }
  }
}
