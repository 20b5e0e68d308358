/*
 * Returns its argument unchanged, except that a null string becomes string.Empty.
 */
using System.Runtime.InteropServices;


namespace Xceed.Utils.Strings
{
  class StringCheck
  {
    #region Public Methods

    #region ReplaceNull
    [ComVisible( false )]
    public static string ReplaceNull( string value )
    {
      if( value == null )
        return string.Empty;

      return value;
    }
    #endregion

    #endregion
  }
}
