/********************************************************************/
/*	UnknownExtraHeader.cs											*/
/********************************************************************/

using System;

namespace Xceed.Zip
{
  /// <summary>
  /// Encapsulates an extra header of an unsupported type, kept as raw data.
  /// </summary>
  internal class UnknownExtraHeader : ExtraHeader
  {
    #region Constructors

    /// <summary>
    /// Both arrays start null, meaning this header has not been seen in that copy; Write emits
    /// nothing for a copy that is still null.
    /// </summary>
    public UnknownExtraHeader( short signature )
      : base( signature )
    {
      m_localData = null;
      m_centralData = null;
    }

    #endregion

    #region Private fields

    /// <summary>
    /// The raw data bytes read from the local copy of the header, without the 4-byte signature and
    /// size prefix.
    /// </summary>
    private byte[] m_localData;
    /// <summary>
    /// The same for the central copy. The two are kept apart so each copy is written back exactly
    /// as it was read.
    /// </summary>
    private byte[] m_centralData;

    #endregion

    #region Public methods

    #region implementation of ExtraHeader

    [ System.Runtime.InteropServices.ComVisible( false ) ]
    public override ExtraHeader CreateInstance( ItemHeader header )
    {
      // Unlike the other headers, which hand back themselves, this type cannot act as a template
      // and always throws.
      throw new System.NotSupportedException( "An UnknownExtraHeader cannot be used as a template." );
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

      if( fromCentralHeader )
      {
        // A size of 0 gives an empty, non-null array, so Write still emits a bare 4-byte prefix
        // for that copy.
        m_centralData = new byte[ size ];

        if( size > 0 )
          Array.Copy( data, offset, m_centralData, 0, size );
      }
      else
      {
        m_localData = new byte[ size ];

        if( size > 0 )
          Array.Copy( data, offset, m_localData, 0, size );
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

      // Only the copy that matches the target header is written. If that copy was never read,
      // nothing is written and 0 is returned.
      if( forCentralHeader && m_centralData != null )
      {
        writer.Write( this.Signature );
        // The checked cast throws OverflowException when the data is longer than 32767 bytes,
        // because the size is written as a signed short.
        writer.Write( checked( (short)m_centralData.Length ) );
        
        if( m_centralData.Length > 0 )
          writer.Write( m_centralData );

        // Returns the data length plus the 4-byte prefix; for example, 10 data bytes give 14. The
        // checked cast throws when that sum exceeds 32767.
        return checked( (short)( unchecked( m_centralData.Length ) + 4 ) );
      }
      if( !forCentralHeader && m_localData != null)
      {
        writer.Write( this.Signature );
        writer.Write( checked( (short)m_localData.Length ) );
        
        if( m_localData.Length > 0 )
          writer.Write( m_localData );

        return checked( (short)( unchecked( m_localData.Length ) + 4 ) );
      }

      return 0;
    }

    #endregion

    #endregion
  }
}
