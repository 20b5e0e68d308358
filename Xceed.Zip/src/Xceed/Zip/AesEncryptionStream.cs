/*
 * Encrypts on write or decrypts on read the data of an archive entry with keys derived from a
 * password, producing or consuming the layout salt, 2-byte password verifier, ciphertext, then a
 * 10-byte authentication code. The constructor handles salt and verifier, so the inner stream must
 * be positioned at the start of that layout when it runs. Direction is fixed there: a non-null
 * m_footerStream means reading, and every member branches on it. Data goes through AES in counter
 * mode and an HMAC-SHA1 over the ciphertext, and the code is written or compared only when Close
 * runs.
 */
using System;
using System.IO;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Encryption;
using Xceed.Utils.Streams;
using Xceed.FileSystem;
using Xceed.Zip;

namespace Xceed.Zip
{
    internal class AesEncryptionStream : Stream
    {
        /// <summary>
        /// HMAC-SHA1 yields 20 bytes; only the first 10 are stored and compared.
        /// </summary>
        private const int AuthenticationCodeLength = 10;

        private Stream m_innerStream;
        private HeaderFooterStream m_footerStream;
        private RijndaelCtrMode m_rijndael;
        private System.Security.Cryptography.HMACSHA1 m_hmacSha1;

        /// <summary>Initializes a new instance of the AesEncryptionStream class given the underlying
        /// stream, password, encryption strength in bits, and encryption or decryption specification.
        /// </summary>
        /// <param name="innerStream">The underlying stream.  It must be writable for encryption or
        /// readable for decryption.  It is closed when this stream is closed.</param>
        /// <param name="password">The password which will be used to create a 2-byte verifier key,
        /// a cipher key and a MAC key.  The 2-byte verifier key is written in the encrypted stream
        /// to allow decryption validation.</param>
        /// <param name="strength">The encryption key strength of the AES encryption.  It must be
        /// either 128, 192 or 256.</param>
        /// <param name="writing">True to write and encrypt data to the underlying stream.  False
        /// to read and decrypt data on the underlying stream.</param>
        public AesEncryptionStream( Stream innerStream, string password, int strength, bool writing )
        {
            if( innerStream == null )
                throw new ArgumentNullException( "innerStream" );

            if( writing && !innerStream.CanWrite )
                throw new ArgumentException( "The inner stream must be writable.", "innerStream" );

            if( !writing && !innerStream.CanRead )
                throw new ArgumentException( "The inner stream must be readable.", "innerStream" );

            if( password == null )
                throw new ArgumentNullException( "password" );

            if( password.Length == 0 )
                throw new ArgumentException( "The password cannot be empty.", "password" );

            if( strength != 128 && strength != 192 && strength != 256 )
                throw new ArgumentException( "The strength must be 128, 192 or 256.", "strength" );

            Licenser.VerifyLicense( FeatureID.WinZipAes );

            m_innerStream = innerStream;

            // Generate a cryptographically strong salt and write it to the stream, or read it from the stream.
            byte[] salt = new byte[ strength / 16 ];

            // The salt is half the key length: 8 bytes for 128-bit, 12 for 192-bit, 16 for 256-bit
            // strength.
            if( writing == true )
            {
                System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider();
                rng.GetBytes( salt );

                // Written first so a reader can recover it before deriving any key.
                innerStream.Write( salt, 0, ( int )salt.Length );
            }
            else
            {
                int read = 0;

                // Read may return fewer bytes than asked, so this loops until the salt is complete
                // and treats a zero read as a truncated stream.
                while( read < salt.Length )
                {
                    int numRead = innerStream.Read( salt, read, (salt.Length) - read );

                    if( numRead == 0 )
                        throw new IOException( "Unexpected end of stream while reading encrypted stream." );

                    read = read + numRead;
                }
            }

            // Create an RFC2898 key derivation object to generate the two keys and the verifier bytes.
            DeriveBytesRfc2898 rfc2898 = new DeriveBytesRfc2898( password, salt );

            // Generate the encryption key and the HMACSHA1 authentication key based on the strength of the cipher.
            int keyUseLength = strength / 8;  // Bytes (32,24,16)
            // 128-bit strength gives 16-byte keys and 256-bit gives 32; writer and reader make
            // these three requests in the same order with the same password and salt, which is how
            // both sides reach the same keys and verifier, so their order and lengths must not
            // change.
            byte[] keyEncipher = rfc2898.GetBytes( keyUseLength );
            byte[] keyAuthenticate = rfc2898.GetBytes( keyUseLength );
            byte[] verifier = rfc2898.GetBytes( 2 );

            // Write or read the 2-byte verifier key to or from the stream, and match it to verify
            // the supplied password is valid.

            if( writing == true )
                innerStream.Write( verifier, 0, ( int )verifier.Length );
            else
            {
                byte[] verifierRead = new byte[ 2 ];
                // A short first read is retried once for the second byte; a zero from either read
                // means the stream ended before the verifier.
                int check = innerStream.Read( verifierRead, 0, 2 );

                if( check == 1 )
                    check = innerStream.Read( verifierRead, 1, 1 );

                if( check == 0 )
                    throw new IOException( "Unexpected end of stream while reading encrypted stream." );

                // A wrong password is rejected here, before any data is decrypted.
                if( verifier[ 0 ] != verifierRead[ 0 ] || verifier[ 1 ] != verifierRead[ 1 ] )
                    throw new InvalidDecryptionPasswordException( "The provided password does not match the verifier key." );
            }

            // Create the Rijndael CTR mode cipher and the HMACSHA1 authentication hash.
            m_rijndael = new RijndaelCtrMode( keyEncipher, 16 );
            m_hmacSha1 = new System.Security.Cryptography.HMACSHA1( keyAuthenticate );

            // When decrypting, set up the footer stream which holds back the authentication value so it can be
            // verified on close.  When encrypting, the authentication value is written on close.
            if( writing == false )
            {
                // Only the reading direction creates this object, which is why its presence makes
                // the stream readable and not writable.
                m_footerStream = new HeaderFooterStream( m_innerStream );
                m_footerStream.ReservedFooter = AesEncryptionStream.AuthenticationCodeLength;
            }
        }

