/*
 * Keeps one shared in-memory model per zip file object: the end header, a sorted table of item
 * handlers built from the central directory, archive settings and a pool of read streams.
 * GetZipHandler hands out one handler per file through a static table and a reference count, and
 * Refresh reloads the model whenever the file's size or write time has changed. Changes are
 * bracketed by AddRefModify and ReleaseModify. When the last reference is released while the
 * handler is dirty, Flush moves the kept entries to temporary storage, rewrites the archive,
 * possibly across parts obtained through ChangeDisk, and reloads it.
 */
using System;
using System.Collections.Specialized;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using Xceed.FileSystem;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Streams;
using Xceed.Compression;
using Xceed.Zip.Sfx;
namespace Xceed.Zip
{
  internal sealed class ZipHandler : IDisposable
  {
    /// <summary>
    /// Static table from zip file object to its handler, shared by every caller of GetZipHandler;
    /// each read or write of it goes through its SyncRoot lock.
    /// </summary>
    private static HybridDictionary mg_zipHandlerTable = new HybridDictionary();
    /// <summary>
    /// Captured by each new handler's constructor, so assigning DefaultTempFolder later leaves
    /// existing handlers with the folder they started with.
    /// </summary>
    private static AbstractFolder mg_defaultTempFolder = new DiskFolder( Path.GetTempPath() );
    /// <summary>
    /// Filled in the static constructor with every extra header kind the handler knows;
    /// mg_defaultExtraHeaders holds a subset of the same instances.
    /// </summary>
    private static ExtraHeaderList mg_availableExtraHeaders = new ExtraHeaderList();
    private static ExtraHeaderList mg_defaultExtraHeaders = new ExtraHeaderList();

    private bool m_disposed = false;
    /// <summary>
    /// Handler-level count owned by GetZipHandler and RemoveZipHandler. It starts at 1 for the
    /// caller that creates the handler and is separate from m_totalRefCount, which counts ongoing
    /// operations.
    /// </summary>
    private int m_referenceCount = 1;
    /// <summary>
    /// Counts every AddRef, AddRefModify and AddRefStream not yet released; when Release brings it
    /// to zero on a dirty handler, the archive is flushed.
    /// </summary>
    private int m_totalRefCount = 0;
    /// <summary>
    /// Nesting depth of modifications; while it is above zero, Refresh does nothing, so pending
    /// changes are not replaced by a reload.
    /// </summary>
    private int m_modifyRefCount = 0;
    private AbstractFile m_zipFile = null;
    /// <summary>
    /// Write time and size seen at the last load; DateTime.MaxValue makes the first comparison in
    /// Refresh report a change.
    /// </summary>
    private DateTime m_lastWriteTime = DateTime.MaxValue;
    private long m_lastSize = 0;
    private Dirtiness m_dirty = Dirtiness.Clean;
    private EndHeader m_endHeader = null;
    /// <summary>
    /// Keys are full names compared case-insensitively with the invariant culture, so "A.TXT" and
    /// "a.txt" share one entry; being sorted, the table also fixes the order in which entries are
    /// written.
    /// </summary>
    private SortedList m_itemHandlers = new SortedList( CaseInsensitiveComparer.DefaultInvariant );
    private string m_defaultDecryptionPassword = string.Empty;
    private string m_defaultEncryptionPassword = string.Empty;
    private EncryptionMethod m_defaultEncryptionMethod = EncryptionMethod.Compatible;
    private int m_defaultEncryptionStrength = 256;
    private CompressionMethod m_defaultCompressionMethod = CompressionMethod.Deflated;
    private CompressionLevel m_defaultCompressionLevel = CompressionLevel.Normal;
    private int m_folderCount = 0;
    private int m_fileCount = 0;
    private long m_compressedSizeTotal = 0;
    private long m_uncompressedSizeTotal = 0;
    private SfxPrefix m_sfxPrefix = null;
    private long m_splitSize = 0;
    private SplitNameFormat m_splitNameFormat = SplitNameFormat.None;
    /// <summary>
    /// Naming format of the parts that exist on disk, used to find parts to read or delete;
    /// m_splitNameFormat is the format new parts are written with, and Flush switches between the
    /// two.
    /// </summary>
    private SplitNameFormat m_activeSplitNameFormat = SplitNameFormat.None;
    private bool m_allowSpanning = false;
    private AbstractFolder m_tempFolder = null;
    /// <summary>
    /// Number of read streams lent out; the first one makes PrepareForReading fill the pool, and
    /// the last one closes every pooled stream.
    /// </summary>
    private int m_openStreams = 0;
    private bool m_preventStreams = false;
    /// <summary>
    /// Idle read streams ready for reuse by RawOpenRead; m_busyStreams holds the ones currently
    /// lent out.
    /// </summary>
    private Stack m_cachedStreams = new Stack();
    private ArrayList m_busyStreams = new ArrayList();
    /// <summary>
    /// In-memory copy of the zip file, made only when the zip file's own stream cannot seek.
    /// </summary>
    private AbstractFile m_cachedFile = null;
    private AbstractFile m_currentFile = null;
    /// <summary>
    /// uint.MaxValue means no disk is current yet; otherwise a zero-based disk or part index.
    /// </summary>
    private uint m_currentDisk = uint.MaxValue;

