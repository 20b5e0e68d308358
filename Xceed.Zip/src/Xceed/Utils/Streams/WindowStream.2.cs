/*
 * Presents a section of an inner stream, starting at a fixed inner offset, as a stream of its own
 * whose position 0 is that offset. Positions are moved between the two coordinate systems by
 * adding or subtracting the begin offset. A length of -1 means the section has no upper bound and
 * ends where the inner stream ends. Before each operation, the code checks that the inner stream's
 * position still lies inside the section. Reads and seeks are held to the section's bounds, and
 * writes grow the recorded length by however much the inner stream grew.
 */
using System;
using System.Linq;
using Xceed.Utils.Exceptions;
using System.Runtime.InteropServices;

namespace Xceed.Utils.Streams
{
  class WindowStream : System.IO.Stream
  {
    #region Private Members

    private bool m_disposed = false;

    private System.IO.Stream m_innerStream = null;
    private long m_beginOffset = 0;
    /// <summary>
    /// Section length in bytes, or -1 for no upper bound; it changes after construction only
    /// through SetLength and Write.
    /// </summary>
    private long m_length = 0;

    #endregion

    #region Constructors

    /// <summary>
    /// The offset and length are stored as given, in inner-stream coordinates.
    /// </summary>
    public WindowStream( System.IO.Stream inner, long offset, long length )
    {
      if( inner == null )
        throw new ArgumentNullException( "inner" );

      m_innerStream = inner;
      m_beginOffset = offset;
      m_length = length;

      // A seekable inner stream is moved into the range [offset, offset + length]. For offset 100
      // and length 50, an inner position of 10 becomes 100, and 200 becomes 150.
      if( m_innerStream.CanSeek )
      {
        // Move the inner stream inside the window before validating it.
        if( m_innerStream.Position < offset )
          m_innerStream.Position = offset;
        else if( ( length != -1 ) && ( m_innerStream.Position > checked( offset + length ) ) )
          m_innerStream.Position = checked( offset + length );
      }

      CheckInnerStream();
    }

    /// <summary>
    /// The section starts wherever the inner stream is positioned now.
    /// </summary>
    public WindowStream( System.IO.Stream inner, long length )
      : this( inner, inner.Position, length )
    {
    }

    /// <summary>
    /// The section covers the rest of the inner stream, and its length is fixed at the remaining
    /// byte count at construction time.
    /// </summary>
    public WindowStream( System.IO.Stream inner )
      : this( inner, inner.Position, checked( inner.Length - inner.Position ) )
    {
    }

    private WindowStream()
    {
    }

    #endregion

    #region System.IO.Stream Members

    [ComVisible( false )]
    public override bool CanRead
    {
      get
      {
        this.CheckIfDisposed();

        return m_innerStream.CanRead;
      }
    }

    [ComVisible( false )]
    public override bool CanSeek
    {
      get
      {
        this.CheckIfDisposed();

        return m_innerStream.CanSeek;
      }
    }

    [ComVisible( false )]
    public override bool CanWrite
    {
      get
      {
        this.CheckIfDisposed();

        return m_innerStream.CanWrite;
      }
    }

    [ComVisible( false )]
    public override long Length
    {
      get
      {
        this.CheckIfDisposed();

        // With no bound, the length follows the inner stream. For an inner length of 1000 and an
        // offset of 100, it is 900.
        if( m_length == -1 )
        {
          if( m_innerStream.CanSeek )
            return checked( m_innerStream.Length - m_beginOffset );

          throw new System.NotSupportedException( "Cannot get the length of this non-seekable stream." );
        }

        return m_length;
      }
    }

    [ComVisible( false )]
    public override long Position
    {
      get
      {
        this.CheckIfDisposed();

        // Make sure that the inner stream is still positioned within this stream.
        this.CheckInnerStream();

        // We need to remove the begin offset from the stream position so that
        // position 0 is at the start of this stream.
        return checked( m_innerStream.Position - m_beginOffset );
      }
      set
      {
        this.CheckIfDisposed();

        if( value < 0 )
          ExceptionThrower.ThrowArgumentOutOfRangeException( "Position", value, "The posision in the stream cannot be set to a negative value." );

        // A value equal to the length is accepted; it places the position at the section's end.
        if( ( m_length != -1 ) && ( value > m_length ) )
          ExceptionThrower.ThrowArgumentOutOfRangeException( "Position", value, "The position in the stream cannot be set beyond the end of the stream." );

        m_innerStream.Position = checked( value + m_beginOffset );
      }
    }

    [ComVisible( false )]
    public override void Flush()
    {
      this.CheckIfDisposed();

      m_innerStream.Flush();
    }

