/*
 * Exposes NotifyListBase as a growable, editable list typed to RegistryKey. Each public member
 * passes straight to a protected List* method of the base, and OnValidate turns away items of any
 * other type. The three-argument Add builds the RegistryKey for you, so its argument checks apply
 * before the item reaches the list.
 */
using System;
using System.Runtime.InteropServices;

namespace Xceed.Zip.Sfx
{
  [ComVisible( false )]
  public class RegistryKeyList : NotifyListBase
  {
    internal RegistryKeyList()
    {
    }

    // Copy constructor
    internal RegistryKeyList( RegistryKeyList template )
      : base( template )
    {
    }

    [ComVisible( false )]
    public bool Contains( RegistryKey value )
    {
      return this.ListContains( value );
    }

    [ComVisible( false )]
    public int IndexOf( RegistryKey value )
    {
      return this.ListIndexOf( value );
    }

    [ComVisible( false )]
    public RegistryKey this[ int index ]
    {
      [ComVisible( false )]
      get
      {
        return (RegistryKey)this.ListGetItem( index );
      }
    }

    [ComVisible( false )]
    public void RemoveAt( int index )
    {
      this.ListRemoveAt( index );
    }

    [ComVisible( false )]
    public void Insert( int index, RegistryKey value )
    {
      this.ListInsert( index, value );
    }

    [ComVisible( false )]
    public void Remove( RegistryKey value )
    {
      this.ListRemove( value );
    }

    [ComVisible( false )]
    public void Clear()
    {
      this.ListClear();
    }

    [ComVisible( false )]
    public int Add( RegistryKey value )
    {
      return this.ListAdd( value );
    }

    [ComVisible( false )]
    public int Add( string keyName, string valueName, object value )
    {
      // Throws from the RegistryKey constructor on a null or empty key name or a null value,
      // before the list is touched.
      return this.ListAdd( new RegistryKey( keyName, valueName, value ) );
    }

    [ComVisible( false )]
    public void AddRange( RegistryKey[] values )
    {
      // Adds items one at a time in array order. If an item is rejected, the items before it stay
      // in the list.
      foreach( RegistryKey value in values )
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
        return false;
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
      // The base check runs first. After it, anything that is not a RegistryKey is rejected. This
      // includes null, because null is not a RegistryKey.
      base.OnValidate ( value );

      if( !( value is RegistryKey ) )
        throw new System.ArgumentException( "Only RegistryKey types can be added to a RegistryKeyList.", "value" );
    }
  }
}