    /// <summary>
    /// Five extra header kinds are recognized, but new entries get only the Unicode path and
    /// file-times headers by default; both lists hold the same instances.
    /// </summary>
    static ZipHandler()
    {
      UnicodeExtraHeader unicodeHeader = new UnicodeExtraHeader();
      FileTimesExtraHeader fileTimesHeader = new FileTimesExtraHeader();
      ExtendedTimeStampExtraHeader extendedTimeStampHeader = new ExtendedTimeStampExtraHeader();
      Zip64ExtraHeader zip64Header = new Zip64ExtraHeader();
      AesExtraHeader aesHeader = new AesExtraHeader();

      mg_availableExtraHeaders.Add( unicodeHeader );
      mg_availableExtraHeaders.Add( fileTimesHeader );
      mg_availableExtraHeaders.Add( extendedTimeStampHeader );
      mg_availableExtraHeaders.Add( zip64Header );
      mg_availableExtraHeaders.Add( aesHeader );

      mg_defaultExtraHeaders.Add( unicodeHeader );
      mg_defaultExtraHeaders.Add( fileTimesHeader );
    }
    /// <summary>
    /// The setter runs inside AddRefModify and ReleaseModify, so the archive is reloaded first when
    /// nobody else is modifying it and written at once when no other reference is held. An equal
    /// comment leaves the handler clean and causes no write.
    /// </summary>
    [ComVisible( false )]
    public string ZipComment
    {
      [ComVisible( false )]
      get
      {
        CheckIfDisposed();
        return m_endHeader.ZipComment;
      }
      [ComVisible( false )]
      set
      {
        CheckIfDisposed();
        FileSystemEventsSession session = FileSystemEvents.Empty.CreateSession( this, null );

        AddRefModify( session );

        try
        {
          if( this.m_endHeader.ZipComment != value )
          {
            this.m_endHeader.ZipComment = value;
            Dirty = Dirtiness.Dirty;
          }
        }
        finally
        {
          ReleaseModify( session );
        }
      }
    }
    /// <summary>
    /// Passwords longer than 80 characters are refused; exactly 80 is accepted.
    /// </summary>
    [ComVisible( false )]
    public string DefaultDecryptionPassword
    {
      [ComVisible( false )]
      get
      {
        return m_defaultDecryptionPassword;
      }
      [ComVisible( false )]
      set
      {
        if( value.Length > 80 )
          throw new ArgumentException( "The password length is greater than 80 characters." );

        this.m_defaultDecryptionPassword = value;
      }
    }
    /// <summary>
    /// Same 80-character limit as DefaultDecryptionPassword.
    /// </summary>
    [ComVisible( false )]
    public string DefaultEncryptionPassword
    {
      [ComVisible( false )]
      get
      {
        return m_defaultEncryptionPassword;
      }
      [ComVisible( false )]
      set
      {
        if( value.Length > 80 )
          throw new ArgumentException( "The password length is greater than 80 characters." );

        this.m_defaultEncryptionPassword = value;
      }
    }
    [ComVisible( false )]
    public EncryptionMethod DefaultEncryptionMethod
    {
      [ComVisible( false )]
      get
      {
        return m_defaultEncryptionMethod;
      }
      [ComVisible( false )]
      set
      {
        // Enum.IsDefined rejects integers cast to EncryptionMethod that name no member.
        if( !Enum.IsDefined( typeof( EncryptionMethod ), value ) )
          throw new ArgumentException( "Unknown encryption method." );

        this.m_defaultEncryptionMethod = value;
      }
    }
    [ComVisible( false )]
    public int DefaultEncryptionStrength
    {
      [ComVisible( false )]
      get
      {
        return m_defaultEncryptionStrength;
      }
      [ComVisible( false )]
      set
      {
        // Only the three AES key sizes in bits are accepted; for example 160 throws and leaves the
        // previous strength in place.
        switch( value )
        {
          case 128:
          case 192:
          case 256:
            this.m_defaultEncryptionStrength = value;
            break;

          default:
            throw new ArgumentException( "Invalid encryption strength. Possible values are 128, 192 and 256." );
        }
      }
    }
    [ComVisible( false )]
    public CompressionMethod DefaultCompressionMethod
    {
      [ComVisible( false )]
      get
      {
        return m_defaultCompressionMethod;
      }
      [ComVisible( false )]
      set
      {
        // Choosing Deflated64 checks the license at once, so an unlicensed choice throws here
        // rather than when an entry is written; other methods need no check.
        if( value == CompressionMethod.Deflated64 )
          Licenser.VerifyLicense( FeatureID.Deflate64 );

        this.m_defaultCompressionMethod = value;
      }
    }
    [ComVisible( false )]
    public CompressionLevel DefaultCompressionLevel
    {
      [ComVisible( false )]
      get
      {
        return m_defaultCompressionLevel;
      }
      [ComVisible( false )]
      set
      {
        this.m_defaultCompressionLevel = value;
      }
    }
    [ComVisible( false )]
    public int FolderCount
    {
      [ComVisible( false )]
      get
      {
        CheckIfDisposed();
        return m_folderCount;
      }
    }
    [ComVisible( false )]
    public int FileCount
    {
      [ComVisible( false )]
      get
      {
        CheckIfDisposed();
        return m_fileCount;
      }
    }
    [ComVisible( false )]
    public long CompressedSizeTotal
    {
      [ComVisible( false )]
      get
      {
        CheckIfDisposed();
        return m_compressedSizeTotal;
      }
    }
    [ComVisible( false )]
    public long UncompressedSizeTotal
    {
      [ComVisible( false )]
      get
      {
        CheckIfDisposed();
        return m_uncompressedSizeTotal;
      }
    }
    /// <summary>
    /// Edits set it to Dirty, and Flush sets it back to Clean only after a successful write;
    /// Release reads it to decide whether to write.
    /// </summary>
    [ComVisible( false )]
    public Dirtiness Dirty
    {
      [ComVisible( false )]
      get
      {
        CheckIfDisposed();
        return m_dirty;
      }
      [ComVisible( false )]
      set
      {
        CheckIfDisposed();
        m_dirty = value;
      }
    }
    [ComVisible( false )]
    public SfxPrefix SfxPrefix
    {
      [ComVisible( false )]
      get
      {
        CheckIfDisposed();
        return m_sfxPrefix;
      }
      [ComVisible( false )]
      set
      {
        CheckIfDisposed();
        FileSystemEventsSession session = FileSystemEvents.Empty.CreateSession( this, null );

        AddRefModify( session );

        try
        {
          // A different prefix is unsubscribed, replaced and the new one subscribed, so later
          // changes to the new prefix object also mark the archive dirty through SfxPrefixChanged;
          // assigning the same object does nothing.
          if( this.m_sfxPrefix != value )
          {
            this.ClearSfxPrefix();
            this.SetSfxPrefix( value );
            Dirty = Dirtiness.Dirty;
          }
        }
        finally
        {
          ReleaseModify( session );
        }
      }
    }
    [ComVisible( false )]
    public long SplitSize
    {
      [ComVisible( false )]
      get
      {
        CheckIfDisposed();
        return m_splitSize;
      }
      [ComVisible( false )]
      set
      {
        // A non-zero split size needs the Spanning license, and 0 turns splitting off without a
        // check; a negative value reaches the range check only after the license check.
        if( value != 0 )
          Licenser.VerifyLicense( FeatureID.Spanning );

        CheckIfDisposed();
        if( value < 0 )
          ExceptionHelper.ThrowArgumentOutOfRangeException( "SplitSize", value, "The split size cannot be less than zero." );

        this.m_splitSize = value;
      }
    }
    [ComVisible( false )]
    public SplitNameFormat SplitNameFormat
    {
      [ComVisible( false )]
      get
      {
        CheckIfDisposed();
        return m_splitNameFormat;
      }
      [ComVisible( false )]
      set
      {
        CheckIfDisposed();
        if( !Enum.IsDefined( typeof( SplitNameFormat ), value ) )
          throw new ArgumentException( "Unknown split name format value.", "SplitNameFormat" );

        this.m_splitNameFormat = value;
      }
    }
    [ComVisible( false )]
    public bool AllowSpanning
    {
      [ComVisible( false )]
      get
      {
        CheckIfDisposed();
        return m_allowSpanning;
      }
      [ComVisible( false )]
      set
      {
        // Only enabling spanning needs the license; turning it off never checks.
        if( value )
          Licenser.VerifyLicense( FeatureID.Spanning );

        CheckIfDisposed();
        this.m_allowSpanning = value;
      }
    }
    [ComVisible( false )]
    public AbstractFile CurrentZipFile
    {
      [ComVisible( false )]
      get
      {
        CheckIfDisposed();
        return m_currentFile;
      }
    }
    [ComVisible( false )]
    public uint CurrentDiskNumber
    {
      [ComVisible( false )]
      get
      {
        CheckIfDisposed();
        return m_currentDisk;
      }
    }
    [ComVisible( false )]
    public AbstractFile LastZipFile
    {
      [ComVisible( false )]
      get
      {
        CheckIfDisposed();
        return m_zipFile;
      }
    }
    /// <summary>
    /// Zero-based number of the disk holding the end header, or uint.MaxValue before any end header
    /// has been loaded or built; ZipArchive.DiskNumber adds one to it.
    /// </summary>
    [ComVisible( false )]
    public uint LastDiskNumber
    {
      [ComVisible( false )]
      get
      {
        CheckIfDisposed();
        if( this.m_endHeader == null )
          return uint.MaxValue;

        return this.m_endHeader.DiskNumber;
      }
    }
    [ComVisible( false )]
    public static AbstractFolder DefaultTempFolder
    {
      [ComVisible( false )]
      get
      {
        return mg_defaultTempFolder;
      }
      [ComVisible( false )]
      set
      {
        if( value == null )
          throw new ArgumentNullException( "DefaultTempFolder" );

        mg_defaultTempFolder = value;
      }
    }
    [ComVisible( false )]
    public AbstractFolder TempFolder
    {
      [ComVisible( false )]
      get
      {
        CheckIfDisposed();
        return m_tempFolder;
      }
      [ComVisible( false )]
      set
      {
        CheckIfDisposed();
        if( value == null )
          throw new ArgumentNullException( "TempFolder" );

        m_tempFolder = value;
      }
    }
    [ComVisible( false )]
    public static ExtraHeaderList AvailableExtraHeaders
    {
      [ComVisible( false )]
      get
      {
        return mg_availableExtraHeaders;
      }
    }
    /// <summary>
    /// Without the ExtraHeaders license the shared static list is emptied on first access, for
    /// every handler; nothing in this class fills it again.
    /// </summary>
    [ComVisible( false )]
    public static ExtraHeaderList DefaultExtraHeaders
    {
      [ComVisible( false )]
      get
      {
        if( mg_defaultExtraHeaders.Count > 0 && !Licenser.AllowExtraHeaders )
          mg_defaultExtraHeaders.Clear();

        return mg_defaultExtraHeaders;
      }
    }
    /// <summary>
    /// Only counts; the session argument is not used here.
    /// </summary>
    [ComVisible( false )]
    public void AddRef( FileSystemEventsSession session )
    {
      CheckIfDisposed();
      this.m_totalRefCount++;
    }
    /// <summary>
    /// Reloads the archive only on the outermost modification, so nested calls keep the edits of
    /// the outer one. If the reload throws, the general reference just taken is released and the
    /// modify count is not raised, keeping the counts balanced.
    /// </summary>
    [ComVisible( false )]
    public void AddRefModify( FileSystemEventsSession session )
    {
      CheckIfDisposed();
      this.AddRef( session );
      try
      {
        if( this.m_modifyRefCount == 0 )
          this.Refresh( session );
        this.m_modifyRefCount++;
      }
      catch
      {
        this.Release( session );
        throw;
      }
    }
    /// <summary>
    /// Refused while PreventStreams holds the lock during a disk change. The first open stream
    /// makes PrepareForReading push a stream onto the pool; on failure both counters are rolled
    /// back before the exception goes on.
    /// </summary>
    [ComVisible( false )]
    public void AddRefStream( FileSystemEventsSession session )
    {
      CheckIfDisposed();
      if( m_preventStreams )
        throw new ZipIOException( "The zip file is being updated and cannot be open." );

      this.AddRef( session );
      try
      {
        this.m_openStreams++;
        if( this.m_openStreams == 1 )
          this.PrepareForReading();
      }
      catch
      {
        this.m_openStreams--;
        this.Release( session );
        throw;
      }
    }
    /// <summary>
    /// When the count reaches zero on a dirty handler, it is raised back to one during Flush, so
    /// the AddRef and Release pairs that Flush makes itself, through OpenRead or Refresh, never
    /// reach zero again and start a nested Flush. If Flush throws, the count still returns to zero
    /// and the handler stays dirty.
    /// </summary>
    [ComVisible( false )]
    public void Release( FileSystemEventsSession session )
    {
      CheckIfDisposed();
      if( this.m_totalRefCount == 0 )
        throw new System.InvalidOperationException( "Release was called once more than AddRef. Both calls should always match." );

      if( ( --this.m_totalRefCount == 0 ) && ( this.Dirty == Dirtiness.Dirty ) )
      {
        this.m_totalRefCount++;
        try
        {
          this.Flush( session );
        }
        finally
        {
          this.m_totalRefCount--;
        }
      }
    }
    /// <summary>
    /// The modify count is lowered before Release, so a Flush started by Release sees no
    /// modification in progress and its closing Refresh can reload the file.
    /// </summary>
    [ComVisible( false )]
    public void ReleaseModify( FileSystemEventsSession session )
    {
      CheckIfDisposed();
      if( this.m_modifyRefCount == 0 )
        throw new System.InvalidOperationException( "ReleaseModify was called once more than AddRefModify. Both calls should always match." );

      try
      {
        this.m_modifyRefCount--;
      }
      finally
      {
        this.Release( session );
      }
    }
    /// <summary>
    /// A returned stream moves from the busy list back onto the pool, and when the last lent stream
    /// comes back every pooled stream is closed. A null stream, as passed when opening failed, only
    /// lowers the counts.
    /// </summary>
    [ComVisible( false )]
    public void ReleaseStream( FileSystemEventsSession session, System.IO.Stream stream )
    {
      CheckIfDisposed();
      if( this.m_openStreams == 0 )
        throw new System.InvalidOperationException( "ReleaseStream was called once more than AddRefStream. Both calls should always match." );

      try
      {
        if( stream != null )
        {
          m_busyStreams.Remove( stream );
          m_cachedStreams.Push( stream );
        }

        if( --this.m_openStreams == 0 )
        {
          while( this.m_cachedStreams.Count > 0 )
          {
            ( this.m_cachedStreams.Pop() as System.IO.Stream ).Close();
          }
        }
      }
      finally
      {
        this.Release( session );
      }
    }
    /// <summary>
    /// Used around a disk change: it refuses while any stream is lent out, then closes pooled
    /// streams and deletes the in-memory copy, since both belong to the disk being left.
    /// </summary>
    [ComVisible( false )]
    public void PreventStreams()
    {
      if( m_preventStreams )
        throw new FileSystemInternalException( "An attempt was made to lock the ZipHandler when it is already locked." );

      if( m_busyStreams.Count > 0 )
        throw new ZipIOException( "An attempt was made to change disks while another file is open in the ZipArchive." );

      m_preventStreams = true;

      while( m_cachedStreams.Count > 0 )
      {
        ( m_cachedStreams.Pop() as Stream ).Close();
      }

      if( m_cachedFile != null )
      {
        if( m_cachedFile.Exists )
          m_cachedFile.Delete();

        m_cachedFile = null;
      }
    }
    /// <summary>
    /// After a change for reading, a stream is prepared on the new current file; the lock is lifted
    /// in finally, so a failed preparation does not leave streams blocked.
    /// </summary>
    [ComVisible( false )]
    public void AllowStreams( bool reading )
    {
      if( !m_preventStreams )
        throw new FileSystemInternalException( "An attempt was made to unlock the ZipHandler when it is already unlocked." );

      try
      {
        if( reading )
          PrepareForReading();
      }
      finally
      {
        m_preventStreams = false;
      }
    }
    /// <summary>
    /// Reloads the model when the file's write time or size differs from the last load. It returns
    /// early while a modification is in progress, while streams are lent out, or when the current
    /// disk of a split archive is not its last disk, where the end header sits.
    /// </summary>
    [ComVisible( false )]
    public void Refresh( FileSystemEventsSession session )
    {
      if( LastDiskNumber != uint.MaxValue && LastDiskNumber != CurrentDiskNumber )
        return;

      if( m_modifyRefCount > 0 )
        return;

      if( m_openStreams > 0 )
        return;

      // Assumed changed unless the file exists and both write time and size match; a failure while
      // checking also counts as a change.
      bool somethingChanged = true;

      try
      {
        if( m_zipFile.Exists )
        {
          m_zipFile.Refresh();
          somethingChanged = ( m_lastWriteTime != m_zipFile.LastWriteDateTime ) || ( m_lastSize != m_zipFile.Size );
        }
      }
      catch
      {
      }

      try
      {
        if( somethingChanged )
        {
          this.ResetContents();
          ZipStream stream = null;

          // An empty or missing file, or one whose read is not supported, starts a new empty
          // archive instead of failing.
          if( m_zipFile.Exists && ( m_zipFile.Size != 0 ) )
          {
            try
            {
              stream = this.OpenRead( session );
            }
            catch( FileSystemNotSupportedException )
            {
            }
          }

          // Builds an empty model: a blank end header, no current disk, and the root item, which
          // GetItemHandler creates and stores as a side effect.
          if( stream == null )
          {
            m_endHeader = new EndHeader();
            m_currentDisk = uint.MaxValue;
            char directorySeparatorChar = Path.DirectorySeparatorChar;
            ZipItemHandler root = this.GetItemHandler( directorySeparatorChar.ToString() );

            try
            {
              m_lastSize = 0;
              m_lastWriteTime = m_zipFile.LastWriteDateTime;
            }
            catch
            {
            }
          }
          else
          {
            // The end header is read first because it gives the position and count of the central
            // headers that ReadCentralDirectory walks; size and write time are recorded in between
            // for the next Refresh.
            BinaryReader reader = new BinaryReader( stream );
            try
            {
              this.ReadEndHeader( reader, stream );

              try
              {
                m_lastSize = m_zipFile.Size;
                m_lastWriteTime = m_zipFile.LastWriteDateTime;
              }
              catch
              {
              }

              this.ReadCentralDirectory( session, reader, stream );
            }
            finally
            {
              reader.Close();
            }
          }
        }
      }
      catch( FileSystemIOException ize )
      {
        throw new ZipIOException( m_zipFile, ize );
      }
      catch( IOException iE )
      {
        throw new ZipIOException( m_zipFile, iE );
      }
    }
    /// <summary>
    /// Wraps a raw pooled stream in a ZipStream; if the wrapper cannot be made, the raw stream is
    /// handed back so stream and reference counts stay balanced.
    /// </summary>
    [ComVisible( false )]
    public ZipStream OpenRead( FileSystemEventsSession session )
    {
      Stream stream = this.RawOpenRead( session );
      try
      {
        return new ZipStream( session, this, stream );
      }
      catch
      {
        this.ReleaseStream( session, stream );
        throw;
      }
    }