    /// <summary>
    /// The seek is clamped to the section rather than rejected, and it returns the new position in
    /// section coordinates.
    /// </summary>
    [ComVisible( false )]
    public override long Seek( long offset, System.IO.SeekOrigin origin )
    {
      this.CheckIfDisposed();

      this.CheckInnerStream();

      if( ! Enum.IsDefined( typeof( System.IO.SeekOrigin ), origin ) )
        ExceptionThrower.ThrowArgumentOutOfRangeException( "origin", origin, "The seek origin is not a valid SeekOrigin member." );

      long seekPosition = 0;

      // Check if the new position would be set before the start or beyond the end, and correct the seek offset if so.

      switch( origin )
      {
        case System.IO.SeekOrigin.Begin:
          seekPosition = offset;
          // Begin is turned into an inner-stream absolute offset.
          offset = checked( offset + m_beginOffset );

          break;
        case System.IO.SeekOrigin.Current:
          // For Current, the relative offset passes to the inner stream unchanged.
          seekPosition = checked( ( m_innerStream.Position - m_beginOffset ) + offset );

          break;
        case System.IO.SeekOrigin.End:
          if( m_length != -1 )
          {
            seekPosition = checked( m_length + offset );
            // The inner end can lie past the section end, so the offset is shifted back by that
            // gap. For offset 100, length 50 and an inner length of 300, seeking End with -10
            // gives -10 - (200 - 50) = -160, which is inner 140, or section 40.
            offset = checked( offset - ( ( m_innerStream.Length - m_beginOffset ) - m_length ) );
          }
          else
            seekPosition = checked( ( m_innerStream.Length - m_beginOffset ) + offset );

          break;
      }

      // The same correction moves the target onto the nearest edge. For Begin with -5 and a begin
      // offset of 100, the inner offset becomes 95 + 5 = 100, which is section 0; for Begin with
      // 70 and length 50, it becomes 170 - 20 = 150.
      if( seekPosition  < 0 )
        offset = checked( offset - seekPosition );
      else if( ( m_length != -1 ) && ( seekPosition > m_length ) )
        offset = checked( offset - ( seekPosition - m_length ) );

      // Return the WindowStream position, not the inner stream position.
      return checked( m_innerStream.Seek( offset, origin ) - m_beginOffset );
    }

    [ComVisible( false )]
    public override void SetLength( long value )
    {
      this.CheckIfDisposed();

      this.CheckInnerStream();

      // The inner stream is resized so that the section ends value bytes past its start.
      m_innerStream.SetLength( checked( m_beginOffset + value ) );

      // An unbounded section needs no update, because its Length already follows the inner stream.
      if( m_length != -1 )
        m_length = value;
    }

    [ComVisible( false )]
    public override int Read( byte[] buffer, int offset, int count )
    {
      this.CheckIfDisposed();

      this.CheckInnerStream();

      if( !this.CanRead )
        throw new System.NotSupportedException( "The WindowStream object does not support reading." );
      if( buffer == null )
        throw new ArgumentNullException( "buffer" );
      if( offset < 0 )
        ExceptionThrower.ThrowArgumentOutOfRangeException( "offset", offset, "The offset cannot be less than zero." );
      if( count < 0 )
        ExceptionThrower.ThrowArgumentOutOfRangeException( "count", count, "The count cannot be less than zero." );
      if( count > checked( buffer.Length - offset ) )
        ExceptionThrower.ThrowArgumentOutOfRangeException( "count", count, "The count exceeds the buffer's remaining length after offset." );

      // Reads cannot occur past the end, so correct the count to read as much as possible within the limit.
      if( ( m_length != -1 ) && ( checked( m_innerStream.Position - m_beginOffset + count ) > m_length ) )
        count = checked( (int)( m_length - ( m_innerStream.Position - m_beginOffset ) ) );

      return m_innerStream.Read( buffer, offset, count );
    }

    [ComVisible( false )]
    public override void Write( byte[] buffer, int offset, int count )
    {
      this.CheckIfDisposed();

      this.CheckInnerStream();

      if( !this.CanWrite )
        throw new System.NotSupportedException( "The WindowStream object does not support writing." );
      if( buffer == null )
        throw new ArgumentNullException( "buffer" );
      if( offset < 0 )
        ExceptionThrower.ThrowArgumentOutOfRangeException( "offset", offset, "The offset cannot be less than zero." );
      if( count < 0 )
        ExceptionThrower.ThrowArgumentOutOfRangeException( "count", count, "The count cannot be less than zero." );
      if( count > checked( buffer.Length - offset ) )
        ExceptionThrower.ThrowArgumentOutOfRangeException( "count", count, "The count exceeds the buffer's remaining length after offset." );

      // The inner length is captured only when bounded, so that the growth caused by this write
      // can be measured.
      long previousLength = ( m_length != -1 ) ? m_innerStream.Length : 0;

      // Writes are not clamped to the section end.
      m_innerStream.Write( buffer, offset, count );

      // If we had a m_length, reflect the new size in the inner stream (performed in
      // case of growth, since shrinkage is not possible when writing to the stream).
      if( m_length != -1 )
        m_length = checked( m_length + ( m_innerStream.Length - previousLength ) );
    }

    [ComVisible( false )]
    public override void Close()
    {
      // Closing this stream also closes the inner stream.
      this.Dispose( true );
      System.GC.SuppressFinalize( this );
    }

    #endregion Stream Members

    #region Private Methods

    /// <summary>
    /// Finalization passes false, so the inner stream is left open and only the reference is
    /// dropped.
    /// </summary>
    ~WindowStream()
    {
      this.Dispose( false );
    }

    protected virtual void Dispose( bool disposing )
    {
      // The flag makes repeated Close calls harmless.
      if( !m_disposed )
      {
        if( disposing )
          m_innerStream.Close();

        m_innerStream = null;
        m_disposed = true;
      }
    }

    /// <summary>
    /// Every public member calls this first, because the inner stream reference is null after
    /// disposal.
    /// </summary>
    private void CheckIfDisposed()
    {
      if( m_disposed )
        throw new ObjectDisposedException( "WindowStream", "Cannot access a stream once it has been closed." );
    }

    private void CheckInnerStream()
    {
      // Check that somebody hasn't reset the position of the base stream (and therefore
      // brought this object that uses the base into an inconsistent state).
      // Also verify that we aren't past the end of this stream (which would make all
      // following writings wrong when offsetting the write position), unless the limit (m_length)
      // is -1, meaning there is no limit.
      if( ( m_innerStream.Position < m_beginOffset ) ||
        ( ( m_length != -1 ) && ( m_innerStream.Position > checked( m_beginOffset + m_length ) ) ) )
        throw new System.IO.IOException( "The inner stream of the WindowStream has been accessed directly, preventing the WindowStream from working properly." );
    }

    #endregion Private Methods
  }
}
