/*
 * Value type that pairs a string with any object. ToString and the implicit conversion to string
 * give the string part; the explicit conversion from a string builds a pair with a null object.
 */
using System;

namespace GarneVio.Client.Shared.Text
{
  /// <summary>
  /// The string objects class
  /// </summary>
  public struct StringObject{
  
    /// <summary>
    /// A string
    /// </summary>
    private string String;
    
    /// <summary>
    /// An object
    /// </summary>
    public object Object;
    
    /// <summary>
    /// A constructor
    /// </summary>
    public StringObject(string str, object obj)
    {
      String = str;
      Object = obj;
    }
    
    /// <summary>
    /// To a string
    /// </summary>
    /// <returns>A string</returns>
    public override string ToString()
    {
      // A default-constructed value has a null string, so this returns null.
      return String;
    }
    
    /// <summary>
    /// A string to String.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <returns></returns>
    public static implicit operator string(StringObject obj)
    {
      return obj.ToString();
    }

    /// <summary>
    /// An String object to string.
    /// </summary>
    /// <param name="str">The string.</param>
    /// <returns></returns>
    public static explicit operator StringObject(string str)
    {
      // The object part is always null when a pair is created from a bare string.
      return new StringObject(str, null);
    }
  }
}
