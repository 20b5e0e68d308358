/********************************************************************/
/*	ListBase.cs														*/
/********************************************************************/

using System;
using Xceed.Utils.Exceptions;

namespace Xceed.Utils.Collections
{
  // Base class for all collections. Implements the new interface
  // (AddRange, IndexOf, Contains, RemoveAt, Insert and Remove) and
  // provides a base behavior for the other interface members
  // (ICollection, IEnumerable and IList). The ArrayList class
  // has an unusual behavior with readonly and fixed size instances,
  // see each property for more details.
  [ System.Runtime.InteropServices.ComVisible( false ) ]
  [ System.ComponentModel.ListBindable( false ) ]
  public abstract class ListBase : System.Collections.IList
  {
    #region Constants

    // From MdpLib\Collection.cs
    private const int DefaultCapacity = 16;

    #endregion

    /// <summary>
    /// The backing store. Only the first m_count slots hold items; its Length is the capacity,
    /// which can exceed m_count.
    /// </summary>
    private object[] m_array;

    #region Implementation of IList

    /// <summary>
    /// The explicit IList members all forward to the protected List* wrappers, so the read-only and
    /// fixed-size checks and OnValidate apply whichever interface a caller uses.
    /// </summary>
    void System.Collections.IList.RemoveAt( int index )
    {
      this.ListRemoveAt( index );
    }

    void System.Collections.IList.Insert( int index, object value )
    {
      this.ListInsert( index, value );
    }

    void System.Collections.IList.Remove( object value )
    {
      this.ListRemove( value );
    }

    bool System.Collections.IList.Contains( object value )
    {
      return this.ListContains( value );
    }

    void System.Collections.IList.Clear()
    {
      this.ListClear();
    }

    int System.Collections.IList.IndexOf( object value )
    {
      return this.ListIndexOf( value );
    }

    int System.Collections.IList.Add(
      object value )
    {
      return this.ListAdd( value );
    }

    /// <summary>
    /// The setter goes through ListSetItem, which checks only IsReadOnly. Replacing an item is
    /// therefore allowed on a fixed-size list, since the count does not change.
    /// </summary>
    object System.Collections.IList.this[ int index ]
    {
      get
      {
        return this.ListGetItem( index );
      }

      set
      {
        this.ListSetItem( index, value );
      }
    }

    /// <summary>
    /// Every mutating wrapper below consults this property and IsReadOnly. An override that returns
    /// true here makes Add, Insert, Remove, RemoveAt and Clear throw NotSupportedException.
    /// </summary>
    [ System.Runtime.InteropServices.ComVisible( false ) ]
    public virtual bool IsFixedSize
    {
      // NOTE: ArrayList returns True if _IsReadOnly is True
      [ System.Runtime.InteropServices.ComVisible( false ) ]
      get
      {
        // false = not fixed size.
        return false;
      }
    }

    [ System.Runtime.InteropServices.ComVisible( false ) ]
    public virtual bool IsReadOnly
    {
      [ System.Runtime.InteropServices.ComVisible( false ) ]
      get
      {
        // ArrayList returns True if the collection was wrapped
        // with the ArrayList.ReadOnly method.
        // false = not read-only.
        return false;
      }
    }

    #endregion Implementation of IList

    #region IList-Equivalent Methods

    // Wrapper for RemoveAt to support both list and array collections.
    protected void ListRemoveAt( int index )
    {
      if ( this.IsReadOnly || this.IsFixedSize )
        throw new System.NotSupportedException(
          "Cannot remove an item from a ReadOnly or FixedSize list." );

      // Pass thru
      this.InternalRemoveAt( index );
    }

    // Wrapper for Insert to support both list and array collections.
    protected void ListInsert( int index, object value )
    {
      if ( this.IsReadOnly || this.IsFixedSize )
        throw new System.NotSupportedException(
          "Cannot insert an item in a ReadOnly or FixedSize list." );

      this.InternalInsert( index, value );
    }

