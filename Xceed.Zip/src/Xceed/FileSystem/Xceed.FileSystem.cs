/*
 * Carries progress and error notifications from file-system operations to subscribers. A
 * FileSystemEvents object holds the handlers, and an operation obtains a FileSystemEventsSession
 * from it. The operation registers source/target pairs with OnNewItemToProcess, which also grows
 * the item and byte totals, then drains them with GetNextItemPair. Draining raises item and byte
 * progression and, once the store is empty and every counted item is handed out, a final
 * completion event. The session reuses one argument object per event kind over shared
 * ProgressionInfo counters, copies UserData back after each handler, and rewraps handler
 * exceptions in TargetInvocationException.
 */
using System;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Xceed.FileSystem
{
  /// <summary>
  /// Argument for byte progress. It keeps references to the session's ProgressionInfo objects
  /// rather than snapshots, so a handler always reads the counters the session has just updated.
  /// Both arguments are required, and a null one throws ArgumentNullException.
  /// </summary>
  [ComVisible(false)]
  public class ByteProgressionEventArgs : Xceed.FileSystem.FileSystemEventArgs
  {
    public ByteProgressionEventArgs( ProgressionInfo currentFileBytes, ProgressionInfo allFilesBytes )
    {
      if( currentFileBytes == null )
        throw new ArgumentNullException( "currentFileBytes" );

      if( allFilesBytes == null )
        throw new ArgumentNullException( "allFilesBytes" );

      m_currentFileBytes = currentFileBytes;
      m_allFilesBytes = allFilesBytes;
    }

    [ ComVisible( false ) ]
    public ProgressionInfo CurrentFileBytes
    {
      get
      {
        return m_currentFileBytes;
      }
    }

    [ ComVisible( false ) ]
    public ProgressionInfo AllFilesBytes
    {
      get
      {
        return m_allFilesBytes;
      }
    }

    protected ProgressionInfo m_currentFileBytes = null;
    protected ProgressionInfo m_allFilesBytes = null;
  }
}

namespace Xceed.FileSystem
{
  /// <summary>
  /// Argument for per-item progress, holding a reference to the session's running item counter; a
  /// null counter is rejected.
  /// </summary>
  [ComVisible( false )]
  public class ItemProgressionEventArgs : Xceed.FileSystem.FileSystemEventArgs
  {
    public ItemProgressionEventArgs( ProgressionInfo allItems )
    {
      if( allItems == null )
        throw new ArgumentNullException( "allItems" );

      m_allItems = allItems;
    }

    [ ComVisible( false ) ]
    public ProgressionInfo AllItems
    {
      get
      {
        return m_allItems;
      }
    }

    protected ProgressionInfo m_allItems = null;
  }
}

namespace Xceed.FileSystem
{
  /// <summary>
  /// Carries no data of its own; the folder being scanned travels in the inherited CurrentItem,
  /// which the session sets before raising.
  /// </summary>
  [ComVisible( false )]
  public class ScanningFolderEventArgs : Xceed.FileSystem.FileSystemEventArgs
  {
    public ScanningFolderEventArgs()
    {
    }
  }
}

namespace Xceed.FileSystem
{
  /// <summary>
  /// Argument through which an item-exception handler can inspect the failure and choose what the
  /// session does next.
  /// </summary>
  [ComVisible( false )]
  public class ItemExceptionEventArgs : Xceed.FileSystem.FileSystemEventArgs
  {
    public ItemExceptionEventArgs()
    {
      // Abort is the default, so a handler that leaves Action alone causes the exception to be
      // rethrown by the session.
      m_action = ItemExceptionAction.Abort;
    }

    [ ComVisible( false ) ]
    public Exception Exception
    {
      get
      {
        return m_exception;
      }
      set
      {
        // A null exception is refused, so the session's abort path always has something to throw.
        if( value == null )
          throw new ArgumentNullException();

        m_exception = value;
      }
    }

    [ ComVisible( false ) ]
    public ItemExceptionAction Action
    {
      get
      {
        return m_action;
      }
      set
      {
        // Enum.IsDefined rejects cast integers that match no named action, such as
        // (ItemExceptionAction)99, so the session only ever compares against defined values.
        if( !Enum.IsDefined( typeof( ItemExceptionAction ), value ) )
          throw new ArgumentException( "Unknown ItemExceptionAction value provided.", "Action" );

        m_action = value;
      }
    }

