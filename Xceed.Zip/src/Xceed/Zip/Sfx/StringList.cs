/*
 * A list of single-line strings built on NotifyListBase. Adding a multi-line string splits it into
 * one entry per line. Every other member that takes a single value rejects values containing CR or
 * LF, so no entry can span lines. Lists built with initial contents are fixed-size. On such a
 * list, Clear blanks each entry instead of removing it, which keeps the count.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Xceed.Zip.Sfx
{
  [ComVisible( false )]
  public class StringList: NotifyListBase
  {
    /// <summary>
    /// The flag is set by the constructors that take contents, after those contents are added, so
    /// IsFixedSize is still false while they go in.
    /// </summary>
    private bool m_fixedSize = false;

    internal StringList()
    {
    }

    /// <summary>
    /// A multi-line value yields several entries; for example, "a\nb" gives two.
    /// </summary>
    internal StringList( string value )
    {
      this.Add( value );
      m_fixedSize = true;
    }

    internal StringList( string[] fixedContents )
    {
      this.AddRange( fixedContents );
      m_fixedSize = true;
    }

    // Copy constructor
    internal StringList( StringList template )
      : base( template )
    {
    }

    [ComVisible( false )]
    public bool Contains( string value )
    {
      // Searching for a multi-line value is rejected rather than answered false, since Add would
      // have split such a value into separate entries.
      if( value != null )
        if( value.IndexOfAny( new char[2] { '\r', '\n' } ) != -1 )
          throw new ArgumentException( "The value cannot contain a line feed or carriage return." );

      return this.ListContains( value );
    }

    [ComVisible( false )]
    public int IndexOf( string value )
    {
      if( value != null )
        if( value.IndexOfAny( new char[2] { '\r', '\n' } ) != -1 )
          throw new ArgumentException( "The value cannot contain a line feed or carriage return." );

      return this.ListIndexOf( value );
    }

    [ComVisible( false )]
    public string this[ int index ]
    {
      [ComVisible( false )]
      get
      {
        return (string)this.ListGetItem( index );
      }
      [ComVisible( false )]
      set
      {
        if( value != null )
          if( value.IndexOfAny( new char[2] { '\r', '\n' } ) != -1 )
            throw new ArgumentException( "The value cannot contain a line feed or carriage return." );

        this.ListSetItem( index, value );
      }
    }

    [ComVisible( false )]
    public void RemoveAt( int index )
    {
      this.ListRemoveAt( index );
    }

    [ComVisible( false )]
    public void Insert( int index, string value )
    {
      if( value != null )
        if( value.IndexOfAny( new char[2] { '\r', '\n' } ) != -1 )
          throw new ArgumentException( "The value cannot contain a line feed or carriage return." );

      this.ListInsert( index, value );
    }

    [ComVisible( false )]
    public void Remove( string value )
    {
      if( value != null )
        if( value.IndexOfAny( new char[2] { '\r', '\n' } ) != -1 )
          throw new ArgumentException( "The value cannot contain a line feed or carriage return." );

      this.ListRemove( value );
    }

    [ComVisible( false )]
    public void Clear()
    {
      // With a fixed size, Count stays the same and each slot becomes the empty string. For
      // example, a list of 3 lines becomes 3 empty strings.
      if( this.IsFixedSize )
      {
        for( int i = 0; i < this.Count; i++ )
        {
          this[ i ] = string.Empty;
        }
      }
      else
      {
        this.ListClear();
      }
    }

    [ComVisible( false )]
    public int Add( string value )
    {
      int stringAdded = -1;

      string currentLine;
      // StringReader.ReadLine splits on CR, LF or CRLF and drops a final line break. For example,
      // "a\r\nb\n" adds "a" and "b" and returns the index of "a". A null value makes the
      // StringReader constructor throw.
      using( StringReader stringReader = new StringReader( value ) )
      {
        while( ( currentLine = stringReader.ReadLine() ) != null )
        {
          int listIndex = this.ListAdd( currentLine );

          // Only the index of the first line added is kept and returned. An empty string adds
          // nothing and returns -1.
          if( stringAdded == -1 )
            stringAdded = listIndex;
        }
      }

      return stringAdded;
    }

    [ComVisible( false )]
    public void AddRange( string[] values )
    {
      // Each array element goes through Add, so multi-line elements are split too.
      foreach( string value in values )
      {
        this.Add( value );
      }
    }

    [ComVisible( false )]
    public override bool IsFixedSize
    {
      [ComVisible( false )]
      get
      {
        return m_fixedSize;
      }
    }

    [ComVisible( false )]
    public override bool IsReadOnly
    {
      [ComVisible( false )]
      get
      {
        return false;
      }
    }

    protected override void OnValidate( object value )
    {
      base.OnValidate ( value );

      // Null is rejected here as well, because null is not a string.
      if( !( value is string ) )
        throw new System.ArgumentException( "Only string types can be added to a StringList.", "value" );
    }
  }
}
