/*
 * Defines the component's file-system exception family and a set of filters that decide which
 * file-system items an operation includes. Every exception can carry the FileSystemItem involved,
 * and its Message then adds that item's type and full name. Filters combine a match test with
 * Scope flags that say which item kinds they apply to. The static helpers on Filter turn loose
 * parameters such as mask strings, attribute values, filters and arrays into Filter[] and evaluate
 * them with OR or AND logic, in a boolean form and in a three-state form. AndFilter builds on the
 * three-state AND. AttributeFilter, DateTimeFilter and NameFilter each test a single property of
 * the item.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Xceed.FileSystem
{
  /// <summary>
  /// Base of the file-system errors; it holds an optional item that the Message getter reports
  /// alongside the text.
  /// </summary>
  [ComVisible(false)]
  public class FileSystemException : ApplicationException
  {
    /// <summary>
    /// Null when no item was supplied; the Message getter then returns only the base text.
    /// </summary>
    private FileSystemItem m_item;

    [ComVisible(false)]
    public override string Message
    {
      get
      {
        string message = base.Message;
        // With an item attached, the message gets two more lines, for example the text, then
        // "Type: …", then "FullName: …".
        if (this.Item != null)
        {
          try
          {
            // Any exception thrown while reading the item's type or FullName is swallowed, and the
            // plain base message is returned instead.
            return message + System.Environment.NewLine + "Type: " + this.Item.GetType().ToString() + System.Environment.NewLine + "FullName: " + this.Item.FullName;
          }
          catch
          {
          }
        }
        return message;
      }
    }

    public FileSystemException(string message)
      : base(message)
    {
      this.m_item = null;
    }

    public FileSystemException(string message, Exception inner)
      : base(message, inner)
    {
      this.m_item = null;
    }

    public FileSystemException(string message, FileSystemItem item)
      : base(message)
    {
      this.m_item = null;
      this.m_item = item;
    }

    public FileSystemException(string message, FileSystemItem item, Exception inner)
      : base(message, inner)
    {
      this.m_item = null;
      this.m_item = item;
    }

    /// <summary>
    /// The setter lets a handler attach or replace the item after the exception was constructed.
    /// </summary>
    [ComVisible(false)]
    public FileSystemItem Item
    {
      get
      {
        return this.m_item;
      }
      set
      {
        this.m_item = value;
      }
    }
  }
}

namespace Xceed.FileSystem
{
  /// <summary>
  /// Internal-failure error; the constructors without a message argument use the fixed default
  /// text.
  /// </summary>
  [ComVisible(false)]
  public class FileSystemInternalException : FileSystemException
  {
    private const string m_defaultMessage = "An unexpected internal failure occurred in the FileSystem component, or one of its descendants.";

    public FileSystemInternalException()
      : base("An unexpected internal failure occurred in the FileSystem component, or one of its descendants.")
    {
    }

    public FileSystemInternalException(FileSystemItem item)
      : base("An unexpected internal failure occurred in the FileSystem component, or one of its descendants.", item)
    {
    }

    public FileSystemInternalException(string message)
      : base(message)
    {
    }

    public FileSystemInternalException(string message, FileSystemItem item)
      : base(message, item)
    {
    }

    public FileSystemInternalException(Exception inner)
      : base("An unexpected internal failure occurred in the FileSystem component, or one of its descendants.", inner)
    {
    }

    public FileSystemInternalException(FileSystemItem item, Exception inner)
      : base("An unexpected internal failure occurred in the FileSystem component, or one of its descendants.", item, inner)
    {
    }

    public FileSystemInternalException(string message, Exception inner)
      : base(message, inner)
    {
    }

    public FileSystemInternalException(string message, FileSystemItem item, Exception inner)
      : base(message, item, inner)
    {
    }
  }

  /// <summary>
  /// I/O failure on a file item; the item-and-inner constructor supplies the default text.
  /// </summary>
  [ComVisible(false)]
  public class FileSystemIOException : FileSystemException
  {
    private const string m_defaultMessage = "An I/O exception occurred while reading from or writing to a file item.";

    public FileSystemIOException(FileSystemItem item, Exception inner)
      : base("An I/O exception occurred while reading from or writing to a file item.", item, inner)
    {
    }

    public FileSystemIOException(string message, FileSystemItem item, Exception inner)
      : base(message, item, inner)
    {
    }

    public FileSystemIOException(string message)
      : base(message)
    {
    }
  }

  /// <summary>
  /// Raised when an item cannot perform the requested operation; constructors without a message use
  /// the default text.
  /// </summary>
  [ComVisible(false)]
  public class FileSystemNotSupportedException : FileSystemException
  {
    private const string m_defaultMessage = "The requested operation is not supported by the item.";

    public FileSystemNotSupportedException(FileSystemItem item)
      : base("The requested operation is not supported by the item.", item)
    {
    }

    public FileSystemNotSupportedException(string message, FileSystemItem item)
      : base(message, item)
    {
    }

    public FileSystemNotSupportedException(FileSystemItem item, Exception inner)
      : base("The requested operation is not supported by the item.", item, inner)
    {
    }

    public FileSystemNotSupportedException(string message, FileSystemItem item, Exception inner)
      : base(message, item, inner)
    {
    }
  }

  /// <summary>
  /// Raised when an operation needs the item to be absent but it exists.
  /// </summary>
  [ComVisible(false)]
  public class ItemAlreadyExistsException : FileSystemException
  {
    private const string m_defaultMessage = "Cannot perform the requested operation on an item that exists.";

    public ItemAlreadyExistsException(FileSystemItem item)
      : base("Cannot perform the requested operation on an item that exists.", item)
    {
    }

    public ItemAlreadyExistsException(string message, FileSystemItem item)
      : base(message, item)
    {
    }

    public ItemAlreadyExistsException(FileSystemItem item, Exception inner)
      : base("Cannot perform the requested operation on an item that exists.", item, inner)
    {
    }

    public ItemAlreadyExistsException(string message, FileSystemItem item, Exception inner)
      : base(message, item, inner)
    {
    }
  }

  /// <summary>
  /// Raised when an operation needs the item to exist but it does not.
  /// </summary>
  [ComVisible(false)]
  public class ItemDoesNotExistException : FileSystemException
  {
    private const string m_defaultMessage = "Cannot perform the requested operation on an item that does not exist.";

    public ItemDoesNotExistException(FileSystemItem item)
      : base("Cannot perform the requested operation on an item that does not exist.", item)
    {
    }

    public ItemDoesNotExistException(string message, FileSystemItem item)
      : base(message, item)
    {
    }

    public ItemDoesNotExistException(FileSystemItem item, Exception inner)
      : base("Cannot perform the requested operation on an item that does not exist.", item, inner)
    {
    }

    public ItemDoesNotExistException(string message, FileSystemItem item, Exception inner)
      : base(message, item, inner)
    {
    }
  }

  /// <summary>
  /// Raised when the item has the read-only attribute and the operation cannot proceed.
  /// </summary>
  [ComVisible(false)]
  public class ItemIsReadOnlyException : FileSystemException
  {
    private const string m_defaultMessage = "Cannot perform the requested operation on an item that has the read-only attribute.";

    public ItemIsReadOnlyException(FileSystemItem item)
      : base("Cannot perform the requested operation on an item that has the read-only attribute.", item)
    {
    }

    public ItemIsReadOnlyException(string message, FileSystemItem item)
      : base(message, item)
    {
    }

    public ItemIsReadOnlyException(FileSystemItem item, Exception inner)
      : base("Cannot perform the requested operation on an item that has the read-only attribute.", item, inner)
    {
    }

    public ItemIsReadOnlyException(string message, FileSystemItem item, Exception inner)
      : base(message, item, inner)
    {
    }
  }

  /// <summary>
  /// Raised when the operation is not allowed on a root folder.
  /// </summary>
  [ComVisible(false)]
  public class ItemIsRootFolderException : FileSystemException
  {
    private const string m_defaultMessage = "Cannot perform the requested operation on an item that is a root folder.";

    public ItemIsRootFolderException(FileSystemItem item)
      : base("Cannot perform the requested operation on an item that is a root folder.", item)
    {
    }

    public ItemIsRootFolderException(string message, FileSystemItem item)
      : base(message, item)
    {
    }

    public ItemIsRootFolderException(FileSystemItem item, Exception inner)
      : base("Cannot perform the requested operation on an item that is a root folder.", item, inner)
    {
    }

    public ItemIsRootFolderException(string message, FileSystemItem item, Exception inner)
      : base(message, item, inner)
    {
    }
  }

  /// <summary>
  /// Base of every filter. A subclass supplies the match test, and Scope flags limit which item
  /// kinds the filter applies to.
  /// </summary>
  [ComVisible(false)]
  public abstract class Filter
  {
    /// <summary>
    /// Files only unless a constructor or the setter changes it.
    /// </summary>
    private FilterScope m_scope = FilterScope.File;

    [ComVisible(false)]
    public virtual FilterScope Scope
    {
      get
      {
        return this.m_scope;
      }
      set
      {
        this.m_scope = value;
      }
    }

    protected Filter()
    {
    }

    protected Filter(FilterScope scope)
    {
      this.m_scope = scope;
    }

    [ComVisible(false)]
    public static Filter[] GetFiltersFromParams(params object[] filters)
    {
      // A null or empty list yields an empty array rather than an error.
      if (filters == null || filters.Length == 0)
        return new Filter[0];
      // When the caller passes a Filter[] directly as the params array, that same array is
      // returned.
      if (filters.GetType() == typeof (Filter[]))
        return (Filter[]) filters;
      System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
      foreach (object filter in filters)
      {
        if (filter is Array)
        {
          Array array = (Array) filter;
          // A nested Filter[] is added whole. Any other array is converted element by element by
          // wrapping each element in a one-element array and recursing.
          if (array.GetType() == typeof (Filter[]))
            arrayList.AddRange(array);
          else
          {
            foreach (object element in array)
              arrayList.AddRange(Filter.GetFiltersFromParams(new object[] { element }));
          }
        }
        else if (filter is string)
        {
          // Trailing whitespace is trimmed, so "*.txt  " becomes "*.txt" and an all-blank string
          // adds no filter.
          string str = ((string) filter).TrimEnd((char[]) null);
          if (str.Length != 0)
            arrayList.Add(new NameFilter(str));
        }
        else if (filter is FileAttributes)
          arrayList.Add(new AttributeFilter((FileAttributes) filter));
        else if (filter is Filter)
          arrayList.Add(filter);
        else
          throw new ArgumentException("The filter parameter array contains an unrecognized type.", nameof (filters));
      }
      return (Filter[]) arrayList.ToArray(typeof (Filter));
    }

    [ComVisible(false)]
    public static bool IsItemMatchingOne(FileSystemItem item, Filter[] filters)
    {
      if (item == null)
        throw new ArgumentNullException(nameof (item));
      if (filters == null)
        throw new ArgumentNullException(nameof (filters));
      bool anyInScope = false;
      foreach (Filter filter in filters)
      {
        if (filter.IsItemInScope(item))
        {
          anyInScope = true;
          if (filter.IsItemMatching(item))
            return true;
        }
      }
      return !anyInScope;
    }

    [ComVisible(false)]
    public static FilterResult IsItemMatchingOne(FileSystemItem item, FilterScope applicableScope, Filter[] filters)
    {
      if (item == null)
        throw new ArgumentNullException(nameof (item));
      if (filters == null)
        throw new ArgumentNullException(nameof (filters));
      FilterResult filterResult = FilterResult.NotApplicable;
      foreach (Filter filter in filters)
      {
        switch (filter.IsItemMatching(item, applicableScope))
        {
          case FilterResult.Accept:
            return FilterResult.Accept;
          case FilterResult.Reject:
            filterResult = FilterResult.Reject;
            break;
        }
      }
      return filterResult;
    }

    [ComVisible(false)]
    public static bool IsItemMatchingAll(FileSystemItem item, Filter[] filters)
    {
      if (item == null)
        throw new ArgumentNullException(nameof (item));
      if (filters == null)
        throw new ArgumentNullException(nameof (filters));
      foreach (Filter filter in filters)
      {
        if (filter.IsItemInScope(item) && !filter.IsItemMatching(item))
          return false;
      }
      return true;
    }

    [ComVisible(false)]
    public static FilterResult IsItemMatchingAll(FileSystemItem item, FilterScope applicableScope, Filter[] filters)
    {
      if (item == null)
        throw new ArgumentNullException(nameof (item));
      if (filters == null)
        throw new ArgumentNullException(nameof (filters));
      FilterResult filterResult = FilterResult.NotApplicable;
      foreach (Filter filter in filters)
      {
        switch (filter.IsItemMatching(item, applicableScope))
        {
          case FilterResult.Reject:
            return FilterResult.Reject;
          case FilterResult.Accept:
            filterResult = FilterResult.Accept;
            break;
        }
      }
      return filterResult;
    }

    [ComVisible(false)]
    public abstract bool IsItemMatching(FileSystemItem item);

    [ComVisible(false)]
    public virtual FilterResult IsItemMatching(FileSystemItem item, FilterScope applicableScope)
    {
      if ((this.Scope & applicableScope) == 0)
        return FilterResult.NotApplicable;
      if (this.IsItemMatching(item))
        return FilterResult.Accept;
      else
        return FilterResult.Reject;
    }

    /// <summary>
    /// Kind check used by the boolean helpers: files need the File flag and folders the Folder
    /// flag, and any other item type is out of scope.
    /// </summary>
    protected bool IsItemInScope(FileSystemItem item)
    {
      if (item == null)
        throw new ArgumentNullException(nameof (item));
      if (item is AbstractFile)
        return (this.Scope & FilterScope.File) == FilterScope.File;
      if (item is AbstractFolder)
        return (this.Scope & FilterScope.Folder) == FilterScope.Folder;
      else
        return false;
    }
  }
}

namespace Xceed.FileSystem
{
  /// <summary>
  /// Composite filter that passes an item only when no child rejects it. It is built with
  /// FilterScope.All, but its Scope is always derived from the children.
  /// </summary>
  [ComVisible(false)]
  public class AndFilter : Filter
  {
    private Filter[] m_filters;

    [ComVisible(false)]
    public override FilterScope Scope
    {
      get
      {
        // The getter ORs the children's scopes, so a file-scoped child plus a folder-scoped child
        // gives both flags.
        FilterScope filterScope = 0;
        foreach (Filter filter in this.m_filters)
          filterScope |= filter.Scope;
        return filterScope;
      }
      set
      {
        // Setting Scope overwrites the scope of every child with the same value.
        foreach (Filter filter in this.m_filters)
          filter.Scope = value;
      }
    }

    [ComVisible(false)]
    public System.Collections.IEnumerable Filters
    {
      get
      {
        return this.m_filters;
      }
    }

    public AndFilter(params object[] filters)
      : base(FilterScope.All)
    {
      // Children are flattened like any params list, and fewer than two after flattening goes to
      // the out-of-range helper; for example, "*.txt" plus a blank string counts as one.
      this.m_filters = Filter.GetFiltersFromParams(filters);
      if (this.m_filters.Length >= 2)
        return;
      Xceed.Utils.Exceptions.ExceptionHelper.ThrowArgumentOutOfRangeException("filters", this.m_filters.Length, "An AndFilter requires at least two filters.");
    }

    [ComVisible(false)]
    public override bool IsItemMatching(FileSystemItem item)
    {
      // The combined scope is passed as the applicable scope, so every child with a nonzero scope
      // is asked regardless of the item's kind. Only a Reject fails the item, so all-NotApplicable
      // counts as a match.
      return Filter.IsItemMatchingAll(item, this.Scope, this.m_filters) != FilterResult.Reject;
    }
  }
}

namespace Xceed.FileSystem
{
  /// <summary>
  /// Matches items that carry any of the given attribute bits. It applies to files unless a scope
  /// is given.
  /// </summary>
  [ComVisible(false)]
  public class AttributeFilter : Filter
  {
    private FileAttributes m_attributes;

    [ComVisible(false)]
    public FileAttributes Attributes
    {
      get
      {
        return this.m_attributes;
      }
    }

    public AttributeFilter(FileAttributes attributes)
      : this(attributes, FilterScope.File)
    {
    }

    public AttributeFilter(FileAttributes attributes, FilterScope scope)
      : base(scope)
    {
      this.m_attributes = attributes;
    }

    [ComVisible(false)]
    public override bool IsItemMatching(FileSystemItem item)
    {
      if (item == null)
        throw new ArgumentNullException(nameof (item));
      // Any shared bit is enough, so ReadOnly|Hidden matches a file that is only Hidden, and an
      // empty attribute set matches nothing.
      return (item.Attributes & this.Attributes) != 0;
    }
  }
}

namespace Xceed.FileSystem
{
  /// <summary>
  /// Inclusive date range test applied to each timestamp selected by the flags; every selected
  /// timestamp must fall within the range.
  /// </summary>
  [ComVisible(false)]
  public class DateTimeFilter : Filter
  {
    private DateTime m_minValue;
    private DateTime m_maxValue;
    private DateTimeFilter.ApplicableDateTime m_applicableDateTimes;

    [ComVisible(false)]
    public DateTime MinDateTime
    {
      get
      {
        return this.m_minValue;
      }
    }

    [ComVisible(false)]
    public DateTime MaxDateTime
    {
      get
      {
        return this.m_maxValue;
      }
    }

    [ComVisible(false)]
    public DateTimeFilter.ApplicableDateTime ApplicableDateTimes
    {
      get
      {
        return this.m_applicableDateTimes;
      }
    }

    /// <summary>
    /// Defaults are the last-write time and file scope.
    /// </summary>
    public DateTimeFilter(DateTime minValue, DateTime maxValue)
      : this(minValue, maxValue, DateTimeFilter.ApplicableDateTime.LastWrite, FilterScope.File)
    {
    }

    public DateTimeFilter(DateTime minValue, DateTime maxValue, DateTimeFilter.ApplicableDateTime applicableDateTimes)
      : this(minValue, maxValue, applicableDateTimes, FilterScope.File)
    {
    }

    public DateTimeFilter(DateTime minValue, DateTime maxValue, FilterScope scope)
      : this(minValue, maxValue, DateTimeFilter.ApplicableDateTime.LastWrite, scope)
    {
    }

    public DateTimeFilter(DateTime minValue, DateTime maxValue, DateTimeFilter.ApplicableDateTime applicableDateTimes, FilterScope scope)
      : base(scope)
    {
      this.m_minValue = minValue;
      this.m_maxValue = maxValue;
      this.m_applicableDateTimes = applicableDateTimes;
    }

    [ComVisible(false)]
    public override bool IsItemMatching(FileSystemItem item)
    {
      if (item == null)
        throw new ArgumentNullException(nameof (item));
      // Both bounds are inclusive. With All, the creation, last-access and last-write times must
      // each lie between MinDateTime and MaxDateTime. With no flag set, every item matches.
      if ((this.ApplicableDateTimes & DateTimeFilter.ApplicableDateTime.Creation) != 0 && (DateTime.Compare(item.CreationDateTime, this.m_minValue) < 0 || DateTime.Compare(item.CreationDateTime, this.m_maxValue) > 0))
        return false;
      if ((this.ApplicableDateTimes & DateTimeFilter.ApplicableDateTime.LastAccess) != 0 && (DateTime.Compare(item.LastAccessDateTime, this.m_minValue) < 0 || DateTime.Compare(item.LastAccessDateTime, this.m_maxValue) > 0))
        return false;
      if ((this.ApplicableDateTimes & DateTimeFilter.ApplicableDateTime.LastWrite) != 0)
      {
        if (DateTime.Compare(item.LastWriteDateTime, this.m_minValue) < 0)
          return false;
        if (DateTime.Compare(item.LastWriteDateTime, this.m_maxValue) > 0)
          return false;
      }
      return true;
    }

    /// <summary>
    /// Bit flags, so several timestamps can be selected together and All sets all three.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum ApplicableDateTime
    {
      Creation = 1,
      LastWrite = 2,
      LastAccess = 4,
      All = LastAccess | LastWrite | Creation,
    }
  }
}

namespace Xceed.FileSystem
{
  /// <summary>
  /// Name filter holding one or more wildcard masks separated by '|'. A leading '&gt;' makes
  /// matching case-sensitive.
  /// </summary>
  [ComVisible(false)]
  public class NameFilter : Filter
  {
    private string[] m_masks;
    private bool m_caseSensitive;

    [ComVisible(false)]
    public System.Collections.IEnumerable Masks
    {
      get
      {
        return this.m_masks;
      }
    }

    [ComVisible(false)]
    public bool CaseSensitive
    {
      get
      {
        return this.m_caseSensitive;
      }
    }

    public NameFilter(string mask)
      : this(mask, FilterScope.File)
    {
    }

    public NameFilter(string mask, FilterScope scope)
      : base(scope)
    {
      this.m_masks = null;
      this.m_caseSensitive = false;
      if (mask == null)
        throw new ArgumentNullException(nameof (mask));
      // Trailing whitespace is trimmed before the checks. A blank mask or one containing the
      // directory separator is rejected.
      mask = mask.TrimEnd((char[]) null);
      if (mask.Length == 0)
        throw new ArgumentException("The mask is an empty string, or contains only whitespace.", nameof (mask));
      if (mask.IndexOf(Path.DirectorySeparatorChar) != -1)
        throw new ArgumentException("The mask contains a path.", nameof (mask));
      // For example, ">*.TXT|*.LOG" becomes a case-sensitive filter with the masks "*.TXT" and
      // "*.LOG".
      if (mask.StartsWith(">"))
      {
        this.m_caseSensitive = true;
        mask = mask.Remove(0, 1);
      }
      this.m_masks = mask.Split('|');
    }

    [ComVisible(false)]
    public override bool IsItemMatching(FileSystemItem item)
    {
      if (item == null)
        throw new ArgumentNullException(nameof (item));
      // Only the item's Name is tested, one mask at a time, and the first mask that matches
      // returns true.
      foreach (string mask in this.Masks)
      {
        if (Xceed.Utils.Files.FileMatching.MatchName(item.Name, mask, this.CaseSensitive))
          return true;
      }
      return false;
    }
  }
}