    protected Exception m_exception = null;
    protected ItemExceptionAction m_action;
  }
}

namespace Xceed.FileSystem
{
  /// <summary>
  /// Holds subscriber handlers for the four notifications and tells sessions which of them are
  /// worth raising.
  /// </summary>
  [ComVisible( false )]
  public class FileSystemEvents : object
  {
    /// <summary>
    /// A single shared null-object instance, returned by Empty, whose sessions raise nothing.
    /// </summary>
    private static Xceed.FileSystem.EmptyFileSystemEvents m_empty = new Xceed.FileSystem.EmptyFileSystemEvents();

    [ ComVisible( false ) ]
    public static Xceed.FileSystem.FileSystemEvents Empty
    {
      get
      {
        return m_empty;
      }
    }

    public FileSystemEvents()
    {
      m_subOperationCount = 0;
    }

    [ ComVisible( false ) ]
    public virtual Xceed.FileSystem.FileSystemEventsSession CreateSession( object sender, object userData )
    {
      return new Xceed.FileSystem.FileSystemEventsSession( this, sender, userData );
    }

    [ ComVisible( false ) ]
    public virtual void BeginSubOperation()
    {
      m_subOperationCount++;
    }

    [ ComVisible( false ) ]
    public virtual void EndSubOperation()
    {
      m_subOperationCount--;
    }

    public event Xceed.FileSystem.ScanningFolderEventHandler ScanningFolder
    {
      // Synchronized locks on this instance, so concurrent subscribe and unsubscribe calls cannot
      // lose a handler while the delegate is being combined.
      [ MethodImpl( MethodImplOptions.Synchronized ) ]
      [ ComVisible( false ) ]
      add
      {
        m_scanningFolder += value;
      }
      [ MethodImpl( MethodImplOptions.Synchronized ) ]
      [ ComVisible( false ) ]
      remove
      {
        m_scanningFolder -= value;
      }
    }
    private Xceed.FileSystem.ScanningFolderEventHandler m_scanningFolder;

    public event Xceed.FileSystem.ItemProgressionEventHandler ItemProgression
    {
      [ MethodImpl( MethodImplOptions.Synchronized ) ]
      [ ComVisible( false ) ]
      add
      {
        m_itemProgression += value;
      }
      [ MethodImpl( MethodImplOptions.Synchronized ) ]
      [ ComVisible( false ) ]
      remove
      {
        m_itemProgression -= value;
      }
    }
    private Xceed.FileSystem.ItemProgressionEventHandler m_itemProgression;

    public event Xceed.FileSystem.ByteProgressionEventHandler ByteProgression
    {
      [ MethodImpl( MethodImplOptions.Synchronized ) ]
      [ ComVisible( false ) ]
      add
      {
        m_byteProgression += value;
      }
      [ MethodImpl( MethodImplOptions.Synchronized ) ]
      [ ComVisible( false ) ]
      remove
      {
        m_byteProgression -= value;
      }
    }
    private Xceed.FileSystem.ByteProgressionEventHandler m_byteProgression;

    public event Xceed.FileSystem.ItemExceptionEventHandler ItemException
    {
      [ MethodImpl( MethodImplOptions.Synchronized ) ]
      [ ComVisible( false ) ]
      add
      {
        m_itemException += value;
      }
      [ MethodImpl( MethodImplOptions.Synchronized ) ]
      [ ComVisible( false ) ]
      remove
      {
        m_itemException -= value;
      }
    }
    private Xceed.FileSystem.ItemExceptionEventHandler m_itemException;

    protected int m_subOperationCount;

    /// <summary>
    /// Sessions test the Wants properties before filling arguments or updating totals, so when
    /// nothing is subscribed no counting work is done.
    /// </summary>
    protected internal virtual bool WantsScanningFolder
    {
      get
      {
        return( m_scanningFolder != null );
      }
    }

