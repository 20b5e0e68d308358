/********************************************************************/
/*	AesExtraHeader.cs												*/
/********************************************************************/

using System;
using System.IO;
using Xceed.FileSystem;

namespace Xceed.Zip
{
  /// <summary>
  /// Encapsulates the extra header used with AES encryption.
  /// </summary>
  internal class AesExtraHeader : ExtraHeader
  {
    #region Public static fields

    /// <summary>
    /// The constructor casts this to short with unchecked because 0x9901 is above short.MaxValue.
    /// The resulting negative short is what Signature holds and what Write emits.
    /// </summary>
    [ System.Runtime.InteropServices.ComVisible( false ) ]
    public const ushort AesSignature = 0x9901;
    [ System.Runtime.InteropServices.ComVisible( false ) ]
    public const short VendorVersion = 0x0002;
    [ System.Runtime.InteropServices.ComVisible( false ) ]
    public const short VendorID = 0x4541;

    #endregion

    public AesExtraHeader() : base( unchecked( (short)AesSignature ) )
    {
    }

    [ System.Runtime.InteropServices.ComVisible( false ) ]
    public override bool Volatile
    {
      [ System.Runtime.InteropServices.ComVisible( false ) ]
      get { return true; }
    }

    [ System.Runtime.InteropServices.ComVisible( false ) ]
    public override ExtraHeader CreateInstance( ItemHeader header )
    {
      // Hands back the same instance rather than a new one, so one AesExtraHeader object serves as
      // both the template and the per-item header.
      return this;
    }

    [ System.Runtime.InteropServices.ComVisible( false ) ]
    public override bool Read( ItemHeader header, byte[] data, int offset, int size, bool fromCentralHeader )
    {
      if( header == null )
        throw new ArgumentNullException( "header" );

      if( data == null )
        throw new ArgumentNullException( "data" );

      if( ( offset < 0 ) || ( offset > data.Length ) )
        Xceed.Utils.Exceptions.ExceptionHelper.ThrowArgumentOutOfRangeException( "offset", offset, "The offset is out of range." );

      if( ( size < 0 ) || ( ( offset + size ) > data.Length ) )
        Xceed.Utils.Exceptions.ExceptionHelper.ThrowArgumentOutOfRangeException( "size", size, "The size is out of range." );

      // At least 7 data bytes are needed: 2 for the version, 2 for the vendor ID, 1 for the
      // strength and 2 for the compression method.
      if( size < 7 )
        throw new InvalidZipStructureException( "The FileTimes extra header's reported size is too small." );

      short version = BitConverter.ToInt16( data, offset );
      short vendorID = BitConverter.ToInt16( data, offset + 2 );
      byte strength = data[ offset + 4 ];
      short compressionMethod = BitConverter.ToInt16( data, offset + 5 );

      switch( version )
      {
        case VendorVersion:
        // Only versions 1 and 2 are accepted. Any other version falls out of the switch to the
        // exception below.
        case VendorVersion - 1:
        {
          if( vendorID != VendorID )
            throw new Xceed.FileSystem.FileSystemNotSupportedException( "Unknown AES extra header vendor ID.", null );

          if( strength < 1 || strength > 3 )
            throw new InvalidZipStructureException( "The AES extra header contains an invalid strength value." );

          // Maps the strength code to a key length in bits: 1 gives 128, 2 gives 192 and 3 gives
          // 256.
          int keyLength = ( strength * 64 ) + 64;

          // In a checked context, converting a negative short to ushort throws OverflowException,
          // so a stored value of 0x8000 or above is rejected here.
          header.CompressionMethod = (ZipCompressionMethod)checked( (ushort)compressionMethod );
          header.EncryptionMethod = EncryptionMethod.WinZipAes;
          header.EncryptionStrength = keyLength;

          return true;
        }
      }

      throw new Xceed.FileSystem.FileSystemNotSupportedException( "Unknown AES extra header version.", null );
    }

    [ System.Runtime.InteropServices.ComVisible( false ) ]
    public override short Write( ItemHeader header, System.IO.BinaryWriter writer, bool forCentralHeader )
    {
      if( header == null )
        throw new ArgumentNullException( "header" );

      if( writer == null )
        throw new ArgumentNullException( "writer" );

      // An item that is not encrypted, or is encrypted by another method, produces no bytes and a
      // return of 0.
      if( !header.Encrypted )
        return 0;

      if( header.EncryptionMethod != EncryptionMethod.WinZipAes )
        return 0;

      writer.Write( this.Signature );
      // The data size is always 7, which matches the minimum that Read requires.
      writer.Write( (short)7 );
      // Always written as version 2, whatever version was read.
      writer.Write( VendorVersion );
      writer.Write( VendorID );

      // Inverts the formula used in Read: a key length of 256 becomes (256 - 64) / 64 = 3, and 128
      // becomes 1.
      int strength = ( header.EncryptionStrength - 64 ) / 64;

      if( strength < 1 || strength > 3 )
        throw new Xceed.FileSystem.FileSystemInternalException( "Unexpected encryption strength while writing AES extra header." );

      writer.Write( (byte)strength );
      writer.Write( checked( (short)(ushort)header.CompressionMethod ) );

      // The total is 2 signature bytes + 2 size bytes + 7 data bytes = 11.
      return 11;
    }
  }
}