    // Wrapper for Remove to support both list and array collections.
    protected void ListRemove( object value )
    {
      if ( this.IsReadOnly || this.IsFixedSize )
        throw new System.NotSupportedException(
          "Cannot remove an item from a ReadOnly or FixedSize list." );

      // InternalRemove validates the value first, so passing null throws instead of being ignored.
      this.InternalRemove( value );
    }

    // Wrapper for Contains to support both list and array collections.
    protected bool ListContains( object value )
    {
      // Pass thru
      return ( System.Array.IndexOf( m_array, value, 0, m_count ) != -1 );
    }

    // Wrapper for Clear to support both list and array collections.
    protected void ListClear()
    {
      if ( this.IsReadOnly || this.IsFixedSize )
        throw new System.NotSupportedException(
          "Cannot clear a ReadOnly or FixedSize list." );

      this.InternalClear();
    }

    // Wrapper for IndexOf to support both list and array collections.
    protected int ListIndexOf( object value )
    {
      // Pass thru
      return System.Array.IndexOf( m_array, value, 0, m_count );
    }

    // Wrapper for Add to support both list and array collections.
    protected int ListAdd( object value )
    {
      if ( this.IsReadOnly || this.IsFixedSize )
        throw new System.NotSupportedException(
          "Cannot add an item to a ReadOnly or FixedSize list." );

      // Pass thru
      return this.InternalAdd( value );
    }

    // This function validates the index before passing the
    // call to the main list.
    protected object ListGetItem( int index )
    {
      // Validate
      if ( ( index < 0 ) || ( index >= m_count ) )
        Xceed.Utils.Exceptions.ExceptionHelper.ThrowArgumentOutOfRangeException(
          "index", index,
          "The index must be greater than or equal to 0 and less than Count." );

      // Pass thru
      return m_array[ index ];
    }

    // This function validates the index before passing the
    // call to the main list.
    protected void ListSetItem( int index, object value )
    {
      // Only a read-only list blocks this; the index and value are validated in InternalSetItem.
      if ( this.IsReadOnly )
        throw new System.NotSupportedException(
          "Cannot set the value of an item contained in a ReadOnly list." );

      // Pass thru
      this.InternalSetItem( index, value );
    }

    // Returns the internal array
    protected System.Array Array
    {
      // Returns the whole backing array, including the unused slots past Count.
      get
      {
        // Pass thru
        return m_array;
      }
    }

    #endregion IList-Equivalent Methods

    #region Array-specific Methods

    // This function is here for performance reasons.
    // It reduces the number of checks performed while
    // adding.
    // This function returns the index in which the
    // items have been added.
    protected int ArrayAdd( object value )
    {
      // The new item goes at the end, so its index equals the count before the add.
      int index = m_count;

      // Grows only when the array is full. Because EnsureCapacity doubles, a long run of adds
      // copies the array only a logarithmic number of times.
      if ( m_count == m_array.Length )
        this.EnsureCapacity( m_count + 1 );

      m_array[ index ] = value;

      m_count++;
      // The Array* methods skip OnValidate and the insert hooks, so the caller must pass a value
      // that is already valid.
      m_version++;

      // NOTE: don't call OnInsert here since it is called
      // in the main list (InternalAdd)

      return index;
    }

    // This function is here for performance reasons.
    // It reduces the number of checks performed while
    // inserting.
    protected void ArrayInsert( int index, object value )
    {
      // Validate
      if ( ( index < 0 ) || ( index > m_count ) )
        Xceed.Utils.Exceptions.ExceptionHelper.ThrowArgumentOutOfRangeException(
          "index", index,
          "The index must be greater than or equal to 0 and less than or equal to Count." );

      if ( m_count == m_array.Length )
        this.EnsureCapacity( m_count + 1 );

      // Shifts the items from index onward one slot to the right. For example, with a count of 3,
      // inserting at 1 moves the items at 1 and 2 to slots 2 and 3. Inserting at index == m_count
      // appends without copying.
      if ( index < m_count )
        System.Array.Copy( m_array, index, m_array, index + 1, m_count - index );

      m_array[ index ] = value;

      m_count++;
      m_version++;

      // NOTE: don't call OnInsert here since it is called
      // in the main list (InternalInsert)
    }