    protected internal virtual bool WantsItemProgression
    {
      get
      {
        // Example: after one BeginSubOperation the count is 1 and this returns false even with
        // handlers attached; after the matching EndSubOperation it is 0 again.
        if( m_subOperationCount > 0 )
          return false;

        return( m_itemProgression != null );
      }
    }

    protected internal virtual bool WantsByteProgression
    {
      get
      {
        if( m_subOperationCount > 0 )
          return false;

        return( m_byteProgression != null );
      }
    }

    protected internal virtual bool WantsItemException
    {
      get
      {
        return( m_itemException != null );
      }
    }

    protected internal virtual void OnByteProgression( object sender, Xceed.FileSystem.ByteProgressionEventArgs e )
    {
      // A null sender or argument throws before any handler runs; the other raise methods apply
      // the same check.
      this.ValidateParams( sender, e );

      // Handlers run on the caller's thread, and an exception from one propagates to the session,
      // which wraps it.
      if( m_byteProgression != null )
        m_byteProgression( sender, e );
    }

    protected internal virtual void OnItemProgression( object sender, Xceed.FileSystem.ItemProgressionEventArgs e )
    {
      this.ValidateParams( sender, e );

      if( m_itemProgression != null )
        m_itemProgression( sender, e );
    }

    protected internal virtual void OnScanningFolder( object sender, Xceed.FileSystem.ScanningFolderEventArgs e )
    {
      this.ValidateParams( sender, e );

      if( m_scanningFolder != null )
        m_scanningFolder( sender, e );
    }

    protected internal virtual void OnItemException( object sender, Xceed.FileSystem.ItemExceptionEventArgs e )
    {
      this.ValidateParams( sender, e );

      if( m_itemException != null )
        m_itemException( sender, e );
    }

    protected void ValidateParams( object sender, Xceed.FileSystem.FileSystemEventArgs e )
    {
      if( sender == null )
        throw new ArgumentNullException( "sender", "Unable to raise an event from a null sender." );

      if( e == null )
        throw new ArgumentNullException( "e", "Unable to raise an event with null argument object." );
    }
  }
}

namespace Xceed.FileSystem
{
  /// <summary>
  /// Null-object events: every Wants property is false and every raise method does nothing, so
  /// sessions built on it skip all reporting and counting.
  /// </summary>
  internal class EmptyFileSystemEvents : Xceed.FileSystem.FileSystemEvents
  {
    public EmptyFileSystemEvents()
    {
    }

    [ ComVisible( false ) ]
    public override Xceed.FileSystem.FileSystemEventsSession CreateSession( object sender, object userData )
    {
      // Its sessions are built without counters or argument objects, so they cannot carry user
      // data; supplying some is treated as an internal error.
      if( userData != null )
        throw new Xceed.FileSystem.FileSystemInternalException( "An EmptyFileSystemEvents cannot be matched with user data." );

      // The two-argument constructor leaves counters and argument objects null; this holds
      // together only because the false Wants properties keep the session from touching them.
      return new Xceed.FileSystem.FileSystemEventsSession( this, sender );
    }

    [ ComVisible( false ) ]
    public override void BeginSubOperation()
    {
    }

    [ ComVisible( false ) ]
    public override void EndSubOperation()
    {
    }

    protected internal override bool WantsScanningFolder
    {
      get
      {
        return false;
      }
    }

    protected internal override bool WantsItemProgression
    {
      get
      {
        return false;
      }
    }

    protected internal override bool WantsByteProgression
    {
      get
      {
        return false;
      }
    }

    protected internal override bool WantsItemException
    {
      get
      {
        return false;
      }
    }

    protected internal override void OnByteProgression( object sender, Xceed.FileSystem.ByteProgressionEventArgs e )
    {
    }

    protected internal override void OnItemProgression( object sender, Xceed.FileSystem.ItemProgressionEventArgs e )
    {
    }

    protected internal override void OnScanningFolder( object sender, Xceed.FileSystem.ScanningFolderEventArgs e )
    {
    }

    protected internal override void OnItemException( object sender, Xceed.FileSystem.ItemExceptionEventArgs e )
    {
    }
  }
}

