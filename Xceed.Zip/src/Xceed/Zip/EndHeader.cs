/*
 * Holds the fields of a zip archive's end-of-central-directory record and moves them between
 * streams in both the classic and the Zip64 layouts. The three read methods start just past a
 * record's signature, since none of them reads one, and each overwrites the shared fields it
 * covers. WriteToStream writes a Zip64 locator ahead of the classic record only when Zip64Format
 * is true. That locator points at a Zip64 record whose disk and offset must already be set in
 * Zip64EndHeaderDiskNumber and Zip64EndHeaderOffset, such as one written by WriteZip64EndHeader.
 * Zip64Format is derived from the current field values, so it should be checked only after the
 * counts and offsets are final.
 */
using System;
using System.IO;

namespace Xceed.Zip
{
  internal sealed class EndHeader
  {
    /// <summary>
    /// BinaryWriter writes these values little-endian ahead of the Zip64 record, the Zip64 locator
    /// and the classic record; none of the read methods here reads them back.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible( false )]
    public const uint Zip64Signature = (uint)0x06064b50;
    [System.Runtime.InteropServices.ComVisible( false )]
    public const uint Zip64LocatorSignature = (uint)0x07064b50;
    [System.Runtime.InteropServices.ComVisible( false )]
    public const uint Signature = (uint)0x06054B50;

    /// <summary>
    /// Stream position at the start of the last body read, after the signature the caller consumed.
    /// </summary>
    private long m_currentOffset;
    private uint m_centralDiskNumber;
    private ulong m_nbCentralOnCurrDisk;
    private ulong m_nbCentralHeaders;
    private ulong m_centralDirSize;
    private long m_centralDirOffset;
    /// <summary>
    /// Byte length of the comment under Encoding.Default, kept in step by the ZipComment setter and
    /// by ReadFromStream, so WriteToStream writes a length that matches the bytes it emits.
    /// </summary>
    private ushort m_zipCommentLength;
    private uint m_currentDiskNumber;
    private string m_zipComment;

    //need separate fields for 64bit
    private uint m_zip64EndHeaderDisk;
    /// <summary>
    /// Filled by ReadZip64EndLocator, or set by a caller before WriteToStream; it is only written
    /// when Zip64Format is true.
    /// </summary>
    private long m_zip64EndHeaderOffset;

    public EndHeader()
    {
      // Starts at 0xFFFFFFFF, which alone makes Zip64Format true until DiskNumber is assigned or a
      // read replaces it.
      m_currentDiskNumber = 0xFFFFFFFF;
      m_zipComment = String.Empty;
    }

    public EndHeader( EndHeader original )
    {
      m_currentDiskNumber = 0xFFFFFFFF;
      m_zipComment = String.Empty;

      // Only the comment is copied, through the setter so its byte length is recomputed; counts,
      // sizes and offsets start at zero.
      this.ZipComment = original.ZipComment;
    }

    public EndHeader( BinaryReader reader )
    {
      m_currentDiskNumber = 0xFFFFFFFF;
      m_zipComment = String.Empty;

      this.ReadFromStream( reader );
    }

    [System.Runtime.InteropServices.ComVisible( false )]
    public uint DiskNumber
    {
      [System.Runtime.InteropServices.ComVisible( false )]
      get
      {
        return m_currentDiskNumber;
      }

      [System.Runtime.InteropServices.ComVisible( false )]
      set
      {
        m_currentDiskNumber = value;
      }
    }

    [System.Runtime.InteropServices.ComVisible( false )]
    public long Offset
    {
      [System.Runtime.InteropServices.ComVisible( false )]
      get
      {
        return m_currentOffset;
      }

      [System.Runtime.InteropServices.ComVisible( false )]
      set
      {
        m_currentOffset = value;
      }
    }

    [System.Runtime.InteropServices.ComVisible( false )]
    public uint CentralDiskNumber
    {
      [System.Runtime.InteropServices.ComVisible( false )]
      get
      {
        return m_centralDiskNumber;
      }

      [System.Runtime.InteropServices.ComVisible( false )]
      set
      {
        m_centralDiskNumber = value;
      }
    }

    [System.Runtime.InteropServices.ComVisible( false )]
    public ulong CentralHeadersCurrentDisk
    {
      [System.Runtime.InteropServices.ComVisible( false )]
      get
      {
        return m_nbCentralOnCurrDisk;
      }

      [System.Runtime.InteropServices.ComVisible( false )]
      set
      {
        m_nbCentralOnCurrDisk = value;
      }
    }

    [System.Runtime.InteropServices.ComVisible( false )]
    public ulong CentralHeadersTotal
    {
      [System.Runtime.InteropServices.ComVisible( false )]
      get
      {
        return m_nbCentralHeaders;
      }

      [System.Runtime.InteropServices.ComVisible( false )]
      set
      {
        m_nbCentralHeaders = value;
      }
    }