    // This function is here for performance reasons.
    // It reduces the number of checks performed while
    // removing.
    protected void ArrayRemoveAt( int index )
    {
      // Validate
      if ( ( index < 0 ) || ( index >= m_count ) )
        Xceed.Utils.Exceptions.ExceptionHelper.ThrowArgumentOutOfRangeException(
          "index", index,
          "The index must be greater than or equal to 0 and less than Count." );

      // The count is decremented first, so m_count - index becomes the number of items after the
      // removed one. Removing index 1 from 4 items moves the 2 items at 2 and 3 down by one.
      m_count--;

      if ( index < m_count )
        System.Array.Copy( m_array, index + 1, m_array, index, m_count - index );

      // Clears the vacated last slot so the array holds no reference to the removed item.
      m_array[ m_count ] = null;

      m_version++;
    }

    // This function is here for performance reasons.
    // It reduces the number of checks performed while
    // clearing.
    protected void ArrayClear()
    {
      // Setting it to an empty array is faster than setting
      // each item in the array to null.
      m_array = new object[ 0 ];
      // The capacity drops to zero, so the next add allocates DefaultCapacity slots again.
      m_count = 0;

      m_version++;
    }

    /// <summary>
    /// Replaces the contents with a copy of objects, sized exactly to it. No validation or hooks
    /// run, and objects must not be null.
    /// </summary>
    protected void ArrayInit( object[] objects )
    {
      m_count = objects.Length;
      m_array = new object[ m_count ];

      objects.CopyTo( m_array, 0 );

      m_version++;
    }

    /// <summary>
    /// Moves child to newIndex, clamped into the range 0 to Count - 1, without changing Count.
    /// Returns false when the clamped index equals the child's current index.
    /// </summary>
    internal bool ArraySetChildIndex( object child, int newIndex )
    {
      if ( child == null )
        throw new System.ArgumentNullException( "child" );

      // Validate the child's index
      int i = this.ListIndexOf( child );

      if ( i == -1 )
        throw new System.ArgumentException( "The specified child does not exist in this collection.", "child" );

      // Fit the newIndex between 0 and m_count - 1
      if ( newIndex < 0 )
        newIndex = 0;

      // The child was found, so m_count is at least 1 and the clamped index is never negative.
      if ( newIndex >= m_count )
        newIndex = m_count - 1;

      // No change
      if ( newIndex == i )
        return false;

      // Move the child (do not resize the array)
      // Only shift the objects between the initial position of the child
      // and its final position.  No need to move all the objects.
      if ( newIndex < i )
        System.Array.Copy( m_array, newIndex, m_array, newIndex + 1, i - newIndex );
      else
        System.Array.Copy( m_array, i + 1, m_array, i, newIndex - i );

      // Example: in [A,B,C,D], moving D from 3 to 1 first copies B and C one slot right, giving
      // [A,B,B,C]; this store then gives [A,D,B,C].
      m_array[ newIndex ] = child;

      m_version++;
      return true;
    }

    #endregion Array-specific Methods

    #region Main List

    // Main function for adding an object to the list.
    // All the parameters must be validated before using it.
    protected internal int InternalAdd(
      object value )
    {
      // The order is: validate, let OnInsert cancel, store, then call OnInsertComplete. An
      // exception thrown by OnValidate or OnInsert leaves the list unchanged.
      this.OnValidate( value );

      bool cancel = false;
      int index = m_count;
      // OnInsert receives the append position and a cancel flag. Setting cancel makes the method
      // return -1 with nothing stored.
      this.OnInsert( ref index, value, ref cancel );