namespace Xceed.FileSystem
{
  /// <summary>
  /// Per-operation state: the queue or sorted list of pending item pairs, the item and byte
  /// counters, the current and target items, and user data carried between handler calls.
  /// </summary>
  [ComVisible( false )]
  public class FileSystemEventsSession : object
  {
    protected internal FileSystemEventsSession( Xceed.FileSystem.FileSystemEvents events, object sender, object userData )
    {
      m_events = events;
      m_sender = sender;
      m_userData = userData;

      // These same counter objects are wired into the argument objects below, so updating a
      // counter changes what handlers see without rebuilding any arguments.
      m_currentFileBytes = new ProgressionInfo();
      m_allFilesBytes = new ProgressionInfo();
      m_allItems = new ProgressionInfo();

      m_scanningFolderArgs = new Xceed.FileSystem.ScanningFolderEventArgs();
      m_byteProgressionArgs = new Xceed.FileSystem.ByteProgressionEventArgs( m_currentFileBytes, m_allFilesBytes );
      m_itemProgressionArgs = new Xceed.FileSystem.ItemProgressionEventArgs( m_allItems );
      m_itemExceptionArgs = new Xceed.FileSystem.ItemExceptionEventArgs();
    }

    /// <summary>
    /// Used only for empty events; counters, argument objects and user data stay null.
    /// </summary>
    internal FileSystemEventsSession( Xceed.FileSystem.FileSystemEvents events, object sender )
    {
      m_events = events;
      m_sender = sender;
    }

    /// <summary>
    /// Drops pending pairs and returns to unsorted queue mode, which allows a different comparer to
    /// be assigned; counters and the current items are left as they are.
    /// </summary>
    internal void Reset()
    {
      m_itemPairQueue.Clear();
      m_itemPairList = null;
      m_itemPairListComparer = null;
    }

    [ ComVisible( false ) ]
    public Xceed.FileSystem.FileSystemEvents Events
    {
      get
      {
        return m_events;
      }
    }

    [ ComVisible( false ) ]
    public object UserData
    {
      get
      {
        return m_userData;
      }
    }

    [ ComVisible( false ) ]
    public Xceed.FileSystem.FileSystemItem CurrentItem
    {
      get
      {
        return m_currentItem;
      }
      set
      {
        m_currentItem = value;
      }
    }

    [ ComVisible( false ) ]
    public Xceed.FileSystem.FileSystemItem TargetItem
    {
      get
      {
        return m_targetItem;
      }
      set
      {
        m_targetItem = value;
      }
    }

    /// <summary>
    /// Checks whichever store is active: the sorted list once a comparer has been assigned,
    /// otherwise the queue.
    /// </summary>
    [ ComVisible( false ) ]
    public bool IsEmpty
    {
      get
      {
        if( m_itemPairList == null )
          return( m_itemPairQueue.Count == 0 );

        return( m_itemPairList.Count == 0 );
      }
    }

    [ ComVisible( false ) ]
    public void OnScanningFolder( Xceed.FileSystem.AbstractFolder currentFolder )
    {
      // The handler may replace UserData; reading it back afterwards carries the change into later
      // events of this session.
      if( m_events.WantsScanningFolder )
      {
        m_scanningFolderArgs.CurrentItem = currentFolder;
        m_scanningFolderArgs.UserData = m_userData;

        try
        {
          m_events.OnScanningFolder( m_sender, m_scanningFolderArgs );
        }
        catch( Exception e )
        {
          // Handler failures are wrapped so callers can tell them apart from failures of the file
          // operation itself.
          throw new TargetInvocationException( e );
        }

        m_userData = m_scanningFolderArgs.UserData;
      }
    }

