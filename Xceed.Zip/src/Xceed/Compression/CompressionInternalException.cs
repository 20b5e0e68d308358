/*
 * Marks failures the compression code did not anticipate: CompressedStream and the compressors
 * wrap into this type any exception that ExceptionFilter does not accept as public. It derives
 * from CompressionException and through it from IOException, so callers that catch IOException
 * around stream calls also catch these failures.
 */
using System;

using Xceed.Utils.Exceptions;

namespace Xceed.Compression
{
  /// <summary>
  /// The exception that is thrown when an unexpected internal failure occurs in the compression engine.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible( false )]
  public class CompressionInternalException : CompressionException
  {
    /// <summary>
    /// Used by the constructors that take no message, so wrapped failures share one text and keep
    /// the cause as the inner exception.
    /// </summary>
    private const string m_defaultMessage = "An unexpected internal failure occurred in the compression engine.";

    /// <summary>
    /// Initializes an instance of the CompressionInternalException class with a default error message.
    /// </summary>
    public CompressionInternalException()
      : base( m_defaultMessage )
    { }

    /// <summary>
    /// Initializes an instance of the CompressionInternalException class with a default error message and an inner exception.
    /// </summary>
    /// <param name="inner">The inner exception that caused this exception.</param>
    public CompressionInternalException( Exception inner )
      : base( m_defaultMessage, inner )
    { }

    /// <summary>
    /// Initializes an instance of the CompressionInternalException class with a specified error message.
    /// </summary>
    /// <param name="message">A message describing the exception.</param>
    public CompressionInternalException( string message )
      : base( message )
    { }

    /// <summary>
    /// Initializes an instance of the CompressionInternalException class with a specified error message and a reference to the inner exception that is the cause of this exception.
    /// </summary>
    /// <param name="message">A message describing the exception.</param>
    /// <param name="inner">The exception that is the cause of the current exception. If the innerException parameter is not a Null reference, the current exception is raised in a catch block that handles the inner exception.</param>
    public CompressionInternalException( string message, Exception inner )
      : base( message, inner )
    { }
  }
}
