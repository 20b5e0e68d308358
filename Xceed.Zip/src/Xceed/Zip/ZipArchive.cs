/*
 * The root folder of a zip file, which also carries the archive's settings: the default
 * compression and encryption of new entries, the temporary folder, splitting and the
 * self-extracting prefix. BeginUpdate and EndUpdate batch the changes, so the zip file is written
 * once, at the last EndUpdate.
 */
using System;
using System.Runtime.InteropServices;
using Xceed.Compression;
using Xceed.FileSystem;
using Xceed.Zip.Sfx;

namespace Xceed.Zip
{
  [ComVisible( false )]
  public class ZipArchive : ZippedFolder, IBatchUpdateable
  {
    /// <summary>
    /// Loads the archive with the empty event set and no user data.
    /// </summary>
    public ZipArchive( AbstractFile zipFile )
      : this( FileSystemEvents.Empty, null, zipFile )
    {
    }

    /// <summary>
    /// The handler comes from ZipHandler.GetZipHandler, so archives built on the same file object
    /// share one handler and with it the contents, pending changes and every setting below.
    /// </summary>
    public ZipArchive( FileSystemEvents events, object userData, AbstractFile zipFile )
      : base( ZipHandler.GetZipHandler( CreateSession( events, userData, zipFile ), zipFile ), Separator )
    {
    }

    internal ZipArchive( ZipHandler zipHandler )
      : base( zipHandler, Separator )
    {
    }

    /// <summary>
    /// A null events object is refused before a session is made.
    /// </summary>
    private static FileSystemEventsSession CreateSession( FileSystemEvents events, object userData, AbstractFile zipFile )
    {
      if( events == null )
        throw new ArgumentNullException( "events" );

      return events.CreateSession( zipFile, userData );
    }

    /// <summary>
    /// Each setting forwards to the shared ZipHandler, where validation and license checks take
    /// place.
    /// </summary>
    public CompressionMethod DefaultCompressionMethod
    {
      get { return this.ZipHandler.DefaultCompressionMethod; }
      set { this.ZipHandler.DefaultCompressionMethod = value; }
    }

    public CompressionLevel DefaultCompressionLevel
    {
      get { return this.ZipHandler.DefaultCompressionLevel; }
      set { this.ZipHandler.DefaultCompressionLevel = value; }
    }

    public string DefaultEncryptionPassword
    {
      get { return this.ZipHandler.DefaultEncryptionPassword; }
      set { this.ZipHandler.DefaultEncryptionPassword = value; }
    }

    public EncryptionMethod DefaultEncryptionMethod
    {
      get { return this.ZipHandler.DefaultEncryptionMethod; }
      set { this.ZipHandler.DefaultEncryptionMethod = value; }
    }

    public int DefaultEncryptionStrength
    {
      get { return this.ZipHandler.DefaultEncryptionStrength; }
      set { this.ZipHandler.DefaultEncryptionStrength = value; }
    }

    public string DefaultDecryptionPassword
    {
      get { return this.ZipHandler.DefaultDecryptionPassword; }
      set { this.ZipHandler.DefaultDecryptionPassword = value; }
    }

    public AbstractFolder TempFolder
    {
      get { return this.ZipHandler.TempFolder; }
      set { this.ZipHandler.TempFolder = value; }
    }

    public long SplitSize
    {
      get { return this.ZipHandler.SplitSize; }
      set { this.ZipHandler.SplitSize = value; }
    }

    public SplitNameFormat SplitNameFormat
    {
      get { return this.ZipHandler.SplitNameFormat; }
      set { this.ZipHandler.SplitNameFormat = value; }
    }

    public bool AllowSpanning
    {
      get { return this.ZipHandler.AllowSpanning; }
      set { this.ZipHandler.AllowSpanning = value; }
    }

    public SfxPrefix SfxPrefix
    {
      get { return this.ZipHandler.SfxPrefix; }
      set { this.ZipHandler.SfxPrefix = value; }
    }

    /// <summary>
    /// The number of disks or split parts of the zip file; 0 while it has none.
    /// </summary>
    public int DiskNumber
    {
      // LastDiskNumber is zero-based with uint.MaxValue for none; an end header on disk index 2
      // gives 3.
      get { return ( this.ZipHandler.LastDiskNumber == uint.MaxValue ) ? 0 : ( int )this.ZipHandler.LastDiskNumber + 1; }
    }

    public void BeginUpdate()
    {
      this.BeginUpdate( FileSystemEvents.Empty, null );
    }

    /// <summary>
    /// Opens a modification batch; only the outermost one reloads the archive from the file, so
    /// changes made inside the batch are kept.
    /// </summary>
    public void BeginUpdate( FileSystemEvents events, object userData )
    {
      this.ZipHandler.AddRefModify( CreateSession( events, userData, this.ZipHandler.LastZipFile ) );
    }

    public void EndUpdate()
    {
      this.EndUpdate( FileSystemEvents.Empty, null );
    }

    /// <summary>
    /// Closes a batch. When this releases the last outstanding reference while changes are pending,
    /// the archive is written once, here; a session is made for each call against the current zip
    /// file.
    /// </summary>
    public void EndUpdate( FileSystemEvents events, object userData )
    {
      this.ZipHandler.ReleaseModify( CreateSession( events, userData, this.ZipHandler.LastZipFile ) );
    }
  }
}
