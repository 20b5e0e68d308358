/*
 * A read-only stream that gives the bytes of an array first and then the data of a stream.
 */
using System;
using System.IO;

namespace Xceed.Utils.Streams
{
  internal class CombinedStream : Stream
  {
    public CombinedStream( byte[] head, Stream tail )
    {
      if( head == null )
        throw new ArgumentNullException( "head" );

      if( tail == null )
        throw new ArgumentNullException( "tail" );

      m_head = head;
      m_tail = tail;
    }

    /// <summary>
    /// A call never spans both parts. With a 3-byte head and a count of 10, the first call returns
    /// 3 and the next call reads from the tail, so callers must loop rather than treat a short read
    /// as the end.
    /// </summary>
    public override int Read( byte[] buffer, int offset, int count )
    {
      if( m_headOffset < m_head.Length )
      {
        int read = Math.Min( count, m_head.Length - m_headOffset );
        Buffer.BlockCopy( m_head, m_headOffset, buffer, offset, read );
        m_headOffset += read;
        return read;
      }

      return m_tail.Read( buffer, offset, count );
    }

    public override bool CanRead { get { return true; } }
    public override bool CanSeek { get { return false; } }
    public override bool CanWrite { get { return false; } }
    public override long Length { get { throw new NotSupportedException(); } }
    public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
    public override void Flush() { }
    public override long Seek( long offset, SeekOrigin origin ) { throw new NotSupportedException(); }
    public override void SetLength( long value ) { throw new NotSupportedException(); }
    public override void Write( byte[] buffer, int offset, int count ) { throw new NotSupportedException(); }

    public override void Close()
    {
      // Only the tail needs closing, since the head is a byte array.
      m_tail.Close();
      base.Close();
    }

    private byte[] m_head;
    /// <summary>
    /// Head bytes already returned. Once it reaches the head length, every read goes to the tail.
    /// </summary>
    private int m_headOffset;
    private Stream m_tail;
  }
}