    /// <summary>
    /// AddRefStream runs first, so on the first open a stream is already pooled and is reused after
    /// a seek to the start. With an empty pool, a new stream opens on the in-memory copy if there
    /// is one, otherwise on the current file; it stays busy until ReleaseStream.
    /// </summary>
    [ComVisible( false )]
    public Stream RawOpenRead( FileSystemEventsSession session )
    {
      this.AddRefStream( session );
      System.IO.Stream stream = null;
      try
      {
        if( m_cachedStreams.Count == 0 )
        {
          if( m_cachedFile != null )
            stream = m_cachedFile.OpenRead( session.Events, session.UserData );
          else
            stream = CurrentZipFile.OpenRead( session.Events, session.UserData );
        }
        else
        {
          stream = m_cachedStreams.Pop() as Stream;
          stream.Seek( 0, SeekOrigin.Begin );
        }
      }
      catch
      {
        this.ReleaseStream( session, stream );
        throw;
      }

      m_busyStreams.Add( stream );
      return stream;
    }
    /// <summary>
    /// Output is split when a split size is set or the loaded archive already spans past disk 0; an
    /// archive whose current disk is 2 is rewritten as split even with SplitSize 0. The new end
    /// header is built from the previous one before the first disk is chosen.
    /// </summary>
    [ComVisible( false )]
    public ZipStream OpenWrite( FileSystemEventsSession session )
    {
      bool splitting = ( this.SplitSize > 0 ) || ( ( this.CurrentDiskNumber > 0 ) && ( this.CurrentDiskNumber != uint.MaxValue ) );

      m_endHeader = new EndHeader( m_endHeader );
      if( splitting )
        this.ChangeDisk( session as ZipEventsSession, 0, DiskRequiredReason.Updating );
      else
      {
        m_currentFile = m_zipFile;
        m_currentDisk = 0;
      }

      return new ZipStream( session, this );
    }
    /// <summary>
    /// Streams are blocked for the whole change. Continue is proposed when the parts follow a known
    /// naming format, or when an update starts while disk 0 is current; otherwise Fail is proposed,
    /// and the change fails unless a handler alters it. The event gets the disk as one-based: index
    /// 0 is disk 1.
    /// </summary>
    [ComVisible( false )]
    public void ChangeDisk( ZipEventsSession session, uint diskNumber, DiskRequiredReason reason )
    {
      this.PreventStreams();
      try
      {
        DiskRequiredAction action = DiskRequiredAction.Fail;
        if( ( m_activeSplitNameFormat != SplitNameFormat.None ) || ( ( reason == DiskRequiredReason.Updating ) && ( this.CurrentDiskNumber == 0 ) ) )
          action = DiskRequiredAction.Continue;

        DiskRequiredEventArgs e = new DiskRequiredEventArgs( reason,
          GetSplitFile( LastZipFile, LastDiskNumber, diskNumber, m_activeSplitNameFormat ),
          (int)( diskNumber + 1 ), SplitSize, action );

        // The handler may replace the file, the split size or the action. When reading, a proposed
        // file that does not exist sets Fail and raises the event again so a handler can supply
        // another file; with no session, or a handler that leaves Fail, the loop ends in
        // ZipIOException.
        while( true )
        {
          if( session != null )
            session.OnDiskRequired( e );

          if( e.Action == DiskRequiredAction.Fail )
            throw new ZipIOException( "The required disk was not inserted or the required zip file part was not provided." );

          if( e.SplitSize != m_splitSize )
            m_splitSize = e.SplitSize;

          if( ( reason == DiskRequiredReason.Reading ) && ( !e.ZipFile.Exists ) )
          {
            e.Action = DiskRequiredAction.Fail;
            continue;
          }

          m_currentFile = e.ZipFile;
          m_currentDisk = diskNumber;
          break;
        }
      }
      finally
      {
        // Streams are prepared again only after a change for reading; updating or deleting leaves
        // the pool empty.
        this.AllowStreams( reason == DiskRequiredReason.Reading );
      }
    }
    /// <summary>
    /// Split detection may replace zipFile with the last part of a split archive, and that file
    /// becomes the table key. An existing handler for the key is shared and its count raised;
    /// otherwise a new handler is stored and loaded by Refresh while the lock is held.
    /// </summary>
    [ComVisible( false )]
    public static ZipHandler GetZipHandler( FileSystemEventsSession session, AbstractFile zipFile )
    {
      if( zipFile == null )
        throw new ArgumentNullException( "zipFile" );

      SplitNameFormat format = DeduceSplitNameFormat( ref zipFile );

      Object o = zipFile;

      lock( mg_zipHandlerTable.SyncRoot )
      {
        if( mg_zipHandlerTable.Contains( o ) )
        {
          ZipHandler res = (ZipHandler)mg_zipHandlerTable[ o ];
          res.AddHandlerReference();
          return res;
        }

        ZipHandler newHandler = new ZipHandler( session, zipFile, format );
        mg_zipHandlerTable.Add( o, newHandler );
        newHandler.Refresh( session );
        return newHandler;
      }
    }
    /// <summary>
    /// Adds a reference to a handler already in the table, found by its LastZipFile.
    /// </summary>
    [ComVisible( false )]
    public static ZipHandler GetZipHandler( ZipHandler handler )
    {
      if( handler == null )
        throw new ArgumentNullException( "handler" );

      Object o = handler.LastZipFile;

      lock( mg_zipHandlerTable.SyncRoot )
      {
        if( !mg_zipHandlerTable.Contains( o ) )
          throw new FileSystemInternalException( "Missing ZipHandler in main table." );

        handler.AddHandlerReference();
        return handler;
      }
    }
    /// <summary>
    /// Moves the table entry to a new file key when Flush ends on a differently named file, after
    /// checking that the old key still maps to this same handler object.
    /// </summary>
    [ComVisible( false )]
    public static void UpdateZipHandlerKey( ZipHandler handler, AbstractFile oldZipFile, AbstractFile newZipFile )
    {
      if( handler == null )
        throw new ArgumentNullException( "handler" );

      if( oldZipFile == null )
        throw new ArgumentNullException( "oldZipFile" );

      if( newZipFile == null )
        throw new ArgumentNullException( "newZipFile" );

      Object o = oldZipFile;

      lock( mg_zipHandlerTable.SyncRoot )
      {
        if( !mg_zipHandlerTable.Contains( o ) )
          throw new FileSystemInternalException( "Missing ZipHandler in main table." );

        ZipHandler tempHandler = (ZipHandler)mg_zipHandlerTable[ o ];
        if( (Object)tempHandler != (Object)handler )
          throw new FileSystemInternalException( "Invalid ZipHandler in main table." );

        mg_zipHandlerTable.Remove( o );

        o = newZipFile;
        mg_zipHandlerTable.Add( o, handler );
      }
    }
    /// <summary>
    /// Drops one handler reference; at zero the handler leaves the table and is disposed. A handler
    /// already disposed is ignored, so a second removal does not throw.
    /// </summary>
    [ComVisible( false )]
    public static void RemoveZipHandler( ZipHandler handler )
    {
      if( handler == null )
        throw new ArgumentNullException( "handler" );

      if( handler.m_disposed )
        return;

      Object o = handler.LastZipFile;

      lock( mg_zipHandlerTable.SyncRoot )
      {
        if( !mg_zipHandlerTable.Contains( o ) )
          throw new FileSystemInternalException( "Missing ZipHandler in main table." );

        ZipHandler tempHandler = (ZipHandler)mg_zipHandlerTable[ o ];
        if( (Object)tempHandler != (Object)handler )
          throw new FileSystemInternalException( "Invalid ZipHandler in main table." );

        if( handler.ReleaseHandlerReference() )
        {
          mg_zipHandlerTable.Remove( o );
          handler.Dispose();
        }
      }
    }
    /// <summary>
    /// With a backslash separator, "\a\b.txt" and "\a\b\" both give "\a\", and "\a\" gives the root
    /// "\", because trailing separators are trimmed before and after taking the directory name and
    /// one is added back.
    /// </summary>
    [ComVisible( false )]
    public static string GetParentFullName( string fullName )
    {
      try
      {
        char[] charList = new char[] { Path.DirectorySeparatorChar };
        string trimCurrent = fullName.TrimEnd( charList );
        string trimParent = Path.GetDirectoryName( trimCurrent ).TrimEnd( charList );
        return trimParent + Path.DirectorySeparatorChar;
      }
      catch( System.IO.PathTooLongException e )
      {
        throw new FileSystemIOException( "The parent's full name is too long for item : " + fullName, null, e );
      }
    }
    /// <summary>
    /// Returns the stored handler or creates it, first creating and linking each missing ancestor
    /// down from the one-character root; for "\a\b.txt" on an empty table, handlers for "\", "\a\"
    /// and "\a\b.txt" are all made.
    /// </summary>
    [ComVisible( false )]
    public ZipItemHandler GetItemHandler( string fullName )
    {
      if( m_itemHandlers.Contains( fullName ) )
        return (ZipItemHandler)m_itemHandlers[ fullName ];

      ZipItemHandler item = new ZipItemHandler( this, fullName );
      if( fullName.Length > 1 )
      {
        ZipItemHandler parent = this.GetItemHandler( GetParentFullName( fullName ) );
        parent.AddChild( item );
      }

      m_itemHandlers.Add( fullName, item );
      return item;
    }
    /// <summary>
    /// A name held by an existing file or persistent folder makes the new item take the next
    /// incremented name, repeated until the name is free or held only by a missing item or
    /// non-persistent folder. Such a holder is replaced by the new item and removed from the table
    /// before the new item is stored under its final name.
    /// </summary>
    [ComVisible( false )]
    public void AddItemHandler( ZipItemHandler item )
    {
      string itemFullName = item.FullName;

      if( m_itemHandlers.Contains( itemFullName ) )
      {
        ZipItemHandler existing = m_itemHandlers[ itemFullName ] as ZipItemHandler;
        while( ( existing != null ) && ( existing.Exists && ( !existing.IsFolder || existing.FolderPersistent ) ) )
        {
          item.IncrementFullName();

          itemFullName = item.FullName;

          if( m_itemHandlers.Contains( itemFullName ) )
            existing = m_itemHandlers[ itemFullName ] as ZipItemHandler;
          else
            existing = null;
        }

        if( existing != null )
        {
          item.Replace( existing );
          m_itemHandlers.Remove( itemFullName );
        }
      }

      ZipItemHandler parent = this.GetItemHandler( GetParentFullName( itemFullName ) );
      parent.AddChild( item );
      m_itemHandlers.Add( itemFullName, item );
    }
    [ComVisible( false )]
    public void RemoveItemHandler( string fullName )
    {
      if( m_itemHandlers.Contains( fullName ) )
        m_itemHandlers.Remove( fullName );
    }
    [ComVisible( false )]
    public bool ItemExists( string fullName )
    {
      if( m_itemHandlers.Contains( fullName ) )
      {
        ZipItemHandler item = m_itemHandlers[ fullName ] as ZipItemHandler;
        return item.Exists;
      }

      return false;
    }
    /// <summary>
    /// Clears the pooled streams, cached copy and end header references and marks the handler
    /// disposed; every member that calls CheckIfDisposed then throws ObjectDisposedException.
    /// </summary>
    [ComVisible( false )]
    public void Dispose()
    {
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }
    ~ZipHandler()
    {
      Dispose( false );
    }
    private void Dispose( bool disposing )
    {
      if( !m_disposed )
      {
        m_cachedStreams = null;
        m_busyStreams = null;
        m_cachedFile = null;
        m_endHeader = null;
        m_disposed = true;
      }
    }
    private void CheckIfDisposed()
    {
      if( m_disposed )
        throw new System.ObjectDisposedException( "ZipHandler", "Cannot access a disposed object." );
    }
    /// <summary>
    /// Private, so handlers are made only through GetZipHandler. Both split formats start as the
    /// detected one, so reading and writing use the same part names until SplitNameFormat is set.
    /// </summary>
    private ZipHandler( FileSystemEventsSession session, AbstractFile zipFile, SplitNameFormat splitNameFormat )
    {
      if( zipFile == null )
        throw new System.ArgumentNullException( "zipFile" );

      m_zipFile = zipFile;
      m_currentFile = zipFile;

      m_tempFolder = mg_defaultTempFolder;

      m_splitNameFormat = splitNameFormat;
      m_activeSplitNameFormat = splitNameFormat;
    }
    /// <summary>
    /// Rewrites the whole archive from the model, then reloads it. Kept entries are first moved to
    /// temporary storage because the output may overwrite the file they are read from. The old last
    /// disk and naming format are saved so parts left from a longer earlier archive can be found
    /// and deleted.
    /// </summary>
    private void Flush( FileSystemEventsSession session )
    {
      CheckIfDisposed();
      if( this.Dirty != Dirtiness.Dirty )
        throw new System.InvalidOperationException( "Cannot call Flush when not dirty." );

      ZipEventsSession zipSession = session as ZipEventsSession;

      try
      {
        this.MoveFilesToKeep( session );

        uint maxDiskNumber = LastDiskNumber;
        SplitNameFormat saveFormat = m_activeSplitNameFormat;
        // New parts are named with the configured format while writing; the saved format names the
        // old parts deleted below.
        m_activeSplitNameFormat = m_splitNameFormat;
        ZipStream outStream = this.OpenWrite( session );
        BinaryWriter outWriter = new BinaryWriter( outStream );
        try
        {
          WriteSfxPrefix( outStream );
          WriteZipToStream( session, outWriter );
        }
        finally
        {
          outWriter.Close();
        }

        // With PkZip or WinZip naming, the final part is moved onto the original zip name,
        // replacing it. With the other formats the last written file becomes the handler's file
        // and table key, as split detection keys an XceedZipActiveX archive by its last part.
        if( ( SplitNameFormat == SplitNameFormat.PkZip ) || ( SplitNameFormat == SplitNameFormat.WinZip ) )
        {
          m_currentFile.MoveTo( m_zipFile, true );
          m_currentFile = m_zipFile;
        }
        else
        {
          ZipHandler.UpdateZipHandlerKey( this, m_zipFile, m_currentFile );
          m_zipFile = m_currentFile;
        }

        // An archive that had parts 0 to 4 and is rewritten as parts 0 to 2 asks for disks 3 and 4
        // with reason Deleting; failures while asking or deleting are ignored, and the configured
        // format is restored at the end.
        if( ( LastDiskNumber < maxDiskNumber ) && ( maxDiskNumber != uint.MaxValue ) )
        {
          m_activeSplitNameFormat = saveFormat;
          try
          {
            for( uint diskNumber = LastDiskNumber + 1; diskNumber <= maxDiskNumber; diskNumber++ )
            {
              ChangeDisk( zipSession, diskNumber, DiskRequiredReason.Deleting );
              try
              {
                m_currentFile.Delete();
              }
              catch
              {
              }
            }
          }
          catch
          {
          }
          finally
          {
            m_activeSplitNameFormat = m_splitNameFormat;
          }
        }
      }
      catch( FileSystemIOException ize )
      {
        throw new ZipIOException( m_zipFile, ize );
      }
      catch( IOException iE )
      {
        throw new ZipIOException( m_zipFile, iE );
      }

      // Reached only after a successful write; Refresh compares write time and size with the
      // previous load, so the written file is read back into the model.
      m_dirty = Dirtiness.Clean;
      this.Refresh( session );
    }
    /// <summary>
    /// Empties the model before a reload: item handlers, end header, current disk, in-memory copy
    /// and the prefix subscription.
    /// </summary>
    private void ResetContents()
    {
      CheckIfDisposed();
      m_itemHandlers.Clear();
      m_endHeader = null;
      m_currentDisk = uint.MaxValue;

      if( m_cachedFile != null )
      {
        if( m_cachedFile.Exists )
          m_cachedFile.Delete();

        m_cachedFile = null;
      }

      this.ClearSfxPrefix();
    }
    /// <summary>
    /// For "archive.zip" the result is WinZip when "archive.z01" exists, PkZip when
    /// "archive.zip.z01" exists, and XceedZipActiveX when "archive.z02" exists; a name without an
    /// extension of at least two characters is never treated as split.
    /// </summary>
    private static SplitNameFormat DeduceSplitNameFormat( ref AbstractFile zipFile )
    {
      string baseName = Path.GetFileNameWithoutExtension( zipFile.Name );
      string ext = Path.GetExtension( zipFile.Name );

      if( ext.Length > 1 )
      {
        AbstractFolder parentFolder = zipFile.ParentFolder;
        if( parentFolder.GetFile( baseName + ext.Substring( 0, 2 ) + "01" ).Exists )
          return SplitNameFormat.WinZip;

        if( parentFolder.GetFile( zipFile.Name + ext.Substring( 0, 2 ) + "01" ).Exists )
          return SplitNameFormat.PkZip;

        AbstractFile second = parentFolder.GetFile( baseName + ext.Substring( 0, 2 ) + "02" );
        if( second.Exists )
        {
          // A given file whose extension ends in a number, as "archive.z05" does, is kept as is.
          // Otherwise the highest-numbered "archive.z*" file becomes the result, such as
          // "archive.z07" over "archive.z02", and names whose suffix is not a number are skipped.
          bool validateFormat = true;
          try
          {
            int.Parse( ext.Substring( 2 ) );
            //If we get here, the extension is .zip### which would be suspect...
            validateFormat = false;
          }
          catch
          {
          }

          //Verify we have the last disk...
          if( validateFormat )
          {
            AbstractFile[] files = parentFolder.GetFiles( false, baseName + ext.Substring( 0, 2 ) + "*" );
            int maxDiskNumber = 2;
            AbstractFile lastDisk = second;
            foreach( AbstractFile file in files )
            {
              try
              {
                int diskNumber = int.Parse( file.Name.Substring( baseName.Length + 2 ) );
                if( diskNumber > maxDiskNumber )
                {
                  maxDiskNumber = diskNumber;
                  lastDisk = file;
                }
              }
              catch
              {
              }
            }

            //Keep the found file...the caller will use it.
            zipFile = lastDisk;
          }

          return SplitNameFormat.XceedZipActiveX;
        }
      }

      return SplitNameFormat.None;
    }
    /// <summary>
    /// Switches to the disk holding the central directory, then reads each central header in turn,
    /// adding an item handler per named entry and reporting progress. It also tracks the lowest
    /// local header position, starting from the end header's own position, to detect bytes in front
    /// of the first entry.
    /// </summary>
    private void ReadCentralDirectory( FileSystemEventsSession session, BinaryReader reader, ZipStream stream )
    {
      CheckIfDisposed();
      ZipEventsSession zipSession = session as ZipEventsSession;

      if( reader == null )
        throw new ArgumentNullException( "reader" );

      if( stream == null )
        throw new ArgumentNullException( "stream" );

      if( !stream.CanRead )
        throw new ArgumentException( "The stream must be readable.", "stream" );

      if( !stream.CanSeek )
        throw new ArgumentException( "The stream must be seekable.", "stream" );

      if( m_endHeader.CentralDiskNumber != stream.DiskNumber )
        stream.ChangeDisk( m_endHeader.CentralDiskNumber, DiskRequiredReason.Reading );

      try
      {
        uint firstHeaderDisk = m_endHeader.DiskNumber;
        long firstHeaderOffset = m_endHeader.Offset;
        char directorySeparatorChar = Path.DirectorySeparatorChar;
        ZipItemHandler itemRoot = this.GetItemHandler( directorySeparatorChar.ToString() );

        if( zipSession != null )
          zipSession.InitializeTotalItems( (long)m_endHeader.CentralHeadersTotal );

        if( m_endHeader.CentralHeadersTotal > 0 )
        {
          firstHeaderDisk = m_endHeader.CentralDiskNumber;
          firstHeaderOffset = m_endHeader.CentralDirectoryOffset;
          stream.Seek( m_endHeader.CentralDirectoryOffset, SeekOrigin.Begin );
          byte[] buf = new byte[ 4 ];
          // File entries with an empty name get generated names inside a folder named from the zip
          // file's write time, numbered from 1 in order of appearance; empty-named folder entries
          // are skipped.
          string tempNameBase = "\\noname" + this.CurrentZipFile.LastWriteDateTime.ToString( "yyyyMMddHHmmss" );
          int tempNameOffset = 1;

          for( ulong headerIndex = 0; headerIndex < m_endHeader.CentralHeadersTotal; headerIndex++ )
          {
            if( reader.Read( buf, 0, buf.Length ) != buf.Length )
              throw new InvalidZipStructureException( "Could not find a central header where one was expected in the zip file.", m_zipFile );

            if( System.BitConverter.ToInt32( buf, 0 ) != ( int )ItemHeader.CentralSignature )
              throw new InvalidZipStructureException( "Could not find a central header where one was expected in the zip file.", m_zipFile );

            ItemHeader itemHeader = new ItemHeader();
            itemHeader.ReadCentralHeader( reader );

            if( itemHeader.FileName.Length == 0 && !itemHeader.IsFolder )
            {
              itemHeader.FileName = tempNameBase + "\\noname" + tempNameOffset.ToString();
              tempNameOffset++;
            }

            if( itemHeader.FileName.Length > 0 )
            {
              // A header on an earlier disk, or earlier on the same disk, becomes the new lowest
              // position.
              if( ( firstHeaderDisk > itemHeader.LocalHeaderDisk )
                || ( ( firstHeaderDisk == itemHeader.LocalHeaderDisk ) && ( firstHeaderOffset > itemHeader.LocalHeaderOffset ) ) )
              {
                firstHeaderDisk = itemHeader.LocalHeaderDisk;
                firstHeaderOffset = itemHeader.LocalHeaderOffset;
              }

              ZipItemHandler itemHandler = new ZipItemHandler( this, itemHeader );
              this.AddItemHandler( itemHandler );
            }

            if( zipSession != null )
              zipSession.OnReadingZipItemProgression( m_zipFile );
          }
        }

        if( zipSession != null )
          zipSession.OnReadingZipItemCompletion();

        // On a single-disk archive, bytes before the first local header form a self-extracting
        // prefix. Offset 4 on disk 0 is the marker WriteZipToStream writes for split or spanned
        // output, not a prefix; a first header at offset 2048 instead leads to CreateSfxPrefix on
        // the stream start with that offset.
        if( ( firstHeaderDisk > 0 ) || ( firstHeaderOffset > 0 ) )
        {
          if( ( firstHeaderDisk != 0 ) || ( firstHeaderOffset != 4 ) )
            if( m_endHeader.DiskNumber <= 0 )
            {
              stream.Seek( 0, SeekOrigin.Begin );
              SfxPrefix prefix = SfxPrefix.CreateSfxPrefix( stream, firstHeaderOffset );
              if( prefix == null )
                throw new FileSystemInternalException( "Default prefix could not be created." );

              SetSfxPrefix( prefix );
            }
        }
      }
      catch( FileSystemIOException ize )
      {
        throw new ZipIOException( m_zipFile, ize );
      }
      catch( IOException iE )
      {
        throw new ZipIOException( m_zipFile, iE );
      }
    }
    /// <summary>
    /// Searches backward from the end of the current stream for the end header signature and reads
    /// the end header through the reader; the current disk becomes the one it names. A Zip64
    /// archive also needs the Zip64 license, then its locator and Zip64 end header are read,
    /// changing disk if needed and checking the signature.
    /// </summary>
    private void ReadEndHeader( BinaryReader reader, ZipStream stream )
    {
      CheckIfDisposed();

      if( reader == null )
        throw new ArgumentNullException( "reader" );

      if( stream == null )
        throw new ArgumentNullException( "stream" );

      if( !stream.CanRead )
        throw new ArgumentException( "The stream must be readable.", "stream" );

      if( !stream.CanSeek )
        throw new ArgumentException( "The stream must be seekable.", "stream" );

      try
      {
        stream.Seek( 0, SeekOrigin.End );

        StreamSearcher searcher = new StreamSearcher( stream );

        if( !searcher.ReverseFind( EndHeader.Signature ) )
          throw new InvalidZipStructureException( "The zip end header signature could not be found in the zip file.", m_zipFile );

        m_endHeader = new EndHeader( reader );
        m_currentDisk = m_endHeader.DiskNumber;

        if( m_endHeader.Zip64Format )
        {
          Licenser.VerifyLicense( FeatureID.Zip64 );

          if( searcher.ReverseFind( EndHeader.Zip64LocatorSignature, true ) )
          {
            m_endHeader.ReadZip64EndLocator( reader );

            if( m_endHeader.Zip64Format )
            {
              if( m_endHeader.DiskNumber != m_endHeader.Zip64EndHeaderDiskNumber )
                stream.ChangeDisk( m_endHeader.Zip64EndHeaderDiskNumber, DiskRequiredReason.Reading );

              stream.Seek( m_endHeader.Zip64EndHeaderOffset, SeekOrigin.Begin );

              byte[] buf = reader.ReadBytes( 4 );
              if( buf.Length != 4 )
                throw new InvalidZipStructureException( "Could not find a Zip64 End Header where one was expected.", m_zipFile );

              if( System.BitConverter.ToInt32( buf, 0 ) != ( int )EndHeader.Zip64Signature )
                throw new InvalidZipStructureException( "Could not find a Zip64 End Header where one was expected.", m_zipFile );

              m_endHeader.ReadZip64EndHeader( reader );
            }
          }
        }
      }
      catch( FileSystemIOException ize )
      {
        throw new ZipIOException( m_zipFile, ize );
      }
      catch( IOException iE )
      {
        throw new ZipIOException( m_zipFile, iE );
      }
    }
    /// <summary>
    /// Folders are skipped since they hold no data. The byte total is computed only when someone
    /// listens to gathering progress, and the loop is bracketed as a sub-operation of the events.
    /// </summary>
    private void MoveFilesToKeep( FileSystemEventsSession session )
    {
      ZipEventsSession zipEvents = session as ZipEventsSession;

      if( ( zipEvents != null ) && zipEvents.Events.WantsGatheringZipContentByteProgression )
        zipEvents.InitializeTotalBytes( this.CountBytesToKeep() );

      session.Events.BeginSubOperation();
      try
      {
        foreach( ZipItemHandler item in m_itemHandlers.Values )
        {
          if( item.Exists && !item.IsFolder )
            item.MoveFromZipToTemp( session );
        }
      }
      finally
      {
        session.Events.EndSubOperation();
      }
    }
    /// <summary>
    /// Sums compressed sizes of existing files; files of 100 and 250 compressed bytes give 350.
    /// </summary>
    private long CountBytesToKeep()
    {
      long res = 0;

      foreach( ZipItemHandler item in m_itemHandlers.Values )
      {
        if( item.Exists && !item.IsFolder )
          res += item.CompressedSize;
      }

      return res;
    }
    /// <summary>
    /// Writes entries, central directory and end records in that order; the folder, file and size
    /// totals are reset to zero here before writing.
    /// </summary>
    private void WriteZipToStream( FileSystemEventsSession session, BinaryWriter writer )
    {
      CheckIfDisposed();

      if( writer == null )
        throw new ArgumentNullException( "writer" );

      m_folderCount = 0;
      m_fileCount = 0;
      m_compressedSizeTotal = 0;
      m_uncompressedSizeTotal = 0;

      ZipEventsSession zipSession = session as ZipEventsSession;

      try
      {
        if( zipSession != null )
        {
          long totalItems = 0;
          long totalBytes = 0;
          this.CalculateTotals( ref totalItems, ref totalBytes );
          zipSession.InitializeTotalItems( totalItems );
          zipSession.InitializeTotalBytes( totalBytes );
        }

        // Split or spanned output starts with a 4-byte signature, which is why
        // ReadCentralDirectory treats a first header at offset 4 as having no prefix.
        if( this.AllowSpanning || this.SplitSize > 0 )
          writer.Write( ItemHeader.DescriptorSignature );

        this.WriteLocalHeaders( session, writer );
        if( zipSession != null )
          zipSession.OnBuildingZipItemCompletion();

        // Central directory position, size and counts are zeroed, and the end header is then
        // passed to every WriteCentralHeader call.
        m_endHeader.CentralDirectoryOffset = 0;
        m_endHeader.CentralDirectorySize = 0;
        m_endHeader.CentralDiskNumber = 0;
        m_endHeader.CentralHeadersCurrentDisk = 0;
        m_endHeader.CentralHeadersTotal = 0;
        this.WriteCentralDirectory( writer );

        ZipStream stream = writer.BaseStream as ZipStream;
        m_endHeader.DiskNumber = this.CurrentDiskNumber;

        // The Zip64 end header goes where the central directory ended. If writing it moved output
        // to another disk, it is written again at offset 0 of that disk with the per-disk count
        // reset, and must end where the first write ended, or an exception is thrown.
        if( m_endHeader.Zip64Format )
        {
          Licenser.VerifyLicense( FeatureID.Zip64 );

          m_endHeader.Zip64EndHeaderDiskNumber = this.CurrentDiskNumber;
          m_endHeader.Zip64EndHeaderOffset = stream.Position;
          m_endHeader.WriteZip64EndHeader( stream );

          if( m_endHeader.Zip64EndHeaderDiskNumber != this.CurrentDiskNumber )
          {
            m_endHeader.Zip64EndHeaderDiskNumber = this.CurrentDiskNumber;
            m_endHeader.CentralHeadersCurrentDisk = 0;
            m_endHeader.Zip64EndHeaderOffset = 0;
            long position = writer.BaseStream.Position;
            writer.Seek( 0, SeekOrigin.Begin );
            m_endHeader.WriteZip64EndHeader( stream );

            if( ( m_endHeader.Zip64EndHeaderDiskNumber != this.CurrentDiskNumber )
                || ( stream.Position != position ) )
              throw new FileSystemInternalException( "The Zip64 ending header spanned on the last disk and could not be rewritten to the same position." );
          }
        }

        // Same rule for the end header: if writing it crossed onto a new disk, it is rewritten
        // from offset 0 of that disk and must end on the same disk and position as the first
        // attempt.
        m_endHeader.DiskNumber = this.CurrentDiskNumber;
        m_endHeader.Offset = stream.Position;
        m_endHeader.WriteToStream( stream );
        if( m_endHeader.DiskNumber != this.CurrentDiskNumber )
        {
          m_endHeader.DiskNumber = this.CurrentDiskNumber;
          m_endHeader.CentralHeadersCurrentDisk = 0;
          m_endHeader.Offset = 0;
          long position = stream.Position;
          writer.Seek( 0, SeekOrigin.Begin );
          m_endHeader.WriteToStream( stream );

          if( ( m_endHeader.DiskNumber != this.CurrentDiskNumber )
              || ( stream.Position != position ) )
            throw new FileSystemInternalException( "The ending header spanned on the last disk and could not be rewritten to the same position." );
        }
      }
      catch( FileSystemIOException ize )
      {
        throw new ZipIOException( m_zipFile, ize );
      }
      catch( IOException iE )
      {
        throw new ZipIOException( m_zipFile, iE );
      }
    }
    /// <summary>
    /// Counts existing files and persistent folders with their compressed sizes, the same items
    /// that WriteLocalHeaders and WriteCentralDirectory write.
    /// </summary>
    private void CalculateTotals( ref long totalItems, ref long totalBytes )
    {
      foreach( ZipItemHandler item in m_itemHandlers.Values )
      {
        if( item.Exists )
          if( !item.IsFolder || item.FolderPersistent )
          {
            totalItems++;
            totalBytes += item.CompressedSize;
          }
      }
    }
    /// <summary>
    /// Items are written in table order, that is case-insensitive name order, and progress is
    /// reported before each entry.
    /// </summary>
    private void WriteLocalHeaders( FileSystemEventsSession session, BinaryWriter writer )
    {
      if( writer == null )
        throw new ArgumentNullException( "writer" );

      ZipEventsSession zipSession = session as ZipEventsSession;

      foreach( ZipItemHandler item in m_itemHandlers.Values )
      {
        if( ( item != null ) && item.Exists )
          if( !item.IsFolder || item.FolderPersistent )
          {
            if( zipSession != null )
              zipSession.OnBuildingZipItemProgression( m_zipFile );

            item.WriteLocalHeader( session, writer.BaseStream as ZipStream );
          }
      }
    }
    private void WriteCentralDirectory( BinaryWriter writer )
    {
      if( writer == null )
        throw new ArgumentNullException( "writer" );

      foreach( ZipItemHandler item in m_itemHandlers.Values )
      {
        if( item != null )
          if( item.Exists )
            if( !item.IsFolder || item.FolderPersistent )
              item.WriteCentralHeader( writer.BaseStream as ZipStream, m_endHeader );
      }
    }
    /// <summary>
    /// Nothing is written when there is no prefix; AllowBreak is cleared while the prefix is
    /// written and restored even if writing fails.
    /// </summary>
    private void WriteSfxPrefix( ZipStream stream )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      if( !stream.CanWrite )
        throw new ArgumentException( "The stream must be writable.", "stream" );

