/*
 * Reports progress of zip reading, building and content gathering to the handlers of a ZipEvents
 * object. Three ProgressionInfo counters (current file bytes, all files bytes, all items) are
 * created once and handed to every event-args object, so all the args read the same counts.
 * Callers set totals with the Initialize methods, call the progression methods per item or per
 * byte increment, and end with a completion method that raises a final event or tops up the
 * remaining bytes. Each raise checks the matching Wants flag, passes the session's user data in
 * and copies the handler's value back.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;

using Xceed.FileSystem;
using Xceed.Compression;

namespace Xceed.Zip
{
  [System.Runtime.InteropServices.ComVisible( false )]
  public class ZipEventsSession : FileSystemEventsSession
  {
    #region Protected members

    /// <summary>
    /// Each args object is built once in the constructor and reused for every raise; between calls
    /// only CurrentItem, TargetItem and UserData are changed here.
    /// </summary>
    protected ItemProgressionEventArgs m_readingZipItemProgressionArgs = null;
    protected ByteProgressionEventArgs m_buildingZipByteProgressionArgs = null;
    protected ItemProgressionEventArgs m_buildingZipItemProgressionArgs = null;
    protected ByteProgressionEventArgs m_copyingZipByteProgressionArgs = null;
    protected ByteProgressionEventArgs m_gatheringZipContentByteProgressionArgs = null;

    /// <summary>
    /// Typed reference to the same events object given to the base class, so the zip-specific Wants
    /// flags and handlers are reachable without a cast.
    /// </summary>
    protected ZipEvents m_zipEvents = null;
    /// <summary>
    /// These counters are shared by reference with the args objects, so changing Processed here is
    /// what handlers read through the args.
    /// </summary>
    protected ProgressionInfo m_zipCurrentFileBytes = null;
    protected ProgressionInfo m_zipAllFilesBytes = null;
    protected ProgressionInfo m_zipAllItems = null;
    #endregion

    #region Constructor

    protected internal ZipEventsSession( ZipEvents events, object sender, object userData )
      : base( events, sender, userData )
    {
      m_zipEvents = events;

      // The counters must exist before the args below, whose constructors take them.
      m_zipCurrentFileBytes = new ProgressionInfo();
      m_zipAllFilesBytes = new ProgressionInfo();
      m_zipAllItems = new ProgressionInfo();

      // Reading and building item args share m_zipAllItems, so both phases advance one item count.
      m_readingZipItemProgressionArgs = new ItemProgressionEventArgs(m_zipAllItems);
      m_buildingZipByteProgressionArgs = new ByteProgressionEventArgs(
        m_zipCurrentFileBytes, 
        m_zipAllFilesBytes);

      m_buildingZipItemProgressionArgs = new ItemProgressionEventArgs( 
        m_zipAllItems);

      m_copyingZipByteProgressionArgs = new ByteProgressionEventArgs(
        m_zipCurrentFileBytes, 
        m_zipAllFilesBytes);

      m_gatheringZipContentByteProgressionArgs = new ByteProgressionEventArgs(
        m_zipCurrentFileBytes,
        m_zipAllFilesBytes );
    }

    #endregion

    #region Public members

    #region Events property

    [System.Runtime.InteropServices.ComVisible( false )]
    public ZipEvents Events
    {
      [System.Runtime.InteropServices.ComVisible( false )]
      get
      {
        return m_zipEvents;
      }
    }
    #endregion

    #region InitializeTotalItems() method
    [System.Runtime.InteropServices.ComVisible( false )]
    public void InitializeTotalItems( long totalItems )
    {
      // Resetting Processed lets the Processed++ in the item progression methods count from zero
      // for a new operation.
      m_zipAllItems.Processed = 0;
      m_zipAllItems.Total = totalItems;
    }
    #endregion

    #region InitializeTotalBytes() method
    [System.Runtime.InteropServices.ComVisible( false )]
    public void InitializeTotalBytes( long totalBytes )
    {
      // Total across all files; each byte progression call adds its increment here as well as to
      // the current file's counter.
      m_zipAllFilesBytes.Processed = 0;
      m_zipAllFilesBytes.Total = totalBytes;
    }
    #endregion

    #region InitializeCurrentTotalBytes() method
    [System.Runtime.InteropServices.ComVisible( false )]
    public void InitializeCurrentTotalBytes( long totalBytes )
    {
      // Call before each file's byte progression: the start event and the 64 KiB block count both
      // assume Processed begins at zero.
      m_zipCurrentFileBytes.Processed = 0;
      m_zipCurrentFileBytes.Total = totalBytes;
    }
    #endregion

    #region OnReadingZipItemProgression() method
    [System.Runtime.InteropServices.ComVisible( false )]
    public void OnReadingZipItemProgression( FileSystemItem currentItem )
    {
      // When no handler wants this event the item counter is not advanced either, so
      // AllItems.Processed only moves while the flag is set.
      if( m_zipEvents.WantsReadingZipItemProgression )
      {
        m_readingZipItemProgressionArgs.CurrentItem = currentItem;
        m_readingZipItemProgressionArgs.UserData = m_userData;

        try
        {
          m_zipEvents.OnReadingZipItemProgression( m_sender, m_readingZipItemProgressionArgs );
        }
        catch( Exception ex )
        {
          // A handler exception is wrapped, keeping the handler's original exception as the inner
          // exception.
          throw new TargetInvocationException( ex );
        }
        // A handler may replace UserData; keeping its value carries it to the next event of any
        // kind in this session.
        m_userData = m_readingZipItemProgressionArgs.UserData;

        // Incremented after the handler returns, so the handler sees the count of items before
        // this one: the first item is raised with Processed 0 and leaves it at 1.
        m_zipAllItems.Processed++;
      }
    }
    #endregion

    #region OnBuildingZipItemProgression() method
    [System.Runtime.InteropServices.ComVisible( false )]
    public void OnBuildingZipItemProgression( FileSystemItem currentItem )
    {
      if( m_zipEvents.WantsBuildingZipItemProgression )
      {
        m_buildingZipItemProgressionArgs.CurrentItem = currentItem;
        m_buildingZipItemProgressionArgs.UserData = m_userData;

        try
        {
          m_zipEvents.OnBuildingZipItemProgression( m_sender, m_buildingZipItemProgressionArgs );
        }
        catch( Exception ex )
        {
          throw new TargetInvocationException( ex );
        }
        m_userData = m_buildingZipItemProgressionArgs.UserData;

        // Same ordering as for reading: the count includes the current item only after its event.
        m_zipAllItems.Processed++;
      }
    }
    #endregion

    #region OnBuildingZipByteProgression() method
    [System.Runtime.InteropServices.ComVisible(false)]
    public void OnBuildingZipByteProgression( long increment )
    {
      if( m_zipEvents.WantsBuildingZipByteProgression )
      {
        m_buildingZipByteProgressionArgs.UserData = m_userData;

        // A zero increment on a file that has not started yet raises one event to signal the
        // file's start.
        if( increment == 0 && m_zipCurrentFileBytes.Processed == 0 )
        {
          try
          {
            m_zipEvents.OnBuildingZipByteProgression( m_sender, m_buildingZipByteProgressionArgs );
          }
          catch( Exception ex )
          {
            throw new TargetInvocationException( ex );
          }
        }


        // Number of whole 64 KiB blocks done before this increment; the checked cast throws
        // OverflowException if the quotient exceeds int.MaxValue.
        int oldCount = checked( (int)( m_zipCurrentFileBytes.Processed / ( 65536 ) ) );

        m_zipCurrentFileBytes.Processed += increment;
        m_zipAllFilesBytes.Processed += increment;         

        // Raises only when a 64 KiB boundary is crossed or the file reports 100 percent: from
        // 60000 adding 10000 gives 70000/65536 = 1 > 0, so it raises; from 70000 adding 1000 stays
        // at 1 and does not.
        if( ( m_zipCurrentFileBytes.Processed / ( 65536 ) > oldCount ) || 
          m_zipCurrentFileBytes.Percent == 100  )
        {
          try
          {
            m_zipEvents.OnBuildingZipByteProgression( m_sender, m_buildingZipByteProgressionArgs );
          }
          catch( Exception ex )
          {
            throw new TargetInvocationException( ex );
          }
        }

        // Copied back after both possible raises, so a value set in the start event survives even
        // if no later raise happens.
        m_userData = m_buildingZipByteProgressionArgs.UserData;    
      }
    }
    #endregion

    #region OnCopyingZipByteProgression() method
    [System.Runtime.InteropServices.ComVisible( false )]
    [Obsolete( "This should no longer be called as the zip file is now created directly in its final destination. You can override OnGatheringZipContentByteProgression to retrieve progress information during the step preceding the creation of the zip file." )]
    [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
    public void OnCopyingZipByteProgression( long increment )
    {
      // Same threshold logic as building, except handler exceptions are not wrapped and UserData
      // is assigned after the start event.
      if( m_zipEvents.WantsCopyingZipByteProgression )
      {
        if( increment == 0 && m_zipCurrentFileBytes.Processed == 0 )
          m_zipEvents.OnCopyingZipByteProgression( m_sender, m_copyingZipByteProgressionArgs );

        int oldCount = checked( (int)( m_zipCurrentFileBytes.Processed / ( 65536 ) ) );

        m_zipCurrentFileBytes.Processed += increment;
        m_zipAllFilesBytes.Processed += increment;

        m_copyingZipByteProgressionArgs.UserData = m_userData;

        if( ( m_zipCurrentFileBytes.Processed / ( 65536 ) > oldCount ) || 
          m_zipCurrentFileBytes.Percent == 100  )
          m_zipEvents.OnCopyingZipByteProgression( m_sender, m_copyingZipByteProgressionArgs );

        m_userData = m_copyingZipByteProgressionArgs.UserData;
      }
    }
    #endregion

    #region OnGatheringZipContentByteProgression() method
    [System.Runtime.InteropServices.ComVisible( false )]
    public void OnGatheringZipContentByteProgression( long increment )
    {
      if( m_zipEvents.WantsGatheringZipContentByteProgression )
      {
        m_gatheringZipContentByteProgressionArgs.UserData = m_userData;

        // Start event, block threshold and UserData handling match OnBuildingZipByteProgression.
        if( increment == 0 && m_zipCurrentFileBytes.Processed == 0 )
        {
          try
          {
            m_zipEvents.OnGatheringZipContentByteProgression( m_sender, m_gatheringZipContentByteProgressionArgs );
          }
          catch( Exception ex )
          {
            throw new TargetInvocationException( ex );
          }
        }

        int oldCount = checked( (int)( m_zipCurrentFileBytes.Processed / ( 65536 ) ) );

        m_zipCurrentFileBytes.Processed += increment;
        m_zipAllFilesBytes.Processed += increment;         

        if( ( m_zipCurrentFileBytes.Processed / ( 65536 ) > oldCount ) || 
          m_zipCurrentFileBytes.Percent == 100  )
        {
          try
          {
            m_zipEvents.OnGatheringZipContentByteProgression( m_sender, m_gatheringZipContentByteProgressionArgs );
          }
          catch( Exception ex )
          {
            throw new TargetInvocationException( ex );
          }
        }

        m_userData = m_gatheringZipContentByteProgressionArgs.UserData;    
      }
    }
    #endregion

    #region OnBuildingZipItemCompletion() method
    [System.Runtime.InteropServices.ComVisible( false )]
    public void OnBuildingZipItemCompletion()
    {
      // Raises one more item event without advancing the count, using the args as left by the last
      // item.
      if( m_zipEvents.WantsBuildingZipItemProgression )
      {
        // AllItems is the shared item counter; zero means no item event was counted, so there is
        // nothing to complete.
        if( m_buildingZipItemProgressionArgs.AllItems.Processed > 0 )
        {
          m_buildingZipItemProgressionArgs.UserData = m_userData;

          try
          {
            m_zipEvents.OnBuildingZipItemProgression( m_sender, m_buildingZipItemProgressionArgs );
          }
          catch( Exception ex )
          {
            throw new TargetInvocationException( ex );
          }

          // The args are left holding no item once the final event has been raised.
          m_buildingZipItemProgressionArgs.CurrentItem = null;
          m_buildingZipItemProgressionArgs.TargetItem = null;

          m_userData = m_buildingZipItemProgressionArgs.UserData;
        }
      }
    }
    #endregion

    #region OnReadingZipItemCompletion() method
    [System.Runtime.InteropServices.ComVisible( false )]
    public void OnReadingZipItemCompletion()
    {
      if( m_zipEvents.WantsReadingZipItemProgression )
      {
        // Same completion rule as for building: only raised when at least one reading item was
        // counted.
        if( m_readingZipItemProgressionArgs.AllItems.Processed > 0 )
        {
          m_readingZipItemProgressionArgs.UserData = m_userData;

          try
          {
            m_zipEvents.OnReadingZipItemProgression( m_sender, m_readingZipItemProgressionArgs );
          }
          catch( Exception ex )
          {
            throw new TargetInvocationException( ex );
          }

          m_readingZipItemProgressionArgs.CurrentItem = null;
          m_readingZipItemProgressionArgs.TargetItem = null;

          m_userData = m_readingZipItemProgressionArgs.UserData;
        }
      }
    }
    #endregion

    #region OnCopyingZipByteCompletion() method
    [System.Runtime.InteropServices.ComVisible( false )]
    public void OnCopyingZipByteCompletion()
    {
      // Always throws; callers must not raise this completion.
      throw new FileSystemInternalException( "The CopyingZipByteCompletion event is now obsolete and should not be raised." );
    }
    #endregion

    #region OnGatheringZipContentByteCompletion() method
    [System.Runtime.InteropServices.ComVisible( false )]
    public void OnGatheringZipContentByteCompletion()
    {
      // Sends the bytes still missing for the current file as one increment: Total 100000 and
      // Processed 90000 give 10000, bringing Processed to Total; nothing happens when Processed
      // already reaches or exceeds Total.
      if( m_zipCurrentFileBytes.Total - m_zipCurrentFileBytes.Processed > 0 )
        OnGatheringZipContentByteProgression( m_zipCurrentFileBytes.Total - m_zipCurrentFileBytes.Processed );
    }
    #endregion

    #region OnBuildingZipByteCompletion() method
    [System.Runtime.InteropServices.ComVisible( false )]
    public void OnBuildingZipByteCompletion()
    {
      // Same top-up as for gathering, routed through the building byte progression and its
      // threshold check.
      if( m_zipCurrentFileBytes.Total - m_zipCurrentFileBytes.Processed > 0 )
        OnBuildingZipByteProgression( m_zipCurrentFileBytes.Total - m_zipCurrentFileBytes.Processed );
    }
    #endregion

    #region OnDiskRequired() method
    [System.Runtime.InteropServices.ComVisible( false )]
    public void OnDiskRequired( DiskRequiredEventArgs e )
    {
      if (m_zipEvents.WantsDiskRequired)
      {
        // The caller's args are filled from the session's current and target items, which are
        // fields not set in this class.
        e.CurrentItem = m_currentItem;
        e.TargetItem = m_targetItem;
        e.UserData = m_userData;

        try
        {
          m_zipEvents.OnDiskRequired(m_sender, e);
        }
        catch (Exception ex)
        {
          throw new TargetInvocationException(ex);
        }
        
        // The handler's UserData is kept for later events, as with the other raises.
        m_userData = e.UserData; 
      }
    }
    #endregion

    #endregion
  }
}
