/*
 * Throws the argument and licence exceptions of the library and tells the exceptions it lets
 * through unchanged from the ones that betray an internal fault and are wrapped by the callers.
 */
using System;
using System.ComponentModel;

namespace Xceed.Utils.Exceptions
{
  internal static class ExceptionHelper
  {
    public static void ThrowArgumentOutOfRangeException( string paramName, object actualValue, string message )
    {
      throw new ArgumentOutOfRangeException( paramName, actualValue, message );
    }

    public static void ThrowArgumentException( string message, string paramName, Exception inner )
    {
      throw new ArgumentException( message, paramName, inner );
    }

    public static void ThrowLicenseException( Type type, object instance, string message )
    {
      throw new LicenseException( type, instance, message );
    }

    public static bool IsPublicException( Exception exception )
    {
      return !( exception is NullReferenceException || exception is IndexOutOfRangeException
        || exception is InvalidCastException || exception is ArithmeticException );
    }
  }
}
