/********************************************************************/
/*	ExtraHeader.cs													*/
/********************************************************************/


namespace Xceed.Zip
{
  /// <summary>
  /// Base class for the extra headers of a zip item.
  /// </summary>
  internal abstract class ExtraHeader
  {
    /// <summary>
    /// The 2-byte field ID for this kind of header. Every Write override writes it first, and
    /// ExtraHeaderList.Find matches on it.
    /// </summary>
    private short m_signature;

    /// <summary>
    /// Private, so every subclass has to supply a signature through the protected constructor.
    /// </summary>
    private ExtraHeader()
    {
    }

    protected ExtraHeader( short signature )
    {
      m_signature = signature;
    }

    [ System.Runtime.InteropServices.ComVisible( false ) ]
    public abstract ExtraHeader CreateInstance( ItemHeader header );

    [ System.Runtime.InteropServices.ComVisible( false ) ]
    public abstract bool Read( ItemHeader header, byte[] data, int offset, int size, bool fromCentralHeader );

    [ System.Runtime.InteropServices.ComVisible( false ) ]
    public abstract short Write( ItemHeader header, System.IO.BinaryWriter writer, bool forCentralHeader );

    [ System.Runtime.InteropServices.ComVisible( false ) ]
    public short Signature
    {
      [ System.Runtime.InteropServices.ComVisible( false ) ]
      get { return m_signature; }
    }

    [ System.Runtime.InteropServices.ComVisible( false ) ]
    public virtual bool Volatile
    {
      [ System.Runtime.InteropServices.ComVisible( false ) ]
      get { return false; }
    }
  }
}