      if ( cancel == false )
      {
        if ( m_count == m_array.Length )
          this.EnsureCapacity( m_count + 1 );

        m_array[ index ] = value;

        m_count++;
        m_version++;

        // If OnInsertComplete throws, the add is undone and the exception rethrown. m_version is
        // bumped again, so enumerators taken before the add still detect a change.
        try
        {
          this.OnInsertComplete( index, value );
        }
        catch
        {
          // Undo the change
          m_count--;
          m_array[ m_count ] = null;

          m_version++;

          throw;
        }

        return index;
      }

      return -1;
    }

    // Main function for inserting an object to the list.
    // All the parameters must be validated before using it.
    protected internal void InternalInsert(
      int index,
      object value )
    {
      // Validate
      if ( ( index < 0 ) || ( index > m_count ) )
        Xceed.Utils.Exceptions.ExceptionHelper.ThrowArgumentOutOfRangeException(
          "index", index,
          "The index must be greater than or equal to 0 and less than or equal to Count." );

      // The index is checked before the value, so a bad index is reported ahead of a bad value.
      this.OnValidate( value );

      bool cancel = false;
      this.OnInsert( ref index, value, ref cancel );

      if ( cancel == false )
      {
        if ( m_count == m_array.Length )
          this.EnsureCapacity( m_count + 1 );

        if ( index < m_count )
          System.Array.Copy( m_array, index, m_array, index + 1, m_count - index );

        m_array[ index ] = value;
        m_count++;

        m_version++;

        try
        {
          this.OnInsertComplete( index, value );
        }
        catch
        {
          // Undo the change
          m_count--;

          // The undo reverses the shift made above, moving the later items back left over the
          // inserted slot.
          if ( index < m_count )
            System.Array.Copy( m_array, index + 1, m_array, index, m_count - index );

          m_array[ m_count ] = null;

          m_version++;

          throw;
        }
      }
    }

    // Main function for removing an element in the list.
    // All the parameters must be validated before using it.
    protected internal void InternalRemoveAt( int index )
    {
      // Validate
      if ( ( index < 0 ) || ( index >= m_count ) )
        Xceed.Utils.Exceptions.ExceptionHelper.ThrowArgumentOutOfRangeException(
          "index", index,
          "The index must be greater than or equal to 0 and less than Count." );

      object value = m_array[ index ];

      bool cancel = false;
      // OnRemove sees the item before anything moves. Setting cancel leaves the list unchanged and
      // skips OnRemoveComplete.
      this.OnRemove( index, value, ref cancel );

      if ( cancel == false )
      {
        m_count--;

        if ( index < m_count )
          System.Array.Copy( m_array, index + 1, m_array, index, m_count - index );

        m_array[ m_count ] = null;

        m_version++;

        this.OnRemoveComplete( index, value );
      }
    }

    // Main function for removing an element in the list.
    // All the parameters must be validated before using it.
    protected internal void InternalRemove( object value )
    {
      // Null is rejected here, before the search. A non-null value that is not in the list is
      // ignored without error.
      this.OnValidate( value );

      // Look for the element
      int index = this.ListIndexOf( value );

      // Only the first equal occurrence is removed, because ListIndexOf returns the lowest
      // matching index.
      if ( index != -1 )
        this.InternalRemoveAt( index );
    }

    // Main function for clearing the list.
    protected internal void InternalClear()
    {
      bool cancel = false;
      this.OnClear( ref cancel );

      if ( cancel == false )
      {
        // Setting it to an empty array is faster than setting
        // each item in the array to null.
        m_array = new object[ 0 ];
        // After a clear the capacity is zero, so the next add allocates 16 slots.
        m_count = 0;

        m_version++;

        this.OnClearComplete();
      }
    }

