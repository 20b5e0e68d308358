/*
 * Wraps a caller-owned stream and passes every call through to it, while two flags fixed at
 * construction can block reading, writing or both. Blocked reads and writes throw
 * NotSupportedException, and the matching CanRead or CanWrite reports false. Seeking, positioning,
 * length changes and flushing are never gated by these flags. Close raises ClosingStream before
 * the wrapper marks itself disposed, and from then on every member except Close throws
 * ObjectDisposedException through CheckIfDisposed. The inner stream is never closed here, so its
 * owner stays responsible for it.
 */
using System;

using System.IO;
using System.Runtime.InteropServices;

namespace Xceed.Utils.Streams
{
  internal class MemoryHandlerStream : Stream
  {
    #region Private Fields

    /// <summary>
    /// Set once by Dispose and checked at the top of every member except Close.
    /// </summary>
    private bool m_disposed = false;
    /// <summary>
    /// Borrowed, not owned; set to null on dispose so the wrapper no longer holds a reference to
    /// it.
    /// </summary>
    private Stream m_innerStream = null;
    private bool m_allowRead = true;
    private bool m_allowWrite = true;

    #endregion

    #region Event
    /// <summary>
    /// Raised by Close before disposal, with this wrapper as sender and a new empty EventArgs.
    /// </summary>
    public event ClosingStreamEventHandler ClosingStream;
    #endregion

    #region Constructor / Destructor

    private MemoryHandlerStream()
    {
    }

    public MemoryHandlerStream( Stream innerStream, bool allowRead, bool allowWrite )
    {
      // A null inner stream is rejected here so that every later member can call it without its
      // own null check.
      if( innerStream == null )
        throw new ArgumentNullException( "innerStream" );

      m_innerStream = innerStream;

      // Configure read/write permissions.
      m_allowRead = allowRead;
      m_allowWrite = allowWrite;
    }

    ~MemoryHandlerStream()
    {
      Dispose( false );
    }

    #endregion

    #region Public Members

    #region CanRead

    [ComVisible( false )]
    public override bool CanRead
    {
      [ComVisible( false )]
      get
      {
        CheckIfDisposed();

        // A permitted read still reports false when the inner stream itself cannot read, while a
        // forbidden read reports false regardless of the inner stream.
        if( m_allowRead )
          return m_innerStream.CanRead;

        return false;
      }
    }

    #endregion

    #region CanSeek

    [ComVisible( false )]
    public override bool CanSeek
    {
      [ComVisible( false )]
      get
      {
        CheckIfDisposed();

        return m_innerStream.CanSeek;
      }
    }

    #endregion

    #region CanWrite

    [ComVisible( false )]
    public override bool CanWrite
    {
      [ComVisible( false )]
      get
      {
        CheckIfDisposed();

        if( m_allowWrite )
          return m_innerStream.CanWrite;

        return false;
      }
    }

    #endregion

    #region Length

    [ComVisible( false )]
    public override long Length
    {
      [ComVisible( false )]
      get
      {
        CheckIfDisposed();

        return m_innerStream.Length;
      }
    }

    #endregion

    #region Position

    [ComVisible( false )]
    public override long Position
    {
      [ComVisible( false )]
      get
      {
        CheckIfDisposed();

        return m_innerStream.Position;
      }
      [ComVisible( false )]
      set
      {
        CheckIfDisposed();

        m_innerStream.Position = value;
      }
    }

    #endregion

    #region Flush()

    [ComVisible( false )]
    public override void Flush()
    {
      CheckIfDisposed();

      m_innerStream.Flush();
    }

    #endregion

    #region Seek()

    [ComVisible( false )]
    public override long Seek( long offset, SeekOrigin origin )
    {
      CheckIfDisposed();

      return m_innerStream.Seek( offset, origin );
    }

    #endregion

    #region SetLength()

    [ComVisible( false )]
    public override void SetLength( long value )
    {
      CheckIfDisposed();

      m_innerStream.SetLength( value );
    }

    #endregion

    #region Read()

    [ComVisible( false )]
    public override int Read( byte[] buffer, int offset, int count )
    {
      CheckIfDisposed();

      // The permission check comes before delegation, so a forbidden read never reaches the inner
      // stream or moves its position.
      if( !m_allowRead )
        throw new NotSupportedException( "This transient stream does not permit reading." );

      return m_innerStream.Read( buffer, offset, count );
    }

    #endregion

    #region Write()

    [ComVisible( false )]
    public override void Write( byte[] buffer, int offset, int count )
    {
      CheckIfDisposed();

      // Same gate as Read, applied to writing; WriteByte repeats it, so all four data members
      // honour the flags.
      if( !m_allowWrite )
        throw new NotSupportedException( "This transient stream does not permit writing." );

      m_innerStream.Write( buffer, offset, count );
    }

    #endregion
    #region ReadByte()

    [ComVisible( false )]
    public override int ReadByte()
    {
      CheckIfDisposed();

      if( !m_allowRead )
        throw new NotSupportedException( "This transient stream does not permit reading." );

      return m_innerStream.ReadByte();
    }

    #endregion

    #region WriteByte()

    [ComVisible( false )]
    public override void WriteByte( byte value )
    {
      CheckIfDisposed();

      if( !m_allowWrite )
        throw new NotSupportedException( "This transient stream does not permit writing." );

      m_innerStream.WriteByte( value );
    }

    #endregion

    #region Close()

    [ComVisible( false )]
    public override void Close()
    {
      // Handlers run while the wrapper is still undisposed, so they can still query it; the null
      // check skips raising when no handler is attached.
      if (ClosingStream != null)
        ClosingStream(this, new EventArgs());

      Dispose( true );
      GC.SuppressFinalize( this );
    }

    #endregion

    #endregion

    #region Protected Methods

    protected virtual void Dispose( bool disposing )
    {
      // The flag makes a second call do nothing; the disposing argument is ignored because no
      // owned resource is released, only the reference dropped.
      if( !m_disposed )
      {
        // We do not dispose the inner stream as this stream doesn't own it.
        m_innerStream = null;
        m_disposed = true;
      }
    }

    #endregion

    #region Private Methods

    private void CheckIfDisposed()
    {
      if( m_disposed )
        throw new ObjectDisposedException( "TransientStream",
          "Cannot access a stream once it has been closed." );
    }

    #endregion
  }
}
