/*
 * The event handler delegates, the option enums, the batch-update interface and the NOT and OR
 * filters of the file system.
 */
using System;
using System.Runtime.InteropServices;

namespace Xceed.FileSystem
{
  [ComVisible( false )]
  public delegate void ByteProgressionEventHandler( object sender, ByteProgressionEventArgs e );

  [ComVisible( false )]
  public delegate void ItemProgressionEventHandler( object sender, ItemProgressionEventArgs e );

  [ComVisible( false )]
  public delegate void ItemExceptionEventHandler( object sender, ItemExceptionEventArgs e );

  [ComVisible( false )]
  public delegate void ScanningFolderEventHandler( object sender, ScanningFolderEventArgs e );

  [ComVisible( false )]
  public enum ItemExceptionAction
  {
    Abort,
    Retry,
    Ignore
  }

  [Flags]
  [ComVisible( false )]
  public enum FilterScope
  {
    File = 1,
    Folder = 2,
    Recurse = 4,
    All = File | Folder | Recurse
  }

  /// <summary>
  /// Reject is zero: the folder walks recurse while a result is not zero.
  /// </summary>
  [ComVisible( false )]
  public enum FilterResult
  {
    Reject,
    Accept,
    NotApplicable
  }

  /// <summary>
  /// A folder that batches its updates: changes made between BeginUpdate and EndUpdate are written
  /// once, at the last EndUpdate.
  /// </summary>
  [ComVisible( false )]
  public interface IBatchUpdateable
  {
    void BeginUpdate();
    void BeginUpdate( FileSystemEvents events, object userData );
    void EndUpdate();
    void EndUpdate( FileSystemEvents events, object userData );
  }

  [ComVisible( false )]
  public class NotFilter : Filter
  {
    private Filter m_filter;

    public NotFilter( Filter filter )
      : base( filter == null ? FilterScope.File : filter.Scope )
    {
      if( filter == null )
        throw new ArgumentNullException( "filter" );

      m_filter = filter;
    }

    [ComVisible( false )]
    public override bool IsItemMatching( FileSystemItem item )
    {
      return !m_filter.IsItemMatching( item );
    }
  }

  [ComVisible( false )]
  public class OrFilter : Filter
  {
    private Filter[] m_filters;

    public OrFilter( params object[] filters )
      : base( FilterScope.All )
    {
      m_filters = Filter.GetFiltersFromParams( filters );
      if( m_filters.Length < 2 )
        Xceed.Utils.Exceptions.ExceptionHelper.ThrowArgumentOutOfRangeException( "filters", m_filters.Length, "An OrFilter requires at least two filters." );
    }

    [ComVisible( false )]
    public override FilterScope Scope
    {
      get
      {
        FilterScope scope = 0;
        foreach( Filter filter in m_filters )
          scope |= filter.Scope;
        return scope;
      }
      set
      {
        foreach( Filter filter in m_filters )
          filter.Scope = value;
      }
    }

    [ComVisible( false )]
    public override bool IsItemMatching( FileSystemItem item )
    {
      return Filter.IsItemMatchingOne( item, this.Scope, m_filters ) != FilterResult.Reject;
    }
  }
}
