/*
 * Encrypts the data written to, or decrypts the data read from, an inner stream with the
 * traditional zip encryption of ZCrypt. The 12-byte encryption header is written when the
 * encrypting stream is made, and read and checked against the password when the decrypting one is.
 */
using System;
using System.IO;

namespace Xceed.Zip
{
  internal class ZCryptStream : Stream
  {
    public ZCryptStream( Stream inner, string password, long keyDerivation, bool encrypt )
    {
      if( inner == null )
        throw new ArgumentNullException( "inner" );

      m_innerStream = inner;
      m_encrypt = encrypt;

      if( encrypt )
      {
        byte[] header;
        m_zcrypt = new ZCrypt( password, keyDerivation, out header );
        inner.Write( header, 0, header.Length );
      }
      else
        m_zcrypt = new ZCrypt( inner, password, keyDerivation );
    }

    public override int Read( byte[] buffer, int offset, int count )
    {
      if( m_encrypt )
        throw new NotSupportedException( "This stream encrypts and cannot be read." );

      int read = m_innerStream.Read( buffer, offset, count );
      m_zcrypt.Decrypt( buffer, offset, read );
      return read;
    }

    public override void Write( byte[] buffer, int offset, int count )
    {
      if( !m_encrypt )
        throw new NotSupportedException( "This stream decrypts and cannot be written." );

      byte[] encrypted = new byte[ count ];
      Buffer.BlockCopy( buffer, offset, encrypted, 0, count );
      m_zcrypt.Crypt( encrypted, 0, count );
      m_innerStream.Write( encrypted, 0, count );
    }

    public override bool CanRead { get { return !m_encrypt && m_innerStream.CanRead; } }
    public override bool CanSeek { get { return false; } }
    public override bool CanWrite { get { return m_encrypt && m_innerStream.CanWrite; } }
    public override long Length { get { throw new NotSupportedException(); } }
    public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
    public override void Flush() { m_innerStream.Flush(); }
    public override long Seek( long offset, SeekOrigin origin ) { throw new NotSupportedException(); }
    public override void SetLength( long value ) { throw new NotSupportedException(); }

    public override void Close()
    {
      m_innerStream.Close();
      base.Close();
    }

    private Stream m_innerStream;
    private ZCrypt m_zcrypt;
    private bool m_encrypt;
  }
}
