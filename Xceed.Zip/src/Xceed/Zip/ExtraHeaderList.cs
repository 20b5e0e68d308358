/********************************************************************/
/*	ExtraHeaderList.cs												*/
/********************************************************************/

using System;
using Xceed.Utils.Collections;
using Xceed.Utils.Exceptions;

namespace Xceed.Zip
{
	/// <summary>
	/// Lists the extra headers of a zip item.
	/// </summary>
  /// <seealso cref="ExtraHeader">Xceed::Zip Namespace/ExtraHeader Class</seealso>
	internal class ExtraHeaderList : Xceed.Utils.Collections.ListBase
	{
    // Internal constructors.
    // Unlike IList, collections cannot be directly instantiated.
    internal ExtraHeaderList()
    {
    }

    /// <summary>
    /// Copies the template's references into a new array of exactly its size. The ExtraHeader
    /// objects are shared between both lists.
    /// </summary>
    internal ExtraHeaderList(ExtraHeaderList template)
      : base(template)
    { }

    #region Indexer/Collection Implementation

    // Contains(ExtraHeader) (Method ID = 10)
    [System.Runtime.InteropServices.ComVisible(false)]
    public bool Contains(ExtraHeader value)
    {
      // Pass thru
      return ListContains(value);
    }

    // IndexOf(ExtraHeader) (Method ID = 12)
    [System.Runtime.InteropServices.ComVisible(false)]
    public int IndexOf(ExtraHeader value)
    {
      // Pass thru
      return ListIndexOf(value);
    }

    /// <summary>
    /// Read-only here. An item can still be replaced through the IList indexer, where OnValidate
    /// requires the new value to be an ExtraHeader.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public ExtraHeader this[int index]
    {
      [System.Runtime.InteropServices.ComVisible(false)]
      get
      {
        // Items that arrive through Add, Insert or the IList setter have passed OnValidate's
        // ExtraHeader type check before being stored.
        return (ExtraHeader)ListGetItem(index);
      }
    }

    // RemoveAt(ExtraHeader) (Method ID = 16)
    [System.Runtime.InteropServices.ComVisible(false)]
    public void RemoveAt(int index)
    {
      // Pass thru
      ListRemoveAt(index);
    }

    // Insert(ExtraHeader) (Method ID = 14)
    [System.Runtime.InteropServices.ComVisible(false)]
    public void Insert(int index, ExtraHeader value)
    {
      // Pass thru
      ListInsert(index, value);
    }

    // Remove(ExtraHeader) (Method ID = 18)
    [System.Runtime.InteropServices.ComVisible(false)]
    public void Remove(ExtraHeader value)
    {
      // Pass thru
      ListRemove(value);
    }

    // Clear() (Method ID = 2)
    [System.Runtime.InteropServices.ComVisible(false)]
    public void Clear()
    {
      // Pass thru
      ListClear();
    }

    // Add(ExtraHeader) (Method ID = 8)
    [System.Runtime.InteropServices.ComVisible(false)]
    public int Add(ExtraHeader value)
    {
      // Pass thru
      return ListAdd(value);
    }

    // AddRange(ExtraHeader[]) (Method ID = 6)
    [System.Runtime.InteropServices.ComVisible(false)]
    public void AddRange(ExtraHeader[] values)
    {
      // Items are added one at a time, so a null entry throws partway through and leaves the
      // earlier items in the list. A null array makes the foreach throw NullReferenceException.
      foreach(ExtraHeader item in values)
        this.Add(item);
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public ExtraHeader Find(short signature)
    {
      // Uses the version-checked enumerator and returns the first header with the given signature,
      // or null when none matches. When signatures repeat, only the earliest is found.
      foreach (ExtraHeader header in this)
      {
        if (header.Signature == signature)
          return header;
      }

      return null;
    }

    #endregion Indexer/Collection Implementation

    #region Implementation of IList-derived

    // NOTE: ArrayList has fixed size if it's readonly
    [ System.Runtime.InteropServices.ComVisible( false ) ]
    public override bool IsFixedSize
    {
      // Both overrides return false, which keeps every mutating wrapper in ListBase usable on this
      // list.
      [ System.Runtime.InteropServices.ComVisible( false ) ]
      get
      {
        // false = not fixed size
        return false;
      }
    }

    [ System.Runtime.InteropServices.ComVisible( false ) ]
    public override bool IsReadOnly
    {
      [ System.Runtime.InteropServices.ComVisible( false ) ]
      get
      {
        // false = not readonly
        return false;
      }
    }

    #endregion Implementation of IList-derived

    #region Validation function

    // Validates the type of the element added to the collection.
    protected override void OnValidate( object value )
    {
      // Always validate the argument before calling the base class.
      // This way, classes deriving from this one are sure to have valid argument.
      base.OnValidate( value );

      // Now validate the element
      if ( !(value is ExtraHeader) )
        throw new System.ArgumentException(
          "Only ExtraHeader types can be added to a ExtraHeaderList.", "value" );
    }

    #endregion Validation function
  }

  // end of class ExtraHeaderList
}
