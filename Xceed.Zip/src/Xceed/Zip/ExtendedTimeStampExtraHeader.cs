/********************************************************************/
/*	ExtendedTimeStampExtraHeader.cs									*/
/********************************************************************/

using System;
using System.IO;
using Xceed.Utils.Dates;

namespace Xceed.Zip
{
	/// <summary>
	/// Encapsulates the ExtendedTimeStamp extra header.
	/// </summary>
	internal class ExtendedTimeStampExtraHeader : ExtraHeader
	{
		#region Public static fields

    [ System.Runtime.InteropServices.ComVisible( false ) ]
    public const short ExtendedTimeStampSignature = 0x5455; // See appnote 4.5 extensible data fields.
    
		#endregion

    public ExtendedTimeStampExtraHeader()
      : base( ExtendedTimeStampSignature )
    {
    }

    [ System.Runtime.InteropServices.ComVisible( false ) ]
    public override ExtraHeader CreateInstance( ItemHeader header )
    {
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

      if( size < 1 )
        throw new InvalidZipStructureException( "The Extended TimeStamp extra header's reported size is too small." );

      // The first data byte is a set of flags: bit 0 for modified, bit 1 for accessed and bit 2
      // for created. Each set bit announces a 4-byte Unix time, and the times follow in that
      // order.
      bool hasModifiedTimestamp = ( ( data[ offset ] & 0x0001 ) == 0x0001 );
      bool hasAccessedTimestamp = ( ( data[ offset ] & 0x0002 ) == 0x0002 );
      bool hasCreatedTimestamp = ( ( data[ offset ] & 0x0004 ) == 0x0004 );

      // Steps past the flag byte, so offset and size now cover only the time values.
      offset++;
      size--;

      // the modified timestamp is also stored in the local header (extracted via the High Performance Technologies stuff)
      // or in the central header (extracted via the Extended Timestamp stuff).
      if( hasModifiedTimestamp )
      {
        if( size < 4 )
          throw new InvalidZipStructureException( "The Extended TimeStamp extra header's reported size is too small." );

        // Moves past these 4 bytes so that the accessed and created values, if present, are read
        // from the right positions.
        offset += 4;
        size -= 4;
      }

      // From the central header these two times are neither read nor stepped over. This matches
      // Write, which puts only the modified time in the central copy even when it sets the other
      // flags.
      if( hasAccessedTimestamp && !fromCentralHeader )
      {
        if( size < 4 )
          throw new InvalidZipStructureException( "The Extended TimeStamp extra header's reported size is too small." );

        // A time that is already set (not DateTime.MinValue) is kept, so a value assigned before
        // this header is read is not replaced.
        if( header.LastAccessedDateTime == DateTime.MinValue )
          header.LastAccessedDateTime = Dates.FromUnixDateTime( BitConverter.ToUInt32( data, offset ) );

        offset += 4;
        size -= 4;
      }

      if( hasCreatedTimestamp && !fromCentralHeader )
      {
        if( size < 4 )
          throw new InvalidZipStructureException( "The Extended TimeStamp extra header's reported size is too small." );

        if( header.CreationDateTime == DateTime.MinValue )
          header.CreationDateTime = Dates.FromUnixDateTime( BitConverter.ToUInt32( data, offset ) );

        offset += 4;
        size -= 4;
      }

      return true;
    }

    [ System.Runtime.InteropServices.ComVisible( false ) ]
    public override short Write( ItemHeader header, System.IO.BinaryWriter writer, bool forCentralHeader )
    {
      if( header == null )
        throw new ArgumentNullException( "header" );

      if( writer == null )
        throw new ArgumentNullException( "writer" );

      // always write out (just modified timestamp) on central header
      // same on the local header,ecept that we also write out the accessed timestamp and created timestamps because we have them.
      writer.Write( this.Signature );

      byte bitmap;

      // The two layouts differ: the central copy always has 5 data bytes, while the local copy
      // grows by 4 bytes for each optional time.
      if( forCentralHeader )
      {
        writer.Write( (short)5 );

        // only write the modified timestamp
        bitmap = 1;

        // has a LastAccessedTime
        if( header.LastAccessedDateTime != DateTime.MinValue )
          bitmap = unchecked( (byte)( bitmap | unchecked( (byte)0x02 ) ) );

        // has a CreationTime
        if( header.CreationDateTime != DateTime.MinValue )
          bitmap = unchecked( (byte)( bitmap | unchecked( (byte)0x04 ) ) );

        // The accessed and created flags may be set here even though only the modified time
        // follows. Read ignores those two flags when reading a central header.
        writer.Write( bitmap );
        writer.Write( Dates.ToUnixDateTime( header.LastModifiedDateTime ) );

        // The total is 2 signature bytes + 2 size bytes + 1 flag byte + 4 time bytes = 9.
        return 9;
      }
      else
      {
        bitmap = 1;

        // The flag byte plus the modified time, which is always present.
        short dataLength = 1 + 4;

        // DateTime.MinValue marks a time that is not set, so that time is left out of both the
        // flags and the data.
        if( header.LastAccessedDateTime != DateTime.MinValue )
        {
          bitmap |= 0x02;
          dataLength += 4;
        }

        if( header.CreationDateTime != DateTime.MinValue )
        {
          bitmap |= 0x04;
          dataLength += 4;
        }

        writer.Write( dataLength );
        writer.Write( bitmap );
        writer.Write( Dates.ToUnixDateTime( header.LastModifiedDateTime ) );

        if( ( bitmap & 0x02 ) == 0x02 )
          writer.Write( Dates.ToUnixDateTime( header.LastAccessedDateTime ) );

        if( ( bitmap & 0x04 ) == 0x04 )
          writer.Write( Dates.ToUnixDateTime( header.CreationDateTime ) );

        // Adds the 4-byte prefix. With both optional times present, dataLength is 13 and 17 is
        // returned.
        return (short)( dataLength + 4 );
      }
    }
  }
}
