/*
 * The Unicode path extra field (0x7075, as in the zip application note): version 1, the CRC-32 of
 * the name as stored in the header, then the name in UTF-8. Read replaces the header's name with
 * the Unicode one when the CRC-32 shows that the stored name is the one it was written for.
 */
using System;
using System.IO;
using System.Text;
using Xceed.Utils.Streams;

namespace Xceed.Zip
{
  internal class UnicodeExtraHeader : ExtraHeader
  {
    [System.Runtime.InteropServices.ComVisible( false )]
    public const short UnicodeSignature = 0x7075;

    public UnicodeExtraHeader()
      : base( UnicodeSignature )
    {
    }

    public override ExtraHeader CreateInstance( ItemHeader header )
    {
      return this;
    }

    public override bool Read( ItemHeader header, byte[] data, int offset, int size, bool fromCentralHeader )
    {
      if( header == null )
        throw new ArgumentNullException( "header" );

      if( data == null )
        throw new ArgumentNullException( "data" );

      if( ( offset < 0 ) || ( size < 0 ) || ( offset + size > data.Length ) )
        Xceed.Utils.Exceptions.ExceptionHelper.ThrowArgumentOutOfRangeException( "size", size, "The size is out of range." );

      // Only version 1 is known; a field of another version is skipped.
      if( size >= 5 && data[ offset ] == 1 && BitConverter.ToUInt32( data, offset + 1 ) == NameCrc32( header ) )
      {
        string name = Encoding.UTF8.GetString( data, offset + 5, size - 5 );
        bool isFolder = header.IsFolder;
        header.FileName = ItemHeader.FixFilename( name );
        header.IsFolder = isFolder;
      }

      return true;
    }

    public override short Write( ItemHeader header, BinaryWriter writer, bool forCentralHeader )
    {
      if( header == null )
        throw new ArgumentNullException( "header" );

      if( writer == null )
        throw new ArgumentNullException( "writer" );

      byte[] name = Encoding.UTF8.GetBytes( ItemHeader.UnfixFilename( header.FileName ) );
      writer.Write( this.Signature );
      writer.Write( checked( ( short )( 5 + name.Length ) ) );
      writer.Write( ( byte )1 );
      writer.Write( NameCrc32( header ) );
      writer.Write( name );
      return checked( ( short )( 9 + name.Length ) );
    }

    private static uint NameCrc32( ItemHeader header )
    {
      byte[] stored = Xceed.Utils.Strings.Encoding.OEMEncoding.GetBytes( ItemHeader.UnfixFilename( header.FileName ) );
      return ChecksumStream.CalculateCrc32( stored, 0, stored.Length, 0 );
    }
  }
}
