/*
 * Passes reads through to an inner stream while it computes the CRC-32 of the data, and when the
 * inner stream reports its end, compares it with the expected value and throws on a mismatch. The
 * static helpers compute the zip CRC-32 (polynomial 0xEDB88320), whole or one byte at a time.
 */
using System;
using System.IO;

namespace Xceed.Utils.Streams
{
  internal class ChecksumStream : Stream
  {
    /// <summary>
    /// The expected value is kept as a signed int and compared later with the bit pattern of the
    /// computed CRC. A null inner stream, or any type other than CRC32, is rejected before anything
    /// is stored.
    /// </summary>
    public ChecksumStream( Stream inner, ChecksumType type, int expectedChecksum )
    {
      if( inner == null )
        throw new ArgumentNullException( "inner" );

      if( type != ChecksumType.CRC32 )
        throw new NotSupportedException( "Only the CRC-32 checksum is supported." );

      m_innerStream = inner;
      m_expected = expectedChecksum;
    }

    /// <summary>
    /// Takes and returns the CRC in its final, inverted form, so results chain across calls.
    /// Starting from 0 and feeding a buffer in two parts gives the same value as feeding it whole,
    /// and a count of 0 returns the input unchanged.
    /// </summary>
    public static uint CalculateCrc32( byte[] buffer, int offset, int count, uint crc )
    {
      crc = ~crc;
      for( int i = offset; i < offset + count; i++ )
        crc = UniqueCrc32( crc, buffer[ i ] );

      return ~crc;
    }

    public static uint UniqueCrc32( uint crc, uint value )
    {
      // The low byte of crc XOR value selects a table entry, which is XORed with crc shifted right
      // by 8.
      return mg_table[ ( crc ^ value ) & 0xFF ] ^ ( crc >> 8 );
    }

    public override int Read( byte[] buffer, int offset, int count )
    {
      int read = m_innerStream.Read( buffer, offset, count );

      // A zero-byte read for a request of zero bytes does not count as the end of data. The check
      // runs on the first zero-byte read of a non-empty request, and m_verified keeps later reads
      // from checking or throwing again.
      if( read > 0 )
        m_crc = CalculateCrc32( buffer, offset, read, m_crc );
      else if( count > 0 && !m_verified )
      {
        m_verified = true;
        if( ( int )m_crc != m_expected )
          throw new IOException( "The CRC-32 checksum of the data does not match the expected checksum." );
      }

      return read;
    }

    public override bool CanRead { get { return m_innerStream.CanRead; } }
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
      m_innerStream.Close();
      base.Close();
    }

    private static uint[] BuildTable()
    {
      uint[] table = new uint[ 256 ];
      for( uint n = 0; n < 256; n++ )
      {
        uint c = n;
        for( int k = 0; k < 8; k++ )
          c = ( ( c & 1 ) != 0 ) ? ( 0xEDB88320 ^ ( c >> 1 ) ) : ( c >> 1 );
        table[ n ] = c;
      }
      return table;
    }

    private static readonly uint[] mg_table = BuildTable();
    private Stream m_innerStream;
    private int m_expected;
    /// <summary>
    /// Starts at 0, which is the right seed because CalculateCrc32 inverts on entry and on exit.
    /// </summary>
    private uint m_crc;
    private bool m_verified;
  }
}
