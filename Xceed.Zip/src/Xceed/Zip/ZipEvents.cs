/*
 * The events of zip operations: on top of the file-system events, the progress of reading the
 * central directory, of gathering the kept entries, of building the new zip file, and the request
 * for another disk or split part. Sessions created from it are ZipEventsSession objects.
 */
using System;
using System.Runtime.InteropServices;
using Xceed.FileSystem;

namespace Xceed.Zip
{
  [ComVisible( false )]
  public class DiskRequiredEventArgs : FileSystemEventArgs
  {
    /// <summary>
    /// Reason and DiskNumber are fixed, while a handler may change ZipFile, SplitSize and Action,
    /// which ZipHandler.ChangeDisk reads back after raising the event; the disk number it passes is
    /// one-based.
    /// </summary>
    public DiskRequiredEventArgs( DiskRequiredReason reason, AbstractFile zipFile, int diskNumber, long splitSize, DiskRequiredAction action )
    {
      m_reason = reason;
      m_zipFile = zipFile;
      m_diskNumber = diskNumber;
      m_splitSize = splitSize;
      m_action = action;
    }

    public DiskRequiredReason Reason { get { return m_reason; } }
    public int DiskNumber { get { return m_diskNumber; } }
    public AbstractFile ZipFile { get { return m_zipFile; } set { m_zipFile = value; } }
    public long SplitSize { get { return m_splitSize; } set { m_splitSize = value; } }
    public DiskRequiredAction Action { get { return m_action; } set { m_action = value; } }

    private DiskRequiredReason m_reason;
    private AbstractFile m_zipFile;
    private int m_diskNumber;
    private long m_splitSize;
    private DiskRequiredAction m_action;
  }

  [ComVisible( false )]
  public class ZipEvents : FileSystemEvents
  {
    public event ReadingZipItemProgressionEventHandler ReadingZipItemProgression;
    public event BuildingZipItemProgressionEventHandler BuildingZipItemProgression;
    public event BuildingZipByteProgressionEventHandler BuildingZipByteProgression;
    public event CopyingZipByteProgressionEventHandler CopyingZipByteProgression;
    public event GatheringZipContentByteProgressionEventHandler GatheringZipContentByteProgression;
    public event DiskRequiredEventHandler DiskRequired;

    /// <summary>
    /// ZipHandler casts its session to ZipEventsSession and skips zip-specific events when the cast
    /// gives null, as it does for sessions of plain FileSystemEvents.
    /// </summary>
    public override FileSystemEventsSession CreateSession( object sender, object userData )
    {
      return new ZipEventsSession( this, sender, userData );
    }

    /// <summary>
    /// Tell callers whether anyone subscribed so costly work can be skipped; ZipHandler counts the
    /// bytes to keep only when WantsGatheringZipContentByteProgression is true. Derived classes may
    /// override them.
    /// </summary>
    protected internal virtual bool WantsReadingZipItemProgression { get { return ReadingZipItemProgression != null; } }
    protected internal virtual bool WantsBuildingZipItemProgression { get { return BuildingZipItemProgression != null; } }
    protected internal virtual bool WantsBuildingZipByteProgression { get { return BuildingZipByteProgression != null; } }
    protected internal virtual bool WantsCopyingZipByteProgression { get { return CopyingZipByteProgression != null; } }
    protected internal virtual bool WantsGatheringZipContentByteProgression { get { return GatheringZipContentByteProgression != null; } }
    protected internal virtual bool WantsDiskRequired { get { return DiskRequired != null; } }

    /// <summary>
    /// Each raiser validates its arguments through ValidateParams before invoking subscribers; the
    /// null-conditional invoke reads the delegate once, so having no subscriber is not an error.
    /// </summary>
    protected internal virtual void OnReadingZipItemProgression( object sender, ItemProgressionEventArgs e )
    {
      this.ValidateParams( sender, e );
      ReadingZipItemProgression?.Invoke( sender, e );
    }

    protected internal virtual void OnBuildingZipItemProgression( object sender, ItemProgressionEventArgs e )
    {
      this.ValidateParams( sender, e );
      BuildingZipItemProgression?.Invoke( sender, e );
    }

    protected internal virtual void OnBuildingZipByteProgression( object sender, ByteProgressionEventArgs e )
    {
      this.ValidateParams( sender, e );
      BuildingZipByteProgression?.Invoke( sender, e );
    }

    protected internal virtual void OnCopyingZipByteProgression( object sender, ByteProgressionEventArgs e )
    {
      this.ValidateParams( sender, e );
      CopyingZipByteProgression?.Invoke( sender, e );
    }

    protected internal virtual void OnGatheringZipContentByteProgression( object sender, ByteProgressionEventArgs e )
    {
      this.ValidateParams( sender, e );
      GatheringZipContentByteProgression?.Invoke( sender, e );
    }

    /// <summary>
    /// Subscribers may change ZipFile, SplitSize and Action; with no subscriber they stay as
    /// proposed.
    /// </summary>
    protected internal virtual void OnDiskRequired( object sender, DiskRequiredEventArgs e )
    {
      this.ValidateParams( sender, e );
      DiskRequired?.Invoke( sender, e );
    }
  }
}
