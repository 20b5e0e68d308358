/*
 * A file inside a zip file, kept as the ZipHandler of the zip file and the file's full name in it.
 * Reading decrypts, decompresses and checks the CRC-32 of the entry; writing compresses with the
 * archive's default method and level into a temporary file, which becomes the entry's data when
 * the zip file is rewritten.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Xceed.Compression;
using Xceed.FileSystem;

namespace Xceed.Zip
{
  /// <summary>
  /// Holds no entry data itself. Each property looks up the handler's item for m_fullName on every
  /// access, so a rename or refresh on the handler is seen at once.
  /// </summary>
  [ComVisible( false )]
  public class ZippedFile : AbstractFile
  {
    /// <summary>
    /// Gets the handler for zipFile through a session with no events, then turns fileName into a
    /// full name inside the zip.
    /// </summary>
    public ZippedFile( AbstractFile zipFile, string fileName )
      : this( ZipHandler.GetZipHandler( FileSystemEvents.Empty.CreateSession( zipFile, null ), zipFile ), FullNameOf( fileName ) )
    {
    }

    /// <summary>
    /// Takes a full name that already starts with the separator, as folders pass it; nothing is
    /// checked here.
    /// </summary>
    internal ZippedFile( ZipHandler zipHandler, string fullName )
    {
      m_zipHandler = zipHandler;
      m_fullName = fullName;
    }

    /// <summary>
    /// On Windows, "a/b.txt" becomes "a\b.txt", and the leading separators are trimmed and replaced
    /// by exactly one, giving "\a\b.txt". "/x" gives "\x". An empty name gives "\", the root's
    /// name, and null throws.
    /// </summary>
    private static string FullNameOf( string fileName )
    {
      if( fileName == null )
        throw new ArgumentNullException( "fileName" );

      return ZippedFolder.Separator + fileName.Replace( Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar ).TrimStart( Path.DirectorySeparatorChar );
    }

    /// <summary>
    /// The item may not exist; use ExistingItem where entry data is needed.
    /// </summary>
    private ZipItemHandler Item
    {
      get { return m_zipHandler.GetItemHandler( m_fullName ); }
    }

    /// <summary>
    /// Goes through Exists, which refreshes the handler first, and throws ItemDoesNotExistException
    /// when there is no such entry.
    /// </summary>
    private ZipItemHandler ExistingItem
    {
      get
      {
        if( !this.Exists )
          throw new ItemDoesNotExistException( this );

        return this.Item;
      }
    }

    [ComVisible( false )]
    public long CompressedSize { get { return this.ExistingItem.CompressedSize; } }

    [ComVisible( false )]
    public int Crc32 { get { return ( int )this.ExistingItem.Crc32; } }

    [ComVisible( false )]
    public CompressionMethod CompressionMethod { get { return this.ExistingItem.CompressionMethod; } }

    [ComVisible( false )]
    public bool Encrypted { get { return this.ExistingItem.Encrypted; } }

    [ComVisible( false )]
    public EncryptionMethod EncryptionMethod { get { return this.ExistingItem.EncryptionMethod; } }

    [ComVisible( false )]
    public int EncryptionStrength { get { return this.ExistingItem.EncryptionStrength; } }

    [ComVisible( false )]
    public string Comment
    {
      get { return this.ExistingItem.FileComment; }
      set { this.ExistingItem.FileComment = value; }
    }

    protected override string DoName
    {
      get { return Path.GetFileName( m_fullName ); }
      // Keeps the parent path and replaces the last part: "\a\" + "c.txt" gives "\a\c.txt". The
      // item is renamed before m_fullName changes, because Item still looks it up by the old name.
      set
      {
        string newName = ZipHandler.GetParentFullName( m_fullName ) + value;
        this.Item.FullName = newName;
        m_fullName = newName;
      }
    }

    protected override string DoFullName
    {
      get { return m_fullName; }
    }

    protected override FileAttributes DoAttributes
    {
      get { return this.Item.FileAttributes; }
      // Directory is always cleared, so a file entry is never stored with the folder flag.
      set { this.Item.FileAttributes = value & ~FileAttributes.Directory; }
    }

    protected override DateTime DoCreationDateTime
    {
      get { return this.Item.CreationDateTime; }
      set { this.Item.CreationDateTime = value; }
    }

    protected override DateTime DoLastWriteDateTime
    {
      get { return this.Item.LastModifiedDateTime; }
      set { this.Item.LastModifiedDateTime = value; }
    }

    protected override DateTime DoLastAccessDateTime
    {
      get { return this.Item.LastAccessDateTime; }
      set { this.Item.LastAccessDateTime = value; }
    }

    protected override AbstractFolder DoParentFolder
    {
      get { return ZippedFolder.GetFolder( m_zipHandler, ZipHandler.GetParentFullName( m_fullName ) ); }
    }

    protected override AbstractFolder DoRootFolder
    {
      // A new ZipArchive on the same handler is returned on each call.
      get { return new ZipArchive( m_zipHandler ); }
    }

    protected override bool DoExists
    {
      // Refreshes the handler from the zip file before each check, so changes made outside are
      // seen. Every ExistingItem read pays this cost.
      get
      {
        m_zipHandler.Refresh( FileSystemEvents.Empty.CreateSession( this, null ) );
        return m_zipHandler.ItemExists( m_fullName );
      }
    }

    protected override long DoSize
    {
      get { return this.ExistingItem.UncompressedSize; }
    }

    protected override void DoRefresh( FileSystemEventsSession session )
    {
      m_zipHandler.Refresh( session );
    }

    /// <summary>
    /// The existence check and Create run under one modify reference. Releasing it rewrites the zip
    /// file unless another reference is still held.
    /// </summary>
    protected internal override void DoCreate( FileSystemEventsSession session )
    {
      ZippedFolder.Modify( m_zipHandler, session, delegate
      {
        ZipItemHandler item = this.Item;
        if( item.Exists )
          throw new ItemAlreadyExistsException( this );

        item.Create();
      } );
    }

    /// <summary>
    /// A missing entry throws, and so does a read-only one, before anything is removed.
    /// </summary>
    protected internal override void DoDelete( FileSystemEventsSession session )
    {
      ZippedFolder.Modify( m_zipHandler, session, delegate
      {
        ZipItemHandler item = this.Item;
        if( !item.Exists )
          throw new ItemDoesNotExistException( this );

        if( ( item.FileAttributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
          throw new ItemIsReadOnlyException( this );

        item.Delete();
      } );
    }

    /// <summary>
    /// Uses the handler's default decryption password at the time of opening.
    /// </summary>
    protected override Stream DoOpenRead( FileSystemEventsSession session, FileShare share )
    {
      return this.ExistingItem.OpenRead( session, share, m_zipHandler.DefaultDecryptionPassword );
    }

    /// <summary>
    /// Only overwriting is supported, and the entry must already exist. The handler's default
    /// method, level, password, encryption method and strength are taken when the stream opens.
    /// </summary>
    protected override Stream DoOpenWrite( FileSystemEventsSession session, bool overwrite, FileShare share )
    {
      if( !overwrite )
        throw new FileSystemNotSupportedException( "Data cannot be appended to a zipped file.", this );

      return this.ExistingItem.OpenWrite( share, m_zipHandler.DefaultCompressionMethod, m_zipHandler.DefaultCompressionLevel,
        m_zipHandler.DefaultEncryptionPassword, m_zipHandler.DefaultEncryptionMethod, m_zipHandler.DefaultEncryptionStrength );
    }

    /// <summary>
    /// Two items match when they share the same handler instance and their full names are equal
    /// ignoring case.
    /// </summary>
    protected override bool IsSameAs( FileSystemItem target )
    {
      ZippedFile file = target as ZippedFile;
      return ( file != null ) && ( file.m_zipHandler == m_zipHandler )
        && string.Equals( file.m_fullName, m_fullName, StringComparison.OrdinalIgnoreCase );
    }

    /// <summary>
    /// A path that starts with the separator is a path inside the zip, so it counts as not rooted.
    /// A path with another root, such as "C:\x", counts as rooted.
    /// </summary>
    protected override bool IsPathRooted( string path )
    {
      path = path.Replace( Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar );
      if( path.StartsWith( ZippedFolder.Separator ) )
        return false;

      return Xceed.Utils.Strings.StringCheck.ReplaceNull( Path.GetPathRoot( path ) ).Length > 0;
    }

    private ZipHandler m_zipHandler;
    private string m_fullName;
  }
}
