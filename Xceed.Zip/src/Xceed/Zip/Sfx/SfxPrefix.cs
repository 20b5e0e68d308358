/*
 * Keeps a copy of a self-extractor module in a MemoryFile and writes those bytes in front of a ZIP
 * stream. A module is read once into memory by CreatePrefixStorage, so the source file can be
 * closed or changed later without affecting the prefix. CreateSfxPrefix builds a prefix from
 * existing bytes. It first tries the more specific XceedSfxPrefix and falls back to this base
 * class when the module is not valid for it or a license is missing. Changing the module raises
 * Changed through the INotifyChanges interface.
 */
using System;
using System.IO;
using System.Runtime;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Xceed.FileSystem;

namespace Xceed.Zip.Sfx
{
  [ComVisible( false )]
  public class SfxPrefix : INotifyChanges
  {
    public SfxPrefix()
    {
      // The MemoryFile is not created here, which is why SourceModuleSize checks Exists and
      // reports 0.
      m_sourceModule = new MemoryFile();
    }

    public SfxPrefix( AbstractFile sfxModule )
    {
      SetSourceModule( sfxModule );
    }

    internal MemoryFile m_sourceModule = null;

    /// <summary>
    /// The unused int only gives this overload a different signature from the public constructor.
    /// </summary>
    internal SfxPrefix(MemoryFile storageFile, int dummy)
    {
      // This calls a virtual method from a constructor, so an override runs before the derived
      // constructor body has run.
      this.SetInternalSourceModule( storageFile );
    }

    [ComVisible( false )]
    public long SourceModuleSize
    {
      [ComVisible( false )]
      get
      {
        if( !m_sourceModule.Exists )
          return 0;

        return m_sourceModule.Size;
      }
    }

    [ComVisible( false )]
    public void SetSourceModule( AbstractFile sfxModule )
    {
      if( sfxModule == null )
        throw new ArgumentNullException( "sfxModule", "The SFX module cannot be null. To remove any ZIP file SFX, set the ZipArchive's SfxPrefix property to null." );

      // The source is opened for reading with FileShare.Read and closed as soon as its bytes are
      // copied. The -1 size copies the whole stream.
      using( Stream sfxModuleStream = sfxModule.OpenRead( FileShare.Read ) )
      {
        SetInternalSourceModule( SfxPrefix.CreatePrefixStorage( sfxModuleStream, -1 ) );
      }
    }

    protected virtual void SetInternalSourceModule( MemoryFile storageFile )
    {
      if( storageFile == null )
        throw new ArgumentNullException( "storageFile", "The storage file cannot be null." );

      m_sourceModule = storageFile;
      this.OnChanged();
    }

    protected internal virtual void WriteSfxPrefix( Stream stream )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream", "You must provide the stream to write the prefix to." );

      if( !stream.CanWrite )
        throw new ArgumentException( "The stream must be writable.", "stream" );

      StreamFile destFile = new StreamFile( stream, "stream" );
      // The whole stored module is copied into the caller's stream through a StreamFile wrapper.
      // The caller keeps ownership of the stream.
      m_sourceModule.CopyTo( destFile, true );
    }

    internal static MemoryFile CreatePrefixStorage( Stream prefixSource, long prefixSize )
    {
      if( prefixSource == null )
        throw new ArgumentNullException( "prefixSource" );

      // Valid sizes are -1, which copies up to end of stream, or any positive byte count. For
      // example, 0 and -2 are both rejected.
      if( prefixSize < -1 || prefixSize == 0 )
        Xceed.Utils.Exceptions.ExceptionHelper.ThrowArgumentOutOfRangeException( "prefixSize", prefixSize, "The module size can be -1 for up to end-of-file, or a value greater than 0." );

      MemoryFile memoryFile = new MemoryFile();
      if( !memoryFile.Exists )
        memoryFile.Create();

      using( Stream memoryStream = memoryFile.OpenWrite( true ) )
      {
        // Copying starts at the source stream's current position, so the caller must place it at
        // the start of the prefix.
        Xceed.Utils.Streams.StreamCopy.Copy( prefixSource, memoryStream, prefixSize );
      }

      return memoryFile;
    }

    internal static SfxPrefix CreateSfxPrefix( Stream prefixSource, long prefixSize )
    {
      MemoryFile prefixStorage = SfxPrefix.CreatePrefixStorage( prefixSource, prefixSize );

      // Only these two exception types lead to the plain fallback. Any other exception from
      // XceedSfxPrefix reaches the caller.
      try
      {
        XceedSfxPrefix sfxPrefix = new XceedSfxPrefix( prefixStorage, 0 );
        return sfxPrefix;
      }
      catch( InvalidSfxModuleException ) { }
      catch( LicenseException ) { }

      // The same in-memory copy is reused, so the source stream is not read a second time.
      return new SfxPrefix( prefixStorage, 0 );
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
    #endregion

    /// <summary>
    /// Protected and virtual, so derived prefixes can raise Changed for their own settings.
    /// </summary>
    protected virtual void OnChanged()
    {
      if( this.ChangedStorage != null )
        this.ChangedStorage( this, new EventArgs() );
    }
  }
}