    [ ComVisible( false ) ]
    public void OnNewItemToProcess( Xceed.FileSystem.FileSystemItem currentItem, Xceed.FileSystem.FileSystemItem targetItem )
    {
      if( ( currentItem != null ) || ( targetItem != null ) )
      {
        Xceed.FileSystem.ItemPair pair = new Xceed.FileSystem.ItemPair( currentItem, targetItem );

        // Before a comparer is assigned, pairs keep arrival order. Afterwards they go into the
        // sorted list, where SortedList.Add throws ArgumentException if the comparer reports the
        // pair equal to one already stored.
        if( m_itemPairList == null )
          m_itemPairQueue.Enqueue( pair );
        else
          m_itemPairList.Add( pair, pair );
      }

      // Bytes are totalled at enqueue time, and only if byte progress is wanted then; missing
      // files and zero sizes add nothing. Example: files of 100, 0 and 50 bytes leave Total at
      // 150. The checked sum throws OverflowException instead of wrapping.
      if( ( m_events.WantsByteProgression == true ) &&
          ( currentItem is Xceed.FileSystem.AbstractFile ) &&
          ( currentItem.Exists == true ) )
      {
        long currentItemSize = ( (Xceed.FileSystem.AbstractFile)currentItem ).Size;
        if( currentItemSize > 0 )
          m_allFilesBytes.Total = checked( m_allFilesBytes.Total + currentItemSize );
      }

      // Every call adds one to the item total when item progress is wanted, whether or not a pair
      // was stored.
      if( m_events.WantsItemProgression == true )
        m_allItems.Total += 1;
    }

    [ ComVisible( false ) ]
    public void OnProcessingNewItem( Xceed.FileSystem.FileSystemItem current, Xceed.FileSystem.FileSystemItem target, bool raiseBytesProgression )
    {
      // These are recorded first so that OnException, if called later for this item, reports the
      // right pair.
      m_currentItem = current;
      m_targetItem = target;

      if( m_events.WantsItemProgression == true )
      {
        m_itemProgressionArgs.CurrentItem = m_currentItem;
        m_itemProgressionArgs.TargetItem = m_targetItem;
        m_itemProgressionArgs.UserData = m_userData;

        try
        {
          m_events.OnItemProgression( m_sender, m_itemProgressionArgs );
        }
        catch( Exception e )
        {
          throw new TargetInvocationException( e );
        }

        m_userData = m_itemProgressionArgs.UserData;
        // Processed rises only after the handler returns, so with three items the first event
        // shows 0 of 3 and the second 1 of 3. OnCompletion then sends the final 3 of 3.
        m_allItems.Processed += 1;
      }

      if( m_events.WantsByteProgression == true )
      {
        if( raiseBytesProgression == true )
        {
          m_byteProgressionArgs.CurrentItem = m_currentItem;
          m_byteProgressionArgs.TargetItem = m_targetItem;

          // Current-file counters restart for every file; the event raised below reports Processed
          // 0 against the file's size, before any bytes move.
          m_currentFileBytes.Total = 0;
          m_currentFileBytes.Processed = 0;

          if( ( current is Xceed.FileSystem.AbstractFile ) &&
              ( current.Exists == true ) )
          {
            long currentItemSize = ( (Xceed.FileSystem.AbstractFile)current ).Size;
            if( currentItemSize > 0 )
              m_currentFileBytes.Total = checked( m_currentFileBytes.Total + currentItemSize );
          }

          m_byteProgressionArgs.UserData = m_userData;

          try
          {
            m_events.OnByteProgression( m_sender, m_byteProgressionArgs );
          }
          catch( Exception e )
          {
            throw new TargetInvocationException( e );
          }

          m_userData = m_byteProgressionArgs.UserData;
        }
      }
    }

    [ ComVisible( false ) ]
    public Xceed.FileSystem.ItemPair GetNextItemPair( bool raiseBytesProgression )
    {
      if( IsEmpty == true )
      {
        // Completion fires only once every counted item has been handed out. For a session without
        // counters it is always attempted, and there it reports nothing.
        if( ( m_allItems == null ) || ( m_allItems.Processed == m_allItems.Total ) )
          OnCompletion();

        return null;
      }

      Xceed.FileSystem.ItemPair nextPair = null;

      if( m_itemPairList == null )
      {
        nextPair = (Xceed.FileSystem.ItemPair)m_itemPairQueue.Dequeue();
      }
      else
      {
        // Index 0 of the sorted list holds the smallest pair under the assigned comparer.
        nextPair = (Xceed.FileSystem.ItemPair)m_itemPairList.GetByIndex( 0 );
        m_itemPairList.RemoveAt( 0 );
      }

      if( nextPair.current is Xceed.FileSystem.AbstractFile )
        OnProcessingNewItem( nextPair.current, nextPair.target, raiseBytesProgression );
      else
        OnProcessingNewItem( nextPair.current, nextPair.target, false );//don't want byte progression event for folders

      return nextPair;
    }