    // Main function for setting the value of an item in the list.
    // All the parameters must be validated before using it.
    protected internal void InternalSetItem( int index, object value )
    {
      // Validate
      if ( ( index < 0 ) || ( index >= m_count ) )
        Xceed.Utils.Exceptions.ExceptionHelper.ThrowArgumentOutOfRangeException(
          "index", index,
          "The index must be greater than or equal to 0 and less than Count." );

      this.OnValidate( value );

      object oldValue = m_array[ index ];

      bool cancel = false;
      // OnSet sees both the old and new values. Setting cancel keeps the old value in place.
      this.OnSet( index, oldValue, value, ref cancel );

      if ( cancel == false )
      {
        m_array[ index ] = value;

        m_version++;

        try
        {
          this.OnSetComplete( index, oldValue, value );
        }
        catch
        {
          // If OnSetComplete throws, the old value is put back before the exception is rethrown.
          m_array[ index ] = oldValue;

          throw;
        }
      }
    }

    #endregion Main List

    #region ArrayList-equivalent Methods

    [ System.Runtime.InteropServices.ComVisible( false ) ]
    public void CopyTo(
      System.Array array,
      int startIndex )
    {
      // The room after startIndex is the upper bound + 1 - startIndex. For example, a 10-element
      // array with startIndex 4 has room for 6, so copying a list of 7 throws.
      if ( m_count > ( array.GetUpperBound( 0 ) + 1 - startIndex ) )
        throw new System.ArgumentException(
          "Destination array is not long enough." );

      // Pass thru
      System.Array.Copy( m_array, 0, array, startIndex, m_count );
    }

    #endregion ArrayList-equivalent Methods

    #region Private Fields

    /// <summary>
    /// The number of items in use; always between 0 and m_array.Length.
    /// </summary>
    private int m_count = 0;

    #endregion

    #region Implementation of ICollection

    [ System.Runtime.InteropServices.ComVisible( false ) ]
    public bool IsSynchronized
    {
      [ System.Runtime.InteropServices.ComVisible( false ) ]
      get
      {
        // Pass thru
        return m_array.IsSynchronized;
      }
    }

    [ System.Runtime.InteropServices.ComVisible( false ) ]
    public int Count
    {
      [ System.Runtime.InteropServices.ComVisible( false ) ]
      get
      {
        // Pass thru
        return m_count;
      }
    }

    /// <summary>
    /// Array.SyncRoot is the array itself, and m_array is replaced on growth, clear and ArrayInit.
    /// The object returned here therefore changes across those calls.
    /// </summary>
    [ System.Runtime.InteropServices.ComVisible( false ) ]
    public object SyncRoot
    {
      [ System.Runtime.InteropServices.ComVisible( false ) ]
      get
      {
        // Pass thru
        return m_array.SyncRoot;
      }
    }

    #endregion Implementation of ICollection

    #region Implementation of IEnumerable

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return new Enumerator( this );
    }

    /// <summary>
    /// Incremented by every change to the contents; growth alone does not change it. Each
    /// enumerator keeps a snapshot of it to detect changes made during enumeration.
    /// </summary>
    [System.NonSerialized]
    private int m_version = 0;

    private class Enumerator : System.Collections.IEnumerator
    {
      internal Enumerator( ListBase list )
      {
        m_listBase = list;
        m_currentIndex = -1;
        m_version = list.m_version;
      }

      [ System.Runtime.InteropServices.ComVisible( false ) ]
      public object Current
      {
        [ System.Runtime.InteropServices.ComVisible( false ) ]
        get
        {
          // Current goes through ListGetItem, so reading it before the first MoveNext or after the
          // end hits the range check and throws.
          return m_listBase.ListGetItem( m_currentIndex );
        }
      }

      [ System.Runtime.InteropServices.ComVisible( false ) ]
      public bool MoveNext()
      {
        // The version is checked before advancing, so a change made after the last item was read
        // is still reported on the final MoveNext.
        if ( m_version != m_listBase.m_version )
          throw new System.InvalidOperationException(
            "Collection was modified; enumeration operation may not execute." );

        m_currentIndex++;

        if ( m_currentIndex < m_listBase.m_count )
          return true;
        else
        {
          // Pins the position at Count, so further MoveNext calls past the end keep returning
          // false.
          m_currentIndex = m_listBase.m_count;
          return false;
        }
      }

