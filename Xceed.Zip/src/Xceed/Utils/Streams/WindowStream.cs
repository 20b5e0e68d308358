/*
 * Exposes a range of another stream as a stream of its own. Window position 0 sits at
 * m_beginOffset in the inner stream, and the end lies either m_length bytes later or, when
 * m_length is -1, at the inner stream's end. Every positional member converts between window and
 * inner coordinates by adding or subtracting m_beginOffset, and Seek and Read clamp requests so
 * they stay inside the window. CheckInnerStream runs before most operations and throws if the
 * inner position has been moved outside the window. Write and SetLength keep m_length in step with
 * the inner stream, and closing the window also closes the inner stream.
 */
using System;

using System.IO;
using System.Runtime.InteropServices;
using Xceed.Utils.Exceptions;

namespace Xceed.Utils.Streams
{
  internal class WindowStream : Stream
  {
    #region Private Fields

    private bool m_disposed = false;
    private Stream m_innerStream = null;
    /// <summary>
    /// Absolute inner-stream position of the window's first byte.
    /// </summary>
    private long m_beginOffset = 0L;
    /// <summary>
    /// Window size in bytes; -1 means open-ended, always following the inner stream's current
    /// length.
    /// </summary>
    private long m_length = 0L;

    #endregion

    #region Constructor / Destructor

    private WindowStream()
    {
    }

    public WindowStream( Stream inner, long offset, long length )
    {
      if( inner == null )
        throw new ArgumentNullException( "inner" );

      m_innerStream = inner;
      m_beginOffset = offset;
      m_length = length;

      // Only a seekable inner stream is repositioned. Example: offset 100, length 50 and inner
      // position 180 move the inner stream to 150, the window's end.
      if( m_innerStream.CanSeek )
      {
        // Position within or to the right of the window. If the position is
        // left of the window, move it to the window's left edge.
        if( m_innerStream.Position < offset )
          m_innerStream.Position = offset;
        else if( length != -1 && m_innerStream.Position > checked( offset + length ) )
          m_innerStream.Position = checked( offset + length );
      }

      // Throws IOException if the starting inner position still lies outside the window.
      this.CheckInnerStream();
    }

    /// <summary>
    /// Starts the window at the inner stream's current position; passing -1 as length leaves the
    /// window open-ended.
    /// </summary>
    public WindowStream( Stream inner, long length )
      : this( inner, inner.Position, length )
    {
    }

    /// <summary>
    /// Covers everything from the current position to the inner stream's end at construction time.
    /// The length is then fixed and changes only through this wrapper's own Write and SetLength.
    /// </summary>
    public WindowStream( Stream inner )
      : this( inner, inner.Position,
      checked( inner.Length - inner.Position ) )
    {
    }

    ~WindowStream()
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

        return m_innerStream.CanRead;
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

        return m_innerStream.CanWrite;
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

        // Example: begin offset 100 on a 180-byte inner stream with m_length -1 gives 80.
        if( m_length != -1 )
          return m_length;

        if( m_innerStream.CanSeek )
          return checked( m_innerStream.Length - m_beginOffset );

        throw new NotSupportedException(
          "Cannot get the length of this non-seekable stream." );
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
        this.CheckIfDisposed();
        this.CheckInnerStream();

