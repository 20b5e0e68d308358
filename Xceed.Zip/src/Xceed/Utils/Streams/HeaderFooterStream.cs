/*
 * Wraps a readable stream so that reads return everything except its last ReservedFooter bytes,
 * which are held back and can be copied out with GetFooter once reading ends. ReservedFooter must
 * be set before the first read. Each Read then reads ahead far enough to refill the held-back
 * trailer, returns only the bytes in front of it, and keeps the newest trailer for the next call.
 * Writing, seeking, length and position go straight to the inner stream, and closing closes it
 * unless Transient is set.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Xceed.Utils.Exceptions;

namespace Xceed.Utils.Streams
{
 internal class HeaderFooterStream : Stream
 {
  #region Private Fields

  private bool m_disposed = false;
  private Stream m_innerStream = null;

  /// <summary>
  /// Number of trailing bytes held back from readers; zero makes Read a plain pass-through.
  /// </summary>
  private int m_reservedFooter = 0;
  private byte[] m_bufferedFooter = null;
  /// <summary>
  /// Stays zero until the first Read with a footer, then always equals m_reservedFooter, which is
  /// how the ReservedFooter setter refuses a change once reading has begun.
  /// </summary>
  private int m_bufferedFooterSize = 0;

  private bool m_transient = false;

  /// <summary>
  /// Set once a Read returns zero, so later calls return zero without touching the inner stream.
  /// </summary>
  private bool m_endOfStream = false;

  #endregion Private Fields

  #region Constructors

  public HeaderFooterStream(
   Stream innerStream )
  {
   if( innerStream == null )
    throw new ArgumentNullException( "innerStream" );

   m_innerStream = innerStream;
  }

  #endregion Constructors

  #region Public Properties

  [ComVisible( false )]
  public override bool CanRead
  {
   get
   {
    CheckIfDisposed();

    return m_innerStream.CanRead;
   }
  }

  [ComVisible( false )]
  public override bool CanSeek
  {
   get
   {
    CheckIfDisposed();

    return m_innerStream.CanSeek;
   }
  }

  [ComVisible( false )]
  public override bool CanWrite
  {
   get
   {
    CheckIfDisposed();

    return m_innerStream.CanWrite;
   }
  }

  [ComVisible( false )]
  public override long Length
  {
   get
   {
    CheckIfDisposed();

    return m_innerStream.Length;
   }
  }

  [ComVisible( false )]
  public override long Position
  {
   get
   {
    CheckIfDisposed();

    return m_innerStream.Position;
   }
   set
   {
    CheckIfDisposed();

    m_innerStream.Position = value;
   }
  }

  [ComVisible( false )]
  public Stream InnerStream
  {
   get
   {
    CheckIfDisposed();

    return m_innerStream;
   }
  }

  [ComVisible( false )]
  public int ReservedFooter
  {
   get
   {
    CheckIfDisposed();

    return m_reservedFooter;
   }
   // Allocates a fresh trailer buffer of the given size; zero is accepted and turns footer
   // handling off.
   set
   {
    CheckIfDisposed();

    if( value < 0 )
     ExceptionHelper.ThrowArgumentOutOfRangeException( "ReservedFooter", value, "The reserved footer size must be greater than zero." );

    if( m_bufferedFooterSize != 0 )
     throw new NotSupportedException( "An attempt was made to set the reserved footer twice." );

    m_reservedFooter = value;
    m_bufferedFooter = new byte[ value ];
   }
  }

  [ComVisible( false )]
  public bool Transient
  {
   get
   {
    CheckIfDisposed();

    return m_transient;
   }

   set
   {
    CheckIfDisposed();

    m_transient = value;
   }
  }


  #endregion Public Properties

  #region Public Methods

  [ComVisible( false )]
  public override void Flush()
  {
   CheckIfDisposed();

   m_innerStream.Flush();
  }

  [ComVisible( false )]
  public override long Seek( long offset, SeekOrigin origin )
  {
   CheckIfDisposed();

   return m_innerStream.Seek( offset, origin );
  }

  [ComVisible( false )]
  public override void SetLength( long value )
  {
   CheckIfDisposed();

   m_innerStream.SetLength( value );
  }

  [ComVisible( false )]
  public override int Read( byte[] buffer, int offset, int count )
  {
   CheckIfDisposed();

   if( m_endOfStream )
    return 0;

   int read = 0;
   if( m_reservedFooter == 0 )
   {
    read = m_innerStream.Read( buffer, offset, count );
   }
   else
   {
    byte[] readBuffer = buffer;
    int readOffset = offset;
    int readCount = count;

    bool tempBuffer = false;

    // A request no larger than the trailer can't hold the trailer plus new data, so a temporary
    // buffer of m_reservedFooter + count bytes is used and the data is copied back afterwards.
    if( count <= m_reservedFooter )
    {
     readBuffer = new byte[ m_reservedFooter + count ];
     readOffset = 0;
     readCount = m_reservedFooter + count;

     tempBuffer = true;
    }

    // The trailer kept by the previous call goes first, since those bytes now come before the new
    // data.
    if( m_bufferedFooterSize > 0 )
    {
     Array.Copy( m_bufferedFooter, 0, readBuffer, readOffset, m_bufferedFooterSize );
     readOffset += m_bufferedFooterSize;
     readCount -= m_bufferedFooterSize;
    }

    // Loops until the request is full or the inner stream returns zero, because one inner Read may
    // return fewer bytes than asked.
    read = m_bufferedFooterSize;
    while( readCount > 0 )
    {
     int newRead = m_innerStream.Read( readBuffer, readOffset, readCount );
     if( newRead == 0 )
     {
      break;
     }

     read += newRead;
     readOffset += newRead;
     readCount -= newRead;
    }

    // Fewer bytes in total than the trailer size means the data ended before a full trailer
    // existed. Otherwise the last m_reservedFooter bytes become the new trailer. Example with a
    // 4-byte trailer and count 10: the first call reads 10 and returns 6, keeping bytes 6 to 9;
    // with 3 bytes left, the next call holds 4 + 3 = 7, returns 3 and keeps the last 4; the call
    // after that returns 0.
    if( ( read < m_reservedFooter ) )
     throw new IOException( "There is not enough data in the stream." );

    // buffer the footer
    Array.Copy( readBuffer, readOffset - m_reservedFooter, m_bufferedFooter, 0, m_reservedFooter );
    m_bufferedFooterSize = m_reservedFooter;

    read -= m_reservedFooter;

    // With the temporary buffer the data sits at its start and is copied to the caller; otherwise
    // it is already in place, followed by the trailer bytes.
    if( tempBuffer == true )
     Array.Copy( readBuffer, 0, buffer, offset, read );
   }

   if( read == 0 )
    m_endOfStream = true;

   return read;
  }

  [ComVisible( false )]
  public override void Write( byte[] buffer, int offset, int count )
  {
   CheckIfDisposed();

   m_innerStream.Write( buffer, offset, count );
  }

  /// <summary>
  /// Copies the held-back trailer into buffer at index and returns its length; it holds the
  /// stream's real trailer only after Read has returned zero.
  /// </summary>
  [ComVisible( false )]
  public int GetFooter( byte[] buffer, int index )
  {
   CheckIfDisposed();

   if( buffer == null )
    throw new ArgumentNullException( "buffer" );

   if( index < 0 )
    ExceptionHelper.ThrowArgumentOutOfRangeException( "index", index, "The index cannot be less than zero." );

   if( ( buffer.Length - index ) < ReservedFooter )
    throw new ArgumentException( "The buffer cannot hold all the buffered footer.", "buffer" );

   if( ReservedFooter > 0 )
    Array.Copy( m_bufferedFooter, 0, buffer, index, ReservedFooter );

   return ReservedFooter;
  }

  #endregion Public Methods

  #region Protected Methods

  ~HeaderFooterStream()
  {
   Dispose( false );
  }

  [ComVisible( false )]
  public override void Close()
  {
   Dispose( true );

   GC.SuppressFinalize( this );
  }

  /// <summary>
  /// The inner stream is closed only on an explicit Close and only when Transient is false; the
  /// finalizer path just drops the reference.
  /// </summary>
  protected virtual void Dispose( bool disposing )
  {
   if( !m_disposed )
   {
    if( disposing )
    {
     if( m_transient == false )
      m_innerStream.Close();
    }

    m_innerStream = null;

    m_disposed = true;
   }
  }

  private void CheckIfDisposed()
  {
   if( m_disposed )
    throw new ObjectDisposedException( "TransientStream", "Cannot access a stream once it has been closed." );

   if( m_innerStream == null )
    throw new InvalidOperationException( "An attempt was made to dispose of a non-initialized FormattedChecksumStream." );
  }
  #endregion Private Methods
 }
}
