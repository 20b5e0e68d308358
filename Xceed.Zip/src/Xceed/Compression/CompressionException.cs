using System;

using Xceed.Utils.Exceptions;

namespace Xceed.Compression
{
  /// <summary>
  /// The exception that is thrown when an error occurs while reading or writing compressed data.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible( false )]
  public class CompressionException : System.IO.IOException
  {
    /// <summary>
    /// Creates a new instance of the CompressionException class with a specified error message.
    /// </summary>
    /// <param name="message">A message describing the exception.</param>
    public CompressionException( string message )
      : base( message )
    {
    }

    /// <summary>
    /// Creates a new instance of the CompressionException class with a specified error message and a reference to the inner exception that is the cause of this exception.
    /// </summary>
    /// <param name="message">A message describing the exception.</param>
    /// <param name="inner">The exception that is the cause of the current exception. If the innerException parameter is not a Null reference, the current exception is raised in a catch block that handles the inner exception.</param>
    public CompressionException( string message, Exception inner )
      : base( message, inner )
    {
    }
  }
}