        private bool m_disposed;

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public override  bool CanRead
        {
            [System.Runtime.InteropServices.ComVisibleAttribute( false )]
            get
            {
                return ( m_footerStream != null );
            }
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public override bool CanSeek
        {
            [System.Runtime.InteropServices.ComVisibleAttribute( false )]
            get
            {
                return false;
            }
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public override bool CanWrite
        {
            [System.Runtime.InteropServices.ComVisibleAttribute( false )]
            get
            {
                return ( m_footerStream == null );
            }
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public override long Length
        {
            [System.Runtime.InteropServices.ComVisibleAttribute( false )]
            get
            {
                throw new NotSupportedException( "Cannot return the length of an AesEncryptionStream." );
            }
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public override long Position
        {
            [System.Runtime.InteropServices.ComVisibleAttribute( false )]
            get
            {
                throw new NotSupportedException( "Cannot return the position of an AesEncryptionStream." );
            }

            [System.Runtime.InteropServices.ComVisibleAttribute( false )]
            set
            {
                throw new NotSupportedException( "Cannot seek in an AesEncryptionStream." );
            }
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public override void Flush()
        {
            // Writing goes straight to the inner stream, so that is what gets flushed; reading
            // goes through the footer stream.
            if( m_footerStream == null )
                m_innerStream.Flush();
            else
                m_footerStream.Flush();
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public override int Read( byte[] buffer, int offset, int count )
        {
            if( m_footerStream == null )
                throw new NotSupportedException( "Cannot read from this stream. It is open for writing." );

            // Reads go through the footer stream so the trailing code bytes are never returned,
            // hashed or decrypted as data.
            int read = m_footerStream.Read( buffer, offset, count );

            if( read > 0 )
            {
                // Calculate the running authentication value, then decrypt the encrypted block.
                m_hmacSha1.TransformBlock( buffer, offset, read, buffer, offset );
                // The MAC covers ciphertext, so it is fed before this call overwrites the buffer
                // with plaintext; in counter mode decrypting is the same keystream operation as
                // encrypting, hence Encrypt.
                m_rijndael.Encrypt( buffer, offset, read );
            }

            // A return of 0 marks the end of the data; integrity is not checked until Close.
            return read;
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public override long Seek( long offset, SeekOrigin origin )
        {
            throw new NotSupportedException( "Cannot seek in an AesEncryptionStream." );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public override void SetLength( long value )
        {
            throw new NotSupportedException( "Cannot set the length of an AesEncryptionStream." );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public override void Write( byte[] buffer, int offset, int count )
        {
            if( m_footerStream != null )
                throw new NotSupportedException( "Cannot write in this stream. It is open for reading." );

            if( buffer == null )
                throw new ArgumentNullException( "buffer" );

            if( offset < 0 )
                ExceptionHelper.ThrowArgumentOutOfRangeException( "offset", offset, "The offset cannot be less than zero." );

            if( count < 0 )
                ExceptionHelper.ThrowArgumentOutOfRangeException( "count", count, "The count cannot be less than zero." );

            if( count > buffer.Length - offset )
                ExceptionHelper.ThrowArgumentOutOfRangeException( "count", count, "The count exceeds the buffer's remaining length after offset." );

            // The caller's buffer is overwritten with ciphertext in place, so its contents are not
            // plaintext after Write returns; a zero count skips cipher and MAC.
            if( count > 0 )
            {
                // Encrypt the supplied block in place, then calculate the running authentication value.
                m_rijndael.Encrypt( buffer, offset, count );
                // Hashed after encryption so the code covers the same ciphertext the reader will
                // feed to its MAC.
                m_hmacSha1.TransformBlock( buffer, offset, count, buffer, offset );
            }

            m_innerStream.Write( buffer, offset, count );
        }

        ~AesEncryptionStream()
        {
            // Runs only when Close was never called and skips the authentication step, so a
            // writing stream that is only finalized leaves its data without a code.
            Dispose( false );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public override void Close()
        {
            // Dispose(true) does the final write or check and closes the inner stream before the
            // base class Close runs.
            Dispose( true );
            GC.SuppressFinalize( this );

            base.Close();
        }

        protected virtual void Dispose( bool disposing )
        {
            if( m_disposed == true )
                return;

            bool codeMismatch = false;

            if( disposing == true )
            {
                // Writing direction: every Write has already been hashed, so the hash can be
                // finished now.
                if( m_footerStream == null )
                {
                    // On any successful write, close the running calculation of the authentication value, capture it up to the
                    // reserved length, then write this value.
                    m_hmacSha1.TransformFinalBlock( new byte[ 0 ], 0, 0 );
                    byte[] footer = m_hmacSha1.Hash;

                    if( footer.Length < AesEncryptionStream.AuthenticationCodeLength )
                        throw new FileSystemInternalException( "Unexpected HMACSHA1 authentication value length." );

                    // Written after the last Write, so the code is appended at the very end of the
                    // data.
                    m_innerStream.Write( footer, 0, AesEncryptionStream.AuthenticationCodeLength );
                }
                else
                {
                    // On any successful read, close the running calculation of the authentication value, then
                    // compare it with the footer which was held back by the footer stream.
                    byte[] footerRecord = new byte[ m_footerStream.ReservedFooter ];
                    // Takes the trailing bytes that the footer stream kept back from Read.
                    m_footerStream.GetFooter( footerRecord, 0 );

                    // Close the calculation, retrieve the hash on our side.
                    m_hmacSha1.TransformFinalBlock( new byte[ 0 ], 0, 0 );
                    byte[ ] footer = m_hmacSha1.Hash;

                    if( footer.Length < footerRecord.Length )
                        throw new FileSystemInternalException( "Unexpected HMACSHA1 authentication value length." );

                    // Compared byte by byte and any difference throws once the stream is released,
                    // so data already returned by Read is known to be intact only once Close succeeds.
                    for( int ii = 0; ii < footerRecord.Length; ii++ )
                    {
                        if( footer[ ii ] != footerRecord[ ii ] )
                            codeMismatch = true;
                    }
                }

                // Close the inner stream and release the cipher.
                m_innerStream.Close();

                // The cipher is released only on an explicit Close; the finalizer path just drops
                // the references below.
                m_rijndael.Dispose();
                ( ( IDisposable )m_hmacSha1 ).Dispose();
            }

            // Cleared on both paths; m_disposed then makes any later Close return at once.
            m_innerStream = null;
            m_rijndael = null;
            m_hmacSha1 = null;
            m_disposed = true;

            if( codeMismatch )
                throw new ZipIOException( "The calculated authentication value does not match the reported value." );
        }

        private void CheckIfDisposed()
        {
            if( m_disposed == true )
                throw new ObjectDisposedException( "ChecksumStream", "Cannot access a stream once it has been closed." );
        }
    }
}