    [System.Runtime.InteropServices.ComVisible( false )]
    public ulong CentralDirectorySize
    {
      [System.Runtime.InteropServices.ComVisible( false )]
      get
      {
        return m_centralDirSize;
      }

      [System.Runtime.InteropServices.ComVisible( false )]
      set
      {
        m_centralDirSize = value;
      }
    }

    [System.Runtime.InteropServices.ComVisible( false )]
    public long CentralDirectoryOffset
    {
      [System.Runtime.InteropServices.ComVisible( false )]
      get
      {
        return m_centralDirOffset;
      }

      [System.Runtime.InteropServices.ComVisible( false )]
      set
      {
        m_centralDirOffset = value;
      }
    }

    [System.Runtime.InteropServices.ComVisible( false )]
    public string ZipComment
    {
      [System.Runtime.InteropServices.ComVisible( false )]
      get
      {
        return m_zipComment;
      }

      [System.Runtime.InteropServices.ComVisible( false )]
      set
      {
        // The length is counted in Encoding.Default bytes, the same encoding WriteToStream uses,
        // so under a multibyte default encoding a comment with fewer than 65535 characters can
        // still be rejected.
        int byteCount = System.Text.Encoding.Default.GetByteCount( value );

        if( byteCount > 0xFFFF )
          throw new System.ArgumentException( @"The zip comment can not exceed 65535 bytes." );

        m_zipCommentLength = checked( ( ushort )byteCount );
        m_zipComment = value;
      }
    }

    [System.Runtime.InteropServices.ComVisible( false )]
    public bool Zip64Format
    {
      [System.Runtime.InteropServices.ComVisible( false )]
      get
      {
        // Each limit is the all-ones value of the classic field width, so reaching that maximum
        // also counts. For example, with the other fields small, 70000 entries or exactly 0xFFFF
        // entries give true, while 65534 gives false.
        if( m_currentDiskNumber >= 0xFFFF
          || m_centralDiskNumber >= 0xFFFF
          || m_nbCentralOnCurrDisk >= 0xFFFF
          || m_nbCentralHeaders >= 0xFFFF
          || m_centralDirSize >= 0xFFFFFFFF
          || m_centralDirOffset >= 0xFFFFFFFF )
        {
          return true;
        }
        return false;
      }
    }

    [System.Runtime.InteropServices.ComVisible( false )]
    public uint Zip64EndHeaderDiskNumber
    {
      [System.Runtime.InteropServices.ComVisible( false )]
      get
      {
        return m_zip64EndHeaderDisk;
      }

      [System.Runtime.InteropServices.ComVisible( false )]
      set
      {
        m_zip64EndHeaderDisk = value;
      }
    }

    [System.Runtime.InteropServices.ComVisible( false )]
    public long Zip64EndHeaderOffset
    {
      [System.Runtime.InteropServices.ComVisible( false )]
      get
      {
        return m_zip64EndHeaderOffset;
      }

      [System.Runtime.InteropServices.ComVisible( false )]
      set
      {
        m_zip64EndHeaderOffset = value;
      }
    }


    [System.Runtime.InteropServices.ComVisible( false )]
    public void ReadFromStream( BinaryReader reader )
    {
      if( reader == null )
        throw new ArgumentNullException( "reader" );

      m_currentOffset = reader.BaseStream.Position;

      // The classic fields are 16 and 32 bits wide and are widened into the shared fields that the
      // Zip64 readers fill at full width.
      m_currentDiskNumber = reader.ReadUInt16();
      m_centralDiskNumber = reader.ReadUInt16();

      m_nbCentralOnCurrDisk = reader.ReadUInt16();
      m_nbCentralHeaders = reader.ReadUInt16();

      m_centralDirSize = ( ulong )reader.ReadUInt32();
      m_centralDirOffset = reader.ReadUInt32();

      m_zipCommentLength = reader.ReadUInt16();

      // With a zero length the comment field is left untouched, so a header built by the
      // BinaryReader constructor keeps String.Empty.
      if( m_zipCommentLength > 0 )
      {
        byte[] buffer = reader.ReadBytes( ( int )m_zipCommentLength );

        // ReadBytes returns a shorter array at the end of the stream instead of throwing, so the
        // length has to be checked here.
        if( buffer.Length != m_zipCommentLength )
          throw new EndOfStreamException( @"Unexpected end of stream while reading an ending header from a zip file." );

        m_zipComment = System.Text.Encoding.Default.GetString( buffer, 0, buffer.Length );
      }
    }