      [ System.Runtime.InteropServices.ComVisible( false ) ]
      public void Reset()
      {
        // Reset does not refresh the saved version, so an enumerator stays unusable once the list
        // has changed.
        m_currentIndex = -1;
      }

      private ListBase m_listBase;
      private int m_currentIndex;
      private int m_version;
    }

    #endregion Implementation of IEnumerable

    #region Constructors

    // Default constructor.
    protected ListBase()
    {
      // Because the first method called will be EnsureCapacity,
      // better not allocate more memory yet.
      m_array = new object[ 0 ];
    }

    // Capacity constructor.
    protected ListBase( int initialCapacity )
    {
      // Create array with requested capacity.
      m_array = new object[ initialCapacity ];
    }

    // Copy constructor.
    protected ListBase( ListBase template )
      : this()
    {
      if ( template == null )
        throw new ArgumentNullException( "template" );

      // Copy count.
      m_count = template.m_count;

      // The copy is sized exactly to the item count, so its first add triggers growth. Only the
      // references are copied; the items themselves are shared with template.
      if ( m_count != 0 )
      {
        m_array = new object[ m_count ];
        Array.Copy( template.m_array, 0, m_array, 0, m_count );
      }
      else
        m_array = new object[ 0 ];
    }

    #endregion Constructors

    #region Protected Methods

    /// <summary>
    /// Example: a capacity of 0 grows to 16, and 16 grows to 32. Asking for more than double, such
    /// as 40 from 16, gives exactly 40.
    /// </summary>
    protected void EnsureCapacity( int min )
    {
      int capacity = m_array.Length;

      if ( capacity >= min )
        return;

      // Increase the capacity, if not enough if it.
      int newCapacity = ( capacity == 0 ) ?
        // May seem odd, but it comes from MdpLib\Collection.cs
        ListBase.DefaultCapacity :
        // Double the capacity
        ( capacity * 2 );

      // If newCapacity overflows, the following 'if' statement
      // will allow us to just use a capacity of 'min'
      // (after the overflow).
      if ( newCapacity < min )
        newCapacity = min;

      object[] newArr = new object[ newCapacity ];
      // Copies the whole old array, because capacity is its full length.
      Array.Copy( m_array, 0, newArr, 0, capacity );

      m_array = newArr;
    }

    // Allows derived classes to handle the insertion.
    // If that function didn't take care of the insertion
    // the original behavior (InternalAdd/Insert will take care of it).
    protected virtual void OnInsert( ref int index, object value, ref bool cancel ) { }

    /// <summary>
    /// Runs after the item is stored and counted. An exception from it makes InternalAdd or
    /// InternalInsert undo the insertion.
    /// </summary>
    protected virtual void OnInsertComplete( int index, object value ) { }

    // Allows derived classes to handle the removal.
    // If that function didn't take care of the removal,
    // the original behavior (InternalRemove/RemoveAt will take care of it).
    protected virtual void OnRemove( int index, object value, ref bool cancel ) { }
    protected virtual void OnRemoveComplete( int index, object value ) { }

    // Allows derived classes to handle the clear
    // If that function didn't take care of the removal,
    // the original behavior (InternalClear() will take care of it).
    protected virtual void OnClear( ref bool cancel ) { }
    protected virtual void OnClearComplete() { }

    // Allows derived classes to handle the item set.
    // If that function didn't take care of setting it,
    // the original behavior (InternalSetItem() will take care of it).
    protected virtual void OnSet( int index, object oldValue, object newValue, ref bool cancel ) { }

    protected virtual void OnSetComplete( int index, object oldValue, object newValue ) { }

    // Allows derived classes to validate the value being added.
    protected virtual void OnValidate( object value )
    {
      // By default null is the only value rejected; derived lists add their own checks after
      // calling this.
      if ( value == null )
        throw new System.ArgumentNullException( "value" );
    }

    #endregion Protected Methods
  }

  //end of class ListBase
}