    [ ComVisible( false ) ]
    public void OnBytesProcessed( long increment )
    {
      if( m_events.WantsByteProgression == true )
      {
        // The shift by 16 counts whole 64 KiB blocks, and an event is raised only when the current
        // file crosses a block boundary or reaches 100 percent. Example: 60,000 processed plus
        // 10,000 moves from block 0 to block 1 and raises. A further 10,000 stays in block 1 and
        // raises nothing.
        long oldCurrentFileBytesProcessed = ( m_currentFileBytes.Processed >> 16 );
        m_currentFileBytes.Processed += increment;
        // The overall counter advances on every call even when no event is sent, so the next event
        // reports the full accumulated amount.
        m_allFilesBytes.Processed += increment;
        m_byteProgressionArgs.UserData = m_userData;

        if( ( ( m_currentFileBytes.Processed >> 16 ) > oldCurrentFileBytesProcessed ) ||
            ( ( m_currentFileBytes.Percent == 100 ) ) )// always want to send the last event, no matter what the size of the file
        {
          try
          {
            m_events.OnByteProgression( m_sender, m_byteProgressionArgs );
          }
          catch( Exception e )
          {
            throw new TargetInvocationException( e );
          }
        }

        m_userData = m_byteProgressionArgs.UserData;
      }
    }

    [ ComVisible( false ) ]
    public void OnBytesCompleted()
    {
      // Tops the current file up to its total so handlers see it reach the end. Example: Total
      // 1,000 and Processed 900 pushes the remaining 100 through OnBytesProcessed. Nothing happens
      // if the file is already complete.
      if( ( m_events.WantsByteProgression == true ) && ( m_currentFileBytes.Total - m_currentFileBytes.Processed > 0 ) )
        this.OnBytesProcessed( m_currentFileBytes.Total - m_currentFileBytes.Processed );
    }

    [ ComVisible( false ) ]
    public void OnUndoBytesProcessed()
    {
      // Removes the current file's bytes from the overall count. The current-file counter itself
      // is kept and is reset only when the next item starts.
      if( m_events.WantsByteProgression == true )
        m_allFilesBytes.Processed -= m_currentFileBytes.Processed;
    }

    [ ComVisible( false ) ]
    public bool OnException( Exception except )
    {
      // Exceptions that are neither file-system exceptions nor accepted as public by
      // ExceptionHelpers are wrapped in FileSystemInternalException before any handler or caller
      // sees them.
      if( ( except is Xceed.FileSystem.FileSystemException == false ) &&
          ( Xceed.Utils.Exceptions.ExceptionHelper.IsPublicException( except ) == false ) )
        except = new Xceed.FileSystem.FileSystemInternalException( except );

      if( m_events.WantsItemException == true )
      {
        m_itemExceptionArgs.CurrentItem = m_currentItem;
        m_itemExceptionArgs.TargetItem = m_targetItem;
        // Action is reset to Abort on each call because the argument object is reused and would
        // otherwise keep the previous handler's choice.
        m_itemExceptionArgs.Action = ItemExceptionAction.Abort;
        m_itemExceptionArgs.Exception = except;
        m_itemExceptionArgs.UserData = m_userData;

        try
        {
          m_events.OnItemException( m_sender, m_itemExceptionArgs );
        }
        catch( Exception e )
        {
          throw new TargetInvocationException( e );
        }

        m_userData = m_itemExceptionArgs.UserData;

        // The handler may have replaced Exception, so the one stored on the arguments is thrown
        // rather than the original.
        if( m_itemExceptionArgs.Action == ItemExceptionAction.Abort )
          throw m_itemExceptionArgs.Exception;

        // Returns true only for Retry; any other action that is not Abort returns false.
        return( m_itemExceptionArgs.Action == ItemExceptionAction.Retry );
      }

      // With no handler subscribed, every failure is rethrown.
      throw except;
    }

