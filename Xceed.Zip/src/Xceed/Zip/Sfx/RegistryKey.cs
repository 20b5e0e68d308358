/*
 * Holds one registry entry as a key name, a value name and a value, where the value's runtime type
 * sets the kind of entry. The constructor and the setters check their input in the same way, so an
 * instance cannot hold an empty key name or a null value. Each setter raises Changed after it
 * stores the new value. The constructor does not raise it. Changed is an explicit INotifyChanges
 * member, so listeners must reach it through that interface.
 */
using System;
using System.Runtime.InteropServices;

namespace Xceed.Zip.Sfx
{
  [ComVisible( false )]
  public class RegistryKey : INotifyChanges
  {
    public RegistryKey( string keyName, string valueName, object value )
    {
      m_keyName = string.Empty;
      m_valueName = string.Empty;
      m_value = null;

      if( keyName == null )
        throw new ArgumentNullException( "keyName", "You must provide the name of the registry key to create." );

      if( keyName.Length == 0 )
        throw new ArgumentException( "You must provide the name of the registry key to create.", "keyName" );

      if( value == null )
        throw new ArgumentNullException( "value", "You must provide a non-null value, as its type dictates the key type." );

      // Key name and value are checked before any field is assigned, so bad input leaves nothing
      // half set. A null valueName keeps the empty string given above.
      m_keyName = keyName;
      if( valueName != null )
        m_valueName = valueName;

      // Only string, int and byte[] are kept as they are; any other type is turned into its text
      // form. For example, a long 5 or a double 2.5 is stored as the string "5" or "2.5", so Value
      // then returns a string and not the original object.
      if( value is string || value is int || value is byte[] )
      {
        m_value = value;
      }
      else
      {
        m_value = value.ToString();
      }
    }

    private string m_keyName;
    private string m_valueName;
    private object m_value;

    [ComVisible( false )]
    public string KeyName
    {
      [ComVisible( false )]
      get
      {
        return m_keyName;
      }
      [ComVisible( false )]
      set
      {
        if( value == null )
          throw new ArgumentNullException( "KeyName", "You must provide the name of the registry key to create." );

        if( value.Length == 0 )
          throw new ArgumentException( "You must provide the name of the registry key to create.", "KeyName" );

        m_keyName = value;
        this.OnChanged();
      }
    }

    [ComVisible( false )]
    public string ValueName
    {
      [ComVisible( false )]
      get
      {
        return m_valueName;
      }
      [ComVisible( false )]
      set
      {
        // Unlike the constructor, this setter stores null as given instead of turning it into an
        // empty string.
        m_valueName = value;
        this.OnChanged();
      }
    }
    [ComVisible( false )]
    public object Value
    {
      [ComVisible( false )]
      get
      {
        return m_value;
      }
      [ComVisible( false )]
      set
      {
        if( value == null )
          throw new ArgumentNullException( "Value", "You must provide a non-null value, as its type dictates the key type." );

        // Same rule as in the constructor: other types become strings through ToString before they
        // are stored.
        if( value is string || value is int || value is byte[] )
        {
          m_value = value;
        }
        else
        {
          m_value = value.ToString();
        }        
        this.OnChanged();
      }
    }
    private ChangedEventHandler ChangedStorage;

    // INotifyChanges implementation
    #region INotifyChanges Members

    event ChangedEventHandler INotifyChanges.Changed
    {
      add
      {
        this.ChangedStorage += value;
      }
      remove
      {
        this.ChangedStorage -= value;
      }
    }

    private void OnChanged()
    {
      // The null check skips raising the event when nobody has subscribed.
      if( this.ChangedStorage != null )
        this.ChangedStorage( this, new EventArgs() );
    }
    #endregion
  }
}
