/*
 * Wraps a stream and tells subscribers about the bytes passing through it. Read raises
 * ReadingFromStream with the bytes just read. Write checks its arguments and raises
 * WritingToStream before forwarding the data, and Close raises ClosingStream. All three events get
 * the same argument object, built once from the constructor's userData, which holds the current
 * buffer segment only while a handler runs. PreventRead and PreventWrite turn off reading or
 * writing for good, and Transient keeps the inner stream open when this wrapper closes.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Xceed.Utils.Exceptions;

namespace Xceed.Utils.Streams
{
 internal class NotifyStream : Stream
 {
  #region Private Fields

  /// <summary>
  /// One-way switches: nothing resets them, and once set the matching Can property reports false
  /// and the operation throws.
  /// </summary>
  private bool m_preventRead = false;
  private bool m_preventWrite = false;

  private bool m_disposed = false;
  private Stream m_innerStream = null;

  private ReadingFromStreamEventHandler m_readingFromStream = null;
  private WritingToStreamEventHandler m_writingToStream = null;
  private ClosingStreamEventHandler m_closingStream = null;

  /// <summary>
  /// Shared by every event this instance raises, so handlers see the same object each time.
  /// </summary>
  private DataNotifyStreamArgs m_notifyStreamArgs;

  private bool m_transient = false;

  #endregion Private Fields

  #region Constructors

  public NotifyStream( Stream inner, object userData )
  {
   if( inner == null )
    throw new ArgumentNullException( "inner" );

   m_innerStream = inner;

   m_notifyStreamArgs = new DataNotifyStreamArgs( userData );
  }

  #endregion Constructors

  #region Public Properties

  [ComVisible( false )]
  public void PreventRead()
  {
   m_preventRead = true;
  }

  [ComVisible( false )]
  public override bool CanRead
  {
   get
   {
    CheckIfDisposed();

    return ( m_preventRead == false ? m_innerStream.CanRead : false );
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
  public void PreventWrite()
  {
   m_preventWrite = true;
  }

  [ComVisible( false )]
  public override bool CanWrite
  {
   get
   {
    CheckIfDisposed();

    return ( m_preventWrite == false ? m_innerStream.CanWrite : false );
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

  /// <summary>
  /// Not guarded by CheckIfDisposed, so after Close it returns null instead of throwing; the
  /// Transient getter likewise works after disposal.
  /// </summary>
  [ComVisible( false )]
  public Stream InnerStream
  {
   get
   {
    return m_innerStream;
   }
  }

  [ComVisible( false )]
  public bool Transient
  {
   get
   {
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

  /// <summary>
  /// Reading is refused when PreventRead was called or the inner stream can't read; argument checks
  /// are left to the inner stream.
  /// </summary>
  [ComVisible( false )]
  public override int Read( byte[] buffer, int offset, int count )
  {
   CheckIfDisposed();

   if( CanRead == false )
    throw new NotSupportedException( "The NotifyStream object does not support reading." );

   int read = m_innerStream.Read( buffer, offset, count );

   // Handlers get only the count actually read, so at the end of the stream they are still called,
   // with a count of zero.
   OnReadingFromStream( buffer, offset, read );

   return read;
  }

  [ComVisible( false )]
  public override void Write( byte[] buffer, int offset, int count )
  {
   CheckIfDisposed();

   if( CanWrite == false )
    throw new NotSupportedException( "The NotifyStream object does not support writing." );

   // The arguments are checked here because handlers see the buffer before the inner stream does.
   // Example: a 10-byte buffer with offset 8 allows a count of at most 2.
   if( buffer == null )
    throw new ArgumentNullException( "buffer" );

   if( offset < 0 )
    ExceptionHelper.ThrowArgumentOutOfRangeException( "offset", offset, "The offset cannot be less than zero." );

   if( count < 0 )
    ExceptionHelper.ThrowArgumentOutOfRangeException( "count", count, "The count cannot be less than zero." );

   if( count > ( buffer.Length - offset ) )
    ExceptionHelper.ThrowArgumentOutOfRangeException( "count", count, "The count exceeds the buffer's remaining length after offset." );

   // Handlers run before the data reaches the inner stream, so if one throws, nothing is written.
   OnWritingToStream( buffer, offset, count );

   m_innerStream.Write( buffer, offset, count );
  }

  /// <summary>
  /// The accessors lock on this instance, so concurrent adds and removes are serialized.
  /// </summary>
  public event ReadingFromStreamEventHandler ReadingFromStream
  {
   [MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ), ComVisible( false )]
   add
   {
    m_readingFromStream += value;
   }

   [MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ), ComVisible( false )]
   remove
   {
    m_readingFromStream -= value;
   }
  }

  public event WritingToStreamEventHandler WritingToStream
  {
   [MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ), ComVisible( false )]
   add
   {
    m_writingToStream += value;
   }

   [MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ), ComVisible( false )]
   remove
   {
    m_writingToStream -= value;
   }
  }

  public event ClosingStreamEventHandler ClosingStream
  {
   [MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ), ComVisible( false )]
   add
   {
    m_closingStream += value;
   }

   [MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ), ComVisible( false )]
   remove
   {
    m_closingStream -= value;
   }
  }

  [ComVisible( false )]
  public override void Close()
  {
   Dispose( true );

   GC.SuppressFinalize( this );
  }

  #endregion Public Methods

  #region Protected Methods

  ~NotifyStream()
  {
   Dispose( false );
  }

  /// <summary>
  /// ClosingStream is raised after the inner stream is closed and only on an explicit Close, never
  /// from the finalizer. Because the handler runs before m_disposed is set, this stream's members
  /// still pass CheckIfDisposed while the inner stream may already be closed.
  /// </summary>
  protected virtual void Dispose( bool disposing )
  {
   if( !m_disposed )
   {
    if( disposing )
    {
     if( m_transient == false )
      m_innerStream.Close();

     OnClosingStream();
    }

    m_innerStream = null;

    m_disposed = true;
   }
  }

  private void CheckIfDisposed()
  {
   if( m_disposed )
    throw new ObjectDisposedException( "NotifyStream", "Cannot access a stream once it has been closed." );
  }

  #endregion Protected Methods

  #region Protected EventHandlers

  /// <summary>
  /// The delegate is copied to a local first, so a handler removed on another thread between the
  /// null test and the call can't leave a null to invoke. SetBuffer fills the shared args just
  /// before the call, and ResetBuffer is called after it.
  /// </summary>
  protected virtual void OnReadingFromStream( byte[] buffer, int offset, int count )
  {
   ReadingFromStreamEventHandler readingFromStream = m_readingFromStream;
   if( readingFromStream != null )
   {
    m_notifyStreamArgs.SetBuffer( buffer, offset, count );
    readingFromStream( this, m_notifyStreamArgs );
    m_notifyStreamArgs.ResetBuffer();
   }
  }

  protected virtual void OnWritingToStream( byte[] buffer, int offset, int count )
  {
   WritingToStreamEventHandler writingToStream = m_writingToStream;
   if( writingToStream != null )
   {
    m_notifyStreamArgs.SetBuffer( buffer, offset, count );
    writingToStream( this, m_notifyStreamArgs );
    m_notifyStreamArgs.ResetBuffer();
   }
  }

  /// <summary>
  /// Passes the shared args without setting a buffer segment.
  /// </summary>
  protected virtual void OnClosingStream()
  {
   ClosingStreamEventHandler closingStream = m_closingStream;
   if( closingStream != null )
   {
    closingStream( this, m_notifyStreamArgs );
   }
  }

  #endregion Protected EventHandlers
 }
}