    [System.Runtime.InteropServices.ComVisible( false )]
    public void ReadZip64EndHeader( BinaryReader reader )
    {
      if( reader == null )
        throw new ArgumentNullException( "reader" );

      m_currentOffset = reader.BaseStream.Position;

      // The record size and both version fields are read only to advance the reader; they are
      // neither stored nor checked.
      ulong size = reader.ReadUInt64();
      ushort versionMadeBy = reader.ReadUInt16();
      ushort version = reader.ReadUInt16();

      m_currentDiskNumber = reader.ReadUInt32();
      m_centralDiskNumber = reader.ReadUInt32();

      m_nbCentralOnCurrDisk = reader.ReadUInt64();
      m_nbCentralHeaders = reader.ReadUInt64();

      m_centralDirSize = reader.ReadUInt64();
      ulong tempOffset = reader.ReadUInt64();

      // The checked cast makes an offset above long.MaxValue throw OverflowException instead of
      // turning negative.
      m_centralDirOffset = checked( ( long )tempOffset );
    }

    [System.Runtime.InteropServices.ComVisible( false )]
    public void ReadZip64EndLocator( BinaryReader reader )
    {
      if( reader == null )
        throw new ArgumentNullException( "reader" );

      m_zip64EndHeaderDisk = reader.ReadUInt32();
      ulong tempOffset = reader.ReadUInt64();
      m_zip64EndHeaderOffset = checked( ( long )tempOffset );
      // The locator stores a total disk count while DiskNumber holds a zero-based index, so 3
      // disks become 2, and WriteToStream adds the one back; a count of 0 stays 0.
      m_currentDiskNumber = reader.ReadUInt32();
      if( ( m_currentDiskNumber > 0 ) ) { m_currentDiskNumber -= 1; }
    }

    [System.Runtime.InteropServices.ComVisible( false )]
    public void WriteToStream( ZipStream stream )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      // The record is built in memory so that it reaches WriteNoBreak as a single buffer.
      MemoryStream memoryStream = new MemoryStream();
      BinaryWriter writer = new BinaryWriter( memoryStream );

      try
      {
        if( this.Zip64Format )
        {
          // The locator goes immediately before the classic record, and its disk and offset come
          // from the Zip64EndHeader properties, which must describe a Zip64 record that has
          // already been written.
          writer.Write( EndHeader.Zip64LocatorSignature );
          writer.Write( this.Zip64EndHeaderDiskNumber );
          writer.Write( checked( ( ulong )this.Zip64EndHeaderOffset ) );
          // The checked addition makes a DiskNumber of 0xFFFFFFFF throw OverflowException instead
          // of wrapping to 0.
          uint numberOfParts = checked( this.DiskNumber + 1 );
          writer.Write( numberOfParts );
        }

        writer.Write( EndHeader.Signature );

        // Each wide field passes through ItemHeader's SafeUInt16 or SafeUInt32 before being
        // written at the classic widths of 2 and 4 bytes.
        writer.Write( ItemHeader.SafeUInt16( m_currentDiskNumber ) );
        writer.Write( ItemHeader.SafeUInt16( m_centralDiskNumber ) );

        writer.Write( ItemHeader.SafeUInt16( m_nbCentralOnCurrDisk ) );
        writer.Write( ItemHeader.SafeUInt16( m_nbCentralHeaders ) );

        writer.Write( ItemHeader.SafeUInt32( m_centralDirSize ) );
        writer.Write( ItemHeader.SafeUInt32( m_centralDirOffset ) );

        writer.Write( m_zipCommentLength );

        if( m_zipCommentLength > 0 )
          writer.Write( System.Text.Encoding.Default.GetBytes( m_zipComment ) );
      }
      finally
      {
        // Closing the writer also closes memoryStream, but MemoryStream.ToArray still returns the
        // data after close.
        writer.Close();
      }

      byte[] buffer = memoryStream.ToArray();
      stream.WriteNoBreak( buffer, 0, buffer.Length );
    }

    [System.Runtime.InteropServices.ComVisible( false )]
    public void WriteZip64EndHeader( ZipStream stream )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      MemoryStream memoryStream = new MemoryStream();
      BinaryWriter writer = new BinaryWriter( memoryStream );

      try
      {
        writer.Write( EndHeader.Zip64Signature );
        // 44 is the byte count of everything after this size field: 2+2 for the versions, 4+4 for
        // the disk numbers, 8+8 for the entry counts, 8 for the size and 8 for the offset.
        writer.Write( ( ulong )44 );
        writer.Write( ( ushort )45 );
        writer.Write( ( ushort )45 );
        // Unlike the classic record, disk numbers go out as full uint and counts, size and offset
        // as 8 bytes each, with no narrowing.
        writer.Write( this.DiskNumber );
        writer.Write( this.CentralDiskNumber );
        writer.Write( this.CentralHeadersCurrentDisk );
        writer.Write( this.CentralHeadersTotal );
        writer.Write( this.CentralDirectorySize );
        writer.Write( checked( ( ulong )this.CentralDirectoryOffset ) );
      }
      finally
      {
        writer.Close();
      }

      byte[] buffer = memoryStream.ToArray();
      stream.WriteNoBreak( buffer, 0, buffer.Length );
    }
  }
}
