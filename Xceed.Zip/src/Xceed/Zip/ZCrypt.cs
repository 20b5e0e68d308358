/*
 * Encrypts and decrypts zip entry data with the traditional zip password cipher. Three 32-bit keys
 * start from fixed values, absorb the password, and then advance with every plaintext byte, so
 * each instance is stateful and bytes must pass through it in stream order. Before any data, a
 * 12-byte header goes through the same keys. The writing constructor builds and encrypts a random
 * header and hands it back, while the reading constructor decrypts one from the stream and checks
 * a seed byte to reject a wrong password.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Xceed.Utils.Streams;

namespace Xceed.Zip
{
	internal class ZCrypt
	{
		/// <summary>
		/// Indices 10 and 11 of the header carry the two low bytes of the user seed.
		/// </summary>
		private const ushort HeaderLength = 12;

		private struct zcryptStructure
		{
			[ComVisible( false )]
			public uint[] Keys;
			[ComVisible( false )]
			public byte[] Header;
			[ComVisible( false )]
			public string Password;
			[ComVisible( false )]
			public long UserSeed;
		}

		/// <summary>
		/// All cipher state lives here; it is a struct field, so the this.m_zcrypt assignments
		/// change it in place.
		/// </summary>
		private zcryptStructure m_zcrypt;
		private static byte[] m_zcryptFast = { 
									201, 247,  24, 143,  138,  30,  93,  42, 246,  12, 105,  25,  62,  11,  47, 219,
									218, 143,  42, 248,  141,  29, 106,  41, 225,  11,  96,  32,  71,  78,  42, 231,
									230, 250,  95, 230,  188,  27,  92,  44, 224,  12, 105,  35,  62,  53,  43, 159,
									237, 204,  45, 251,  255,  30,  93,  94, 235,  55,  92,  94, 118,  11,  25, 216,
									217, 143,  21, 244,  143, 111,  101,  29, 224,   8, 110,  46, 125,  11,  25, 161,
									157, 212,  43, 143,  132,  26,  27, 123, 238,  63, 112,  44,  69,  55,  38, 235,
									157, 183,  26, 180,  255,  93,  43, 110, 172,  79,  36,  94, 118,  11,  25, 216,
									217, 143,  10, 254, 185,  27, 114,  29, 237,   8,  27,   5,  64,  11,  96 };

		/// <summary>
		/// Reading side: consumes the header bytes from the stream, leaving the keys ready to
		/// decrypt the entry data that follows.
		/// </summary>
		public ZCrypt( Stream stream, string password, long userSeed )
		{
			this.m_zcrypt.Password = password;
			this.m_zcrypt.UserSeed = userSeed;
			this.m_zcrypt.Header = new byte[HeaderLength];

			this.ReadHeader( stream );
		}

		/// <summary>
		/// Writing side: the caller must store the returned header ahead of the encrypted data,
		/// because the keys have already advanced past it.
		/// </summary>
		public ZCrypt( string password, long userSeed, out byte[] header )
		{
			this.m_zcrypt.Password = password;
			this.m_zcrypt.UserSeed = userSeed;
			this.m_zcrypt.Header = new byte[HeaderLength];

			this.WriteHeader();

			header = this.m_zcrypt.Header;
		}

		[ComVisible( false )]
		public void Crypt( byte[] buffer, int offset, int count )
		{
			// The keys advance with the plaintext byte, so the update happens before that byte is
			// overwritten with ciphertext.
			for( int i = offset; i < ( count + offset ); i++ )
			{
				byte temp = DecryptByte();
				this.UpdateKeys( buffer[ i ] );
				buffer[ i ] = ( byte )( temp ^ buffer[ i ] );
			}
		}

		[ComVisible( false )]
		public void Decrypt( byte[] buffer, int offset, int count )
		{
			for( int i = offset; i < ( count + offset ); i++ )
			{
				// Here the plaintext exists only after the XOR, so the key update follows it,
				// which keeps the keys in step with Crypt.
				buffer[ i ] = ( byte )( buffer[ i ] ^ this.DecryptByte() );
				this.UpdateKeys( buffer[ i ] );
			}
		}

		private void ReadHeader( Stream stream )
		{
			int totalRead = 0;

			while( totalRead < HeaderLength )
			{
				int bytesRead = stream.Read( this.m_zcrypt.Header, totalRead, System.Convert.ToInt32( HeaderLength ) - totalRead );

				// At end of stream the loop stops early, and any unread header bytes keep their
				// zero value.
				if( bytesRead <= 0 )
					break;

				totalRead += bytesRead;
			}

			this.InitializeKeys();

			this.Decrypt( this.m_zcrypt.Header, 0, System.Convert.ToInt32( HeaderLength ) );

			// The last byte must match the second byte of the user seed
			if( ( long )( this.m_zcrypt.Header[ 11 ] ) != ( ( this.m_zcrypt.UserSeed >> 8 ) & 0xFF ) )
				throw new InvalidDecryptionPasswordException();
		}

		private void WriteHeader()
		{
			this.RandomizeHeader();
			this.InitializeKeys();
			this.Crypt( this.m_zcrypt.Header, 0, System.Convert.ToInt32( HeaderLength ) );
		}

		private byte DecryptByte()
		{
			// Only the low 16 bits of key 2 count, with bit 1 forced on. Example: key 2 = 0x100
			// gives temp 258, and 258 × 259 = 66822; shifted right by 8 that is 261, whose low
			// byte is 5.
			UInt16 temp = ( UInt16 )( this.m_zcrypt.Keys[ 2 ] | 2 );

			return ( byte )( ( ( temp * ( temp ^ 1 ) ) >> 8 ) & 0xFF );
		}

		private void RandomizeHeader()
		{
			// Ten bytes from the cryptographic generator fill indices 0 to 9. A seed of 0x1234
			// puts 0x34 at index 10 and 0x12 at index 11, the byte that ReadHeader checks.
			byte[] noise = new byte[ 10 ];

			using( RandomNumberGenerator generator = RandomNumberGenerator.Create() )
				generator.GetBytes( noise );

			for( int index = 0; index < 10; index++ )
				this.m_zcrypt.Header[ index ] = noise[ index ];

			// Put the least significant byte of the user seed at the 11th byte
			this.m_zcrypt.Header[ 10 ] = ( byte )( this.m_zcrypt.UserSeed & 0xFF );

			// Put the second byte of the user seed at the 12th byte
			this.m_zcrypt.Header[ 11 ] = ( byte )( ( this.m_zcrypt.UserSeed >> 8 ) & 0xFF );
		}

		private void InitializeKeys()
		{
			// Encoding.ASCII turns characters outside ASCII into '?', so such passwords yield the
			// same keys as their '?' form.
			byte[] passwordBytes = System.Text.Encoding.ASCII.GetBytes( this.m_zcrypt.Password );
			this.m_zcrypt.Keys = new uint[3];

			this.m_zcrypt.Keys[ 0 ] = 0x12345678;
			this.m_zcrypt.Keys[ 1 ] = 0x23456789;
			this.m_zcrypt.Keys[ 2 ] = 0x34567890;

			if( m_zcryptFast[ ( int )( this.m_zcrypt.Keys[ 1 ] % 0x10 ) ] == 0 )
				throw new ZipException( "Cannot initialize random encryption header" );

			for( int i = 0; i < passwordBytes.Length; i++ )
				UpdateKeys( passwordBytes[ i ] );
		}

		private void UpdateKeys( byte b )
		{
			// Key 1 absorbs the low byte of the new key 0 and is multiplied with unsigned
			// wraparound; key 2 then absorbs the top byte of key 1.
			this.m_zcrypt.Keys[ 0 ] = ChecksumStream.UniqueCrc32( this.m_zcrypt.Keys[ 0 ], b );

			this.m_zcrypt.Keys[ 1 ] += ( this.m_zcrypt.Keys[ 0 ] & 0xFF );
			this.m_zcrypt.Keys[ 1 ] = ( ( this.m_zcrypt.Keys[ 1 ] * 0x08088405 ) + 1 );

			this.m_zcrypt.Keys[ 2 ] = ChecksumStream.UniqueCrc32( this.m_zcrypt.Keys[ 2 ], ( this.m_zcrypt.Keys[ 1 ] >> 24 ) );
		}
	}
}