    [ ComVisible( false ) ]
    public void OnCompletion()
    {
      if( m_events.WantsItemProgression == true )
      {
        // Nothing is sent when no item was processed, so an operation that handled no items raises
        // no completion event.
        if( m_itemProgressionArgs.AllItems.Processed > 0 )
        {
          m_itemProgressionArgs.UserData = m_userData;

          try
          {
            m_events.OnItemProgression( m_sender, m_itemProgressionArgs );
          }
          catch( Exception e )
          {
            throw new TargetInvocationException( e );
          }

          // The items are cleared after the final event so the reused argument object no longer
          // points at the last item.
          m_itemProgressionArgs.CurrentItem = null;
          m_itemProgressionArgs.TargetItem = null;

          m_userData = m_itemProgressionArgs.UserData;
        }
      }
    }

    [ ComVisible( false ) ]
    public bool AssignComparer( System.Collections.IComparer comparer )
    {
      // Switches the session from arrival order to sorted order. Assigning the comparer already in
      // use returns false. A different one throws, so Reset must come before changing comparers.
      if( comparer == null )
        throw new ArgumentNullException( "comparer" );

      if( m_itemPairList != null )
      {
        if( !object.ReferenceEquals( m_itemPairListComparer, comparer ) )
          throw new Xceed.FileSystem.FileSystemInternalException( "Already using a different comparer." );

        return false;
      }

      m_itemPairList = new System.Collections.SortedList( comparer );
      m_itemPairListComparer = comparer;

      // Pairs queued before the switch are moved into the sorted list, so none are lost and all
      // follow the new order.
      while( m_itemPairQueue.Count > 0 )
      {
        Xceed.FileSystem.ItemPair pair = (Xceed.FileSystem.ItemPair)m_itemPairQueue.Dequeue();
        m_itemPairList.Add( pair, pair );
      }

      return true;
    }

    /// <summary>
    /// Null while in queue mode; once set, IsEmpty, OnNewItemToProcess and GetNextItemPair all use
    /// the sorted list instead of the queue.
    /// </summary>
    protected System.Collections.SortedList m_itemPairList;
    private System.Collections.IComparer m_itemPairListComparer;

    protected Xceed.FileSystem.ProgressionInfo m_currentFileBytes = null;
    protected Xceed.FileSystem.ProgressionInfo m_allFilesBytes = null;
    protected Xceed.FileSystem.ProgressionInfo m_allItems = null;

    protected Xceed.FileSystem.ScanningFolderEventArgs m_scanningFolderArgs = null;
    protected Xceed.FileSystem.ByteProgressionEventArgs m_byteProgressionArgs = null;
    protected Xceed.FileSystem.ItemProgressionEventArgs m_itemProgressionArgs = null;
    protected Xceed.FileSystem.ItemExceptionEventArgs m_itemExceptionArgs = null;

    protected Xceed.FileSystem.FileSystemItem m_currentItem = null;
    protected Xceed.FileSystem.FileSystemItem m_targetItem = null;

    protected Xceed.FileSystem.FileSystemEvents m_events = null;
    protected object m_sender = null;
    /// <summary>
    /// Round-trips through every handler call: each raise copies it into the arguments and reads it
    /// back afterwards.
    /// </summary>
    protected object m_userData = null;
    protected System.Collections.Queue m_itemPairQueue = new System.Collections.Queue();
  }
}

namespace Xceed.FileSystem
{
  /// <summary>
  /// A source and target item handed out together. Either side may be null, but pairs stored by
  /// OnNewItemToProcess never have both sides null.
  /// </summary>
  [ComVisible( false )]
  public class ItemPair
  {
    public ItemPair( Xceed.FileSystem.FileSystemItem currentItem, Xceed.FileSystem.FileSystemItem targetItem )
    {
      current = currentItem;
      target = targetItem;
    }

    [ ComVisible( false ) ]
    public Xceed.FileSystem.FileSystemItem current = null;
    [ ComVisible( false ) ]
    public Xceed.FileSystem.FileSystemItem target = null;
  }
}