        return checked( m_innerStream.Position - m_beginOffset );
      }
      [ComVisible( false )]
      set
      {
        CheckIfDisposed();

        if( value < 0 )
          ExceptionHelper.ThrowArgumentOutOfRangeException( "Position", value,
            "The posision in the stream cannot be set to a negative value." );

        // Setting exactly m_length is accepted and places the stream at the window's end.
        if( m_length != -1 && value > m_length )
          ExceptionHelper.ThrowArgumentOutOfRangeException( "Position", value,
            "The position in the stream cannot be set beyond the end of the stream." );

        m_innerStream.Position = checked( value + m_beginOffset );
      }
    }

    #endregion

    #region Flush()

    [ComVisible( false )]
    public override void Flush()
    {
      this.CheckIfDisposed();

      m_innerStream.Flush();
    }

    #endregion

    #region Seek()

    [ComVisible( false )]
    public override long Seek( long offset, SeekOrigin origin )
    {
      this.CheckIfDisposed();
      this.CheckInnerStream();

      // Seek origin validity check.
      if( !Enum.IsDefined( typeof( SeekOrigin ), origin ) )
        ExceptionHelper.ThrowArgumentOutOfRangeException( "origin", origin,
          "The seek origin is not a valid SeekOrigin member." );

      // We'll use newWindowPosition to make sure the offset passed to the
      // inner stream seek doesn't make the "window" seek outside its bounds.
      long newWindowPosition = 0;

      // Each case computes newWindowPosition, the target in window coordinates, and converts
      // offset into what the inner stream needs for the same origin. For Begin, offset 60 with
      // begin offset 100 becomes inner offset 160.
      switch( origin )
      {
      case SeekOrigin.Begin:
        {
          newWindowPosition = offset;
          offset = checked( offset + m_beginOffset );
        }
        break;
      // The offset needs no conversion here because both streams move by the same amount; only the
      // window target is derived, from the inner position.
      case SeekOrigin.Current:
        {
          newWindowPosition = checked(
            m_innerStream.Position - m_beginOffset + offset );
        }
        break;
      // With a fixed length the inner end may lie past the window's end, so offset is shifted by
      // that gap. Example: begin 100, length 50, inner length 200 and offset -10 give window
      // target 40 and inner offset -60, landing at inner position 140.
      case SeekOrigin.End:
        {
          if( m_length != -1 )
          {
            newWindowPosition = checked( m_length + offset );

            // Adjust the offset in case the inner stream was changed by
            // someone else.
            offset = checked( offset - checked(
              m_innerStream.Length - m_beginOffset - m_length ) );
          }
          else
            newWindowPosition = checked( m_innerStream.Length - m_beginOffset + offset );
        }
        break;
      }

      // Adjust the offset if the resulting windowed offset would exceed
      // the strict bounds of the "window."

      if( newWindowPosition < 0 )
        offset = checked( offset - newWindowPosition );
      else if( m_length != -1 && newWindowPosition > m_length )
        offset = checked( offset - ( newWindowPosition - m_length ) );

      // Offset was clamped above so the target stays within 0 to m_length. A Begin offset of 60 on
      // a 50-byte window becomes inner offset 150 and returns 50; Current -30 from window position
      // 20 becomes -20 and returns 0. The inner result is converted back to window coordinates.
      return checked( m_innerStream.Seek( offset, origin ) - m_beginOffset );
    }

    #endregion

    #region SetLength()

    [ComVisible( false )]
    public override void SetLength( long value )
    {
      this.CheckIfDisposed();
      this.CheckInnerStream();

      // Example: begin offset 100 and value 30 set the inner length to 130; an open-ended window
      // keeps m_length at -1 and keeps following it.
      m_innerStream.SetLength( checked( m_beginOffset + value ) );

      if( m_length != -1 )
        m_length = value;
    }

    #endregion

    #region Read()

    [ComVisible( false )]
    public override int Read( byte[] buffer, int offset, int count )
    {
      this.CheckIfDisposed();
      this.CheckInnerStream();

      if( !this.CanRead )
        throw new NotSupportedException(
          "The WindowStream object does not support reading." );

      if( buffer == null )
        throw new ArgumentNullException( "buffer" );

      if( offset < 0 )
        ExceptionHelper.ThrowArgumentOutOfRangeException( "offset", offset,
          "The offset cannot be less than zero." );

      if( count < 0 )
        ExceptionHelper.ThrowArgumentOutOfRangeException( "count", count,
          "The count cannot be less than zero." );

      if( count > buffer.Length - offset )
        ExceptionHelper.ThrowArgumentOutOfRangeException( "count", count,
          "The count exceeds the buffer's remaining length after offset." );

      // Adjust the requested amount of bytes if the new position in the window would exceed the window's length.
      if( m_length != -1 && ( checked( m_innerStream.Position - m_beginOffset + count ) > m_length ) )
        count = checked( (int)( m_length - ( m_innerStream.Position - m_beginOffset ) ) );

      // A read near the window end was shortened just above, so it returns 0 once the last window
      // byte is consumed. Example: window length 50, window position 45 and count 10 read at most
      // 5 bytes.
      return m_innerStream.Read( buffer, offset, count );
    }

    #endregion

    #region Write()

    [ComVisible( false )]
    public override void Write( byte[] buffer, int offset, int count )
    {
      this.CheckIfDisposed();
      this.CheckInnerStream();

      if( !this.CanWrite )
        throw new NotSupportedException(
          "The WindowStream object does not support writing." );

      if( buffer == null )
        throw new ArgumentNullException( "buffer" );

      if( offset < 0 )
        ExceptionHelper.ThrowArgumentOutOfRangeException( "offset", offset,
          "The offset cannot be less than zero." );

      if( count < 0 )
        ExceptionHelper.ThrowArgumentOutOfRangeException( "count", count,
          "The count cannot be less than zero." );

      if( count > buffer.Length - offset )
        ExceptionHelper.ThrowArgumentOutOfRangeException( "count", count,
          "The count exceeds the buffer's remaining length after offset." );

      // The inner length is read only for a fixed window, so open-ended windows never query it.
      // The window then grows by however much the inner stream grew: writing 10 bytes at the end
      // of a 50-byte window that ends at the inner end makes it 60, while overwriting inside it
      // leaves it at 50.
      long innerLength = ( m_length != -1 ) ? m_innerStream.Length : 0;
      m_innerStream.Write( buffer, offset, count );

      if( m_length != -1 )
        m_length = checked( m_length + ( m_innerStream.Length - innerLength ) );
    }

    #endregion

    #region Close()

    [ComVisible( false )]
    public override void Close()
    {
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }

    #endregion

    #endregion

    #region Protected Members

    protected virtual void Dispose( bool disposing )
    {
      if( !this.m_disposed )
      {
        // The window owns its inner stream and closes it on Close; the finalizer path only drops
        // the reference.
        if( disposing )
          m_innerStream.Close();

        m_innerStream = null;
        this.m_disposed = true;
      }
    }

    #endregion

    #region Private Methods

    private void CheckIfDisposed()
    {
      if( this.m_disposed )
        throw new ObjectDisposedException( "WindowStream",
          "Cannot access a stream once it has been closed." );
    }

    private void CheckInnerStream()
    {
      // Throws when the inner stream was moved outside the window, for example by reading it
      // directly; the window's end itself counts as an allowed position.
      if( ( m_innerStream.Position < m_beginOffset )
        || ( m_length != -1 && m_innerStream.Position > checked( m_beginOffset + m_length ) ) )
        throw new IOException( "The inner stream of the WindowStream has been accessed directly, preventing the WindowStream from working properly." );
    }
    #endregion
  }
}