      if( m_sfxPrefix == null )
        return;

      stream.AllowBreak = false;

      try
      {
        m_sfxPrefix.WriteSfxPrefix( stream );
      }
      finally
      {
        stream.AllowBreak = true;
      }
    }
    /// <summary>
    /// Unsubscribes from the old prefix so its later changes no longer mark this archive dirty.
    /// </summary>
    private void ClearSfxPrefix()
    {
      INotifyChanges notifier = m_sfxPrefix;
      if( notifier != null )
        notifier.Changed -= new ChangedEventHandler( SfxPrefixChanged );

      m_sfxPrefix = null;
    }
    private void SetSfxPrefix( SfxPrefix prefix )
    {
      INotifyChanges notifier = prefix;
      if( notifier != null )
        notifier.Changed += new ChangedEventHandler( SfxPrefixChanged );

      m_sfxPrefix = prefix;
    }
    /// <summary>
    /// Marking dirty inside a modify bracket means ReleaseModify writes the archive at once when no
    /// other reference is held; inside BeginUpdate and EndUpdate the write waits for the outermost
    /// release.
    /// </summary>
    private void SfxPrefixChanged( object sender, System.EventArgs e )
    {
      FileSystemEventsSession session = FileSystemEvents.Empty.CreateSession( this, null );

      AddRefModify( session );
      try
      {
        this.Dirty = Dirtiness.Dirty;
      }
      finally
      {
        this.ReleaseModify( session );
      }
    }
    /// <summary>
    /// Part numbers are made one-based. For "archive.zip" with parts 0 to 2, WinZip names part 0
    /// "archive.z01" and PkZip "archive.zip.z01", while the last part keeps "archive.zip";
    /// XceedZipActiveX names part 0 "archive.zip" and part 1 "archive.z02". PkZip parts above 99
    /// become "archive.zip.100". With no end header, uint.MaxValue plus one wraps to 0 unchecked,
    /// so no part is taken as last.
    /// </summary>
    private AbstractFile GetSplitFile( AbstractFile zipFile, uint lastDiskNumber, uint currentDiskNumber, SplitNameFormat splitNameFormat )
    {
      if( splitNameFormat == SplitNameFormat.None )
        return zipFile;

      string splitFileName = Path.GetFileNameWithoutExtension( zipFile.Name );
      string ext = Path.GetExtension( zipFile.Name );
      if( ext == null || ext.Length < 2 )
        ext = ".zip";

      currentDiskNumber++;
      lastDiskNumber++;

      if( ( currentDiskNumber == 1 ) && ( splitNameFormat == SplitNameFormat.XceedZipActiveX ) )
      {
        splitFileName += ".zip";
      }
      else
      {
        if( ( lastDiskNumber != 0 ) && ( currentDiskNumber == lastDiskNumber ) )
          if( ( splitNameFormat == SplitNameFormat.PkZip ) || ( splitNameFormat == SplitNameFormat.WinZip ) )
            return zipFile;

        if( splitNameFormat == SplitNameFormat.PkZip )
          if( currentDiskNumber > 99 )
            splitFileName = splitFileName + ext + '.' + currentDiskNumber.ToString( "D2" );
          else
            splitFileName = splitFileName + ext + ext.Substring( 0, 2 ) + currentDiskNumber.ToString( "D2" );
        else
          splitFileName = splitFileName + ext.Substring( 0, 2 ) + currentDiskNumber.ToString( "D2" );
      }

      return zipFile.ParentFolder.GetFile( splitFileName );
    }
    /// <summary>
    /// Counts handler owners; RemoveZipHandler disposes the handler when ReleaseHandlerReference
    /// brings it to zero, and releasing at zero throws.
    /// </summary>
    private void AddHandlerReference()
    {
      m_referenceCount++;
    }
    private bool ReleaseHandlerReference()
    {
      if( m_referenceCount == 0 )
        throw new FileSystemInternalException( "Invalid ZipHandler reference count." );

      return ( --m_referenceCount == 0 );
    }
    /// <summary>
    /// Pushes one read stream onto the pool. A seekable stream over the current file is pooled
    /// directly, returning before the finally that would close it; one that cannot seek is copied
    /// into an in-memory file, which later calls reuse, and the source is closed. On a failed copy
    /// the partial copy is deleted and the error rethrown.
    /// </summary>
    private void PrepareForReading()
    {
      if( m_cachedFile == null )
      {
        Stream zipFileStream = this.CurrentZipFile.OpenRead();
        if( zipFileStream.CanSeek )
        {
          m_cachedStreams.Push( zipFileStream );
          return;
        }

        try
        {
          Stream cacheFileStream = null;
          try
          {
            m_cachedFile = new MemoryFile();
            m_cachedFile.Create();
            cacheFileStream = m_cachedFile.OpenWrite( true );

            if( !cacheFileStream.CanSeek )
              throw new FileSystemNotSupportedException( "Files created in the TempFolder must provide seekable streams.", this.TempFolder );

            StreamCopy.Copy( zipFileStream, cacheFileStream, -1 );
            cacheFileStream.Close();

            cacheFileStream = m_cachedFile.OpenRead();
            m_cachedStreams.Push( cacheFileStream );
          }
          catch
          {
            if( cacheFileStream != null )
              cacheFileStream.Close();

            if( m_cachedFile != null )
            {
              if( m_cachedFile.Exists )
                m_cachedFile.Delete();

              m_cachedFile = null;
            }

            throw;
          }
        }
        finally
        {
          zipFileStream.Close();
        }
      }
      else
      {
        Stream stream = m_cachedFile.OpenRead();
        m_cachedStreams.Push( stream );
      }
    }
  }
}