namespace Xceed.FileSystem
{
  /// <summary>
  /// Licence type for this component; it lists the product and version pairs its keys are accepted
  /// for and names Licenser as the licensee type.
  /// </summary>
  internal class FileSystemLicense : Xceed.Utils.Licensing.LicenseBase
  {
    [ ComVisible( false ) ]
    public static Xceed.Utils.Licensing.LicenseBase CreateLicense( string licenseKey, Type licenserType )
    {
      Xceed.Utils.Licensing.LicenseBase license = new Xceed.FileSystem.FileSystemLicense( licenseKey, licenserType );

      // When the base class leaves LicenseKey null or zero-length, the caller gets null instead of
      // a licence object.
      if( ( license.LicenseKey == null ) || ( license.LicenseKey.Length == 0 ) )
        return null;

      return license;
    }

    private FileSystemLicense( string licenseKey, Type licenserType ) : base( licenseKey, licenserType )
    {
    }

    /// <summary>
    /// A new array is built on every read; each entry pairs a product with a major and minor
    /// version.
    /// </summary>
    protected override Xceed.Utils.Licensing.LicenseBase.ProductVersion[] AllowedVersions
    {
      get
      {
        return new Xceed.Utils.Licensing.LicenseBase.ProductVersion[]
        {
          new Xceed.Utils.Licensing.LicenseBase.ProductVersion( Xceed.Utils.Licensing.Product.XceedZipNET, 3, 2 ),
          new Xceed.Utils.Licensing.LicenseBase.ProductVersion( Xceed.Utils.Licensing.Product.XceedZipNET, 3, 1 ),
          new Xceed.Utils.Licensing.LicenseBase.ProductVersion( Xceed.Utils.Licensing.Product.XceedZipNET, 3, 0 ),
          new Xceed.Utils.Licensing.LicenseBase.ProductVersion( Xceed.Utils.Licensing.Product.XceedZipNET, 2, 3 ),
          new Xceed.Utils.Licensing.LicenseBase.ProductVersion( Xceed.Utils.Licensing.Product.XceedZipNET, 2, 2 ),
          new Xceed.Utils.Licensing.LicenseBase.ProductVersion( Xceed.Utils.Licensing.Product.XceedZipNET, 2, 1 ),
          new Xceed.Utils.Licensing.LicenseBase.ProductVersion( Xceed.Utils.Licensing.Product.XceedZipNET, 2, 0 ),
          new Xceed.Utils.Licensing.LicenseBase.ProductVersion( Xceed.Utils.Licensing.Product.XceedZipNET, 1, 0 ),
          new Xceed.Utils.Licensing.LicenseBase.ProductVersion( Xceed.Utils.Licensing.Product.XceedFtpNET, 3, 2 ),
          new Xceed.Utils.Licensing.LicenseBase.ProductVersion( Xceed.Utils.Licensing.Product.XceedFtpNET, 3, 1 ),
          new Xceed.Utils.Licensing.LicenseBase.ProductVersion( Xceed.Utils.Licensing.Product.XceedFtpNET, 3, 0 ),
          new Xceed.Utils.Licensing.LicenseBase.ProductVersion( Xceed.Utils.Licensing.Product.XceedFtpNET, 2, 1 ),
          new Xceed.Utils.Licensing.LicenseBase.ProductVersion( Xceed.Utils.Licensing.Product.XceedFtpNET, 2, 0 ),
          new Xceed.Utils.Licensing.LicenseBase.ProductVersion( Xceed.Utils.Licensing.Product.XceedFtpNET, 1, 0 )
        };
      }
    }

    /// <summary>
    /// Holds the newest entry of each product line that appears in AllowedVersions.
    /// </summary>
    protected override Xceed.Utils.Licensing.LicenseBase.ProductVersion[] LatestVersions
    {
      get
      {
        return new Xceed.Utils.Licensing.LicenseBase.ProductVersion[]
        {
          new Xceed.Utils.Licensing.LicenseBase.ProductVersion( Xceed.Utils.Licensing.Product.XceedZipNET, 3, 2 ),
          new Xceed.Utils.Licensing.LicenseBase.ProductVersion( Xceed.Utils.Licensing.Product.XceedFtpNET, 3, 2 )
        };
      }
    }

    protected override Type LicenseeType
    {
      get
      {
        return typeof( Xceed.FileSystem.Licenser );
      }
    }
  }
}
