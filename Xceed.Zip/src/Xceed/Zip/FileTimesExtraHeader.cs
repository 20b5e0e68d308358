/********************************************************************/
/*	FileTimesExtraHeader.cs											*/
/********************************************************************/

using System;
using System.IO;

namespace Xceed.Zip
{
  /// <summary>
  /// Encapsulates the FileTimes extra header.
  /// </summary>
  internal class FileTimesExtraHeader : ExtraHeader
  {
    #region Public static fields

    [ System.Runtime.InteropServices.ComVisible( false ) ]
    public const short FileTimesSignature = 0x000A; // See appnote 4.5 extensible data fields.
    /// <summary>
    /// The tag of the record, inside this header's data, that holds the three 8-byte file times.
    /// </summary>
    private const short FileTimesTag = 0x0001; //See appnote 4.5 extensible data fields.

    #endregion

    public FileTimesExtraHeader()
      : base( FileTimesSignature )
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

      // The data must at least hold the 4-byte reserved area that comes before the tag records.
      if( size < 4 )
        throw new InvalidZipStructureException( "The FileTimes extra header's reported size is too small." );

      // index is relative to offset. Each record is a 2-byte tag, a 2-byte size and then that many
      // payload bytes.
      int index = 0 + 4; //ignore Reserved area.
      short tag;
      short extraSize;

      // Example: with size 32, the loop starts at index 4, reads tag 1 and size 24, moves to 8,
      // consumes 24 bytes and stops at 32.
      while( index < size )
      {
        // 4 = tag + size.
        if( ( index + 4 ) > size )
          throw new InvalidZipStructureException( "The FileTimes extra header's reported size is too small." );

        tag = BitConverter.ToInt16( data, offset + index );
        extraSize = BitConverter.ToInt16( data, offset + index + 2 );
        index += 4;

        //if HPFS tag is not set 
        //and the size represent exactly one fileTime (3 * 8bytes [ModifiedTime, LastAccessTime, CreationTime]).
        if( ( tag == 0 )
          && ( extraSize == 0 )
          && ( ( size - index ) == 24 ) )
        {
          // A record with a zero tag and zero size, followed by exactly 24 bytes, is treated as a
          // times record that covers those 24 bytes.
          tag = FileTimesTag;
          extraSize = (short)( size - index );
        }

        // A size of 0x8000 or more reads as negative through ToInt16 and is rejected here.
        if( extraSize < 0 )
          throw new InvalidZipStructureException( "The FileTimes extra header contains an invalid map size." );

        // Keeps the record's payload inside this header, so index never moves past size.
        if( ( index + extraSize ) > size )
          throw new InvalidZipStructureException( "The FileTimes extra header's reported size is too small." );

        switch( tag )
        {
          case FileTimesTag:
            {
              if( extraSize < 24 )
                throw new InvalidZipStructureException( "The FileTimes extra header contains an invalid map size." );

              // Times are applied only from the central copy; a local record is checked and
              // skipped. DateTime.FromFileTime converts each 8-byte Windows file time to local
              // time.
              if( fromCentralHeader )
              {
                header.LastModifiedDateTime = DateTime.FromFileTime( BitConverter.ToInt64( data, offset + index ) );
                header.LastAccessedDateTime = DateTime.FromFileTime( BitConverter.ToInt64( data, offset + index + 8 ) );
                header.CreationDateTime = DateTime.FromFileTime( BitConverter.ToInt64( data, offset + index + 16 ) );
                header.CanChangeDates = false;
              }

              // Advances by the declared size, so any bytes beyond the three times in a longer
              // record are skipped.
              index += extraSize;
            }
            break;

          default:
            //Unsupported extra header
            index += extraSize;
            break;
        }//switch( tag )

      }//while( index < size )

      return true;
    }

    [ System.Runtime.InteropServices.ComVisible( false ) ]
    public override short Write( ItemHeader header, System.IO.BinaryWriter writer, bool forCentralHeader )
    {
      if( header == null )
        throw new ArgumentNullException( "header" );

      if( writer == null )
        throw new ArgumentNullException( "writer" );

      writer.Write( this.Signature );

      // "HVZP" extension states that the Reserved area is needed.
      writer.Write( unchecked( (short)( forCentralHeader ? 32 : 4 ) ) ); //+-Extra.Length
      writer.Write( 0 ); //Reserved area

      // accessSize tracks the data length: 4 reserved bytes, plus 28 in the central header for the
      // tag, the size and three 8-byte times.
      short accessSize = 4;
      if( forCentralHeader )
      {
        accessSize += (short)( 4 + 24 );
        writer.Write( FileTimesTag );
        writer.Write( (short)24 );
        // ToFileTime converts local time to a UTC file time, the reverse of the FromFileTime call
        // in Read.
        DateTime time = header.LastModifiedDateTime;
        long fileTimeValue = time.ToFileTime();

        writer.Write( fileTimeValue );

        // An accessed or created time that is not set is replaced by the modified time, so all
        // three slots are always filled.
        if( header.LastAccessedDateTime == DateTime.MinValue )
          writer.Write( fileTimeValue );
        else
          writer.Write( header.LastAccessedDateTime.ToFileTime() );

        if( header.CreationDateTime == DateTime.MinValue )
          writer.Write( fileTimeValue );
        else
          writer.Write( header.CreationDateTime.ToFileTime() );
      }

      // The local copy is 4 + 4 = 8 bytes and the central copy is 32 + 4 = 36, matching the size
      // values 4 and 32 written above.
      return (short)( accessSize + 4 );
    }
  }
}
