/*
 * Represents a folder on the local disk by wrapping a DirectoryInfo for the folder abstraction.
 * Two paths are kept. The display full name always ends in a directory separator. The I/O name
 * lacks that separator, except for root folders. Attributes and times are cached lazily, each with
 * a known flag. Values set while the folder does not exist are kept and written to disk by
 * DoCreate, and DoRefresh only clears the flags so that the next read goes back to disk.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Strings;

namespace Xceed.FileSystem
{
  [System.Runtime.InteropServices.ComVisible( false )]
  public class DiskFolder : AbstractFolder
  {
    #region Constructors

    /// <summary>
    /// Normalizes the name to an absolute path, then derives root status, the leaf name and the I/O
    /// path from it. Example: "temp\folder" with current directory "C:\" gives full name
    /// "C:\temp\folder\", I/O name "C:\temp\folder" and name "folder". "C:\" gives a root with an
    /// empty name.
    /// </summary>
    public DiskFolder( string folderName )
    {
      if( folderName == null )
        throw new ArgumentNullException( "folderName" );

      // We remove all spaces at the end of the folder name (except for the root folder!) because :
      // Windows removes spaces automatically, which leads to some issues
      // when comparing folder implementations
      folderName = folderName.TrimEnd();

      // we can't asssume that folderName contains something else than spaces.
      // And this is verified by the file parser, but not by the folder system item
      // Removing the root folder's spaces wouldn't work either...
      if( folderName.Length == 0 )
        throw new ArgumentException( "The folder name is empty or contains only whitespace.", "folderName" );

      if( folderName.IndexOfAny( InvalidChars ) != -1 )
        throw new ArgumentException( "The folder name contains invalid characters.", "folderName" );

      // Except when using the \\?\ prefix, the "/" character must be converted into "\: because it is not supported anywhere by Windows
      folderName = folderName.Replace( Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar );

      // Path.GetFullPath resolves relative names against the process current directory and
      // collapses "." and ".." segments. Any exception it raises is handed to
      // ExceptionHelper.ThrowArgumentException with the parameter name.
      try
      {
        m_fullName = Path.GetFullPath( folderName );
      }
      catch( Exception ex )
      {
        ExceptionHelper.ThrowArgumentException( "The folder name is invalid.", "folderName", ex );
      }

      // make sure we append a DirectorySeparatorChar at the end of the full name.
      // That will help us detect when the folder is a root folder
      if( !m_fullName.EndsWith( Path.DirectorySeparatorChar.ToString() ) )
        m_fullName += Path.DirectorySeparatorChar;

      // check if the folder is a root folder
      string rootName = string.Empty;
      // GetPathRoot of the separator-terminated name yields the volume part, such as "C:\". For a
      // UNC path it yields "\\server\share" without a trailing separator, which is why one is
      // appended below before the lengths are compared.
      try
      {
        rootName = Path.GetPathRoot( m_fullName );
      }
      catch( PathTooLongException exPathTooLong )
      {
        throw new FileSystemIOException( "The folder's full name is too long for folder : " + this.FullName, null, exPathTooLong );
      }

      if( !rootName.EndsWith( Path.DirectorySeparatorChar.ToString() ) )
        rootName += Path.DirectorySeparatorChar;

      // Equal lengths mean nothing follows the root, so the folder is a root. Its I/O name keeps
      // the trailing separator, because trimming "C:\" would leave "C:", which Windows reads as
      // the current directory of that drive.
      if( m_fullName.Length == rootName.Length )
      {
        m_fullNameForIO = m_fullName;
        m_name = string.Empty;
        m_isRoot = true;
      }
      else
      {
        // For non-root folders, the trailing separator is dropped so that DirectoryInfo and
        // Path.GetFileName see the last segment as the folder name.
        m_fullNameForIO = m_fullName.TrimEnd( Path.DirectorySeparatorChar );

        // this will return the name of the directory.
        // e.g. we could have been given "c:\temp\folder", in which case m_name is set to "folder"
        m_name = StringCheck.ReplaceNull( Path.GetFileName( m_fullNameForIO ) );
      }

      // A long path can make the DirectoryInfo or its first reads throw PathTooLongException,
      // which is reported as a FileSystemIOException.
      try
      {
        this.SetDirectoryInfo( new DirectoryInfo( m_fullNameForIO ) );
      }
      catch( PathTooLongException exPathTooLong )
      {
        throw new FileSystemIOException( "Unable to set DirectoryInfo for folder : " + this.FullName, null, exPathTooLong );
      }
    }

    #endregion constructors
    #region Properties

    protected override string DoName
    {
      get
      {
        return m_name;
      }

      // When the folder exists, a rename moves it on disk within the same parent, then rebuilds
      // both paths and the DirectoryInfo. Example: I/O name "C:\temp\old" with value "new" gives
      // head "C:\temp\", a move to "C:\temp\new", and full name "C:\temp\new\". Setting the
      // current name does nothing.
      set
      {
        if( value == this.Name )
          return;

        // adjust the directory parent based on the new value of the folder's name
        // NOTE: Can't use this.ParentPath, because it could be different from what we use in m_fullName
        // (different case or the characters with a different sign such as "/" and "\"). I'm not sure that might happen,
        // but we'll keep the behavior we had in the NXP4 version just in case.
        string head = string.Empty;

        // In addition to catching a PathTooLongException in the constructor, we also throw it here because we adjust the parent directory with this call.
        try
        {
          head = StringCheck.ReplaceNull( Path.GetDirectoryName( m_fullNameForIO ) );
        }
        catch( PathTooLongException exPathTooLong )
        {
          throw new FileSystemIOException( "The parent folder full name is too long for folder : " + m_fullNameForIO, null, exPathTooLong );
        }

        // GetDirectoryName returns no trailing separator except for a root such as "C:\", so one
        // is added only when it is missing.
        if( !head.EndsWith( Path.DirectorySeparatorChar.ToString() ) )
          head += Path.DirectorySeparatorChar;

        m_info.Refresh();
        if( m_info.Exists )
        {
          try
          {
            m_info.MoveTo( head + value );
          }
          catch( FileNotFoundException )
          {
            // the item just disappeared...wtf?
            // we continue and rename anyway
          }
          catch( IOException ex )
          {
            // If anything, file or folder, already sits at the destination, the IOException is
            // reported as a name clash. Any other IOException is reported as the folder being in
            // use.
            if( Directory.Exists( head + value ) || File.Exists( head + value ) )
              throw new ItemAlreadyExistsException( this );

            throw new FileSystemIOException( "The folder could not be renamed because it is currently in use.", this, ex );
          }
        }

        // The names are updated even when the folder is not on disk, so a folder that is not yet
        // created can be renamed before DoCreate.
        m_fullName = head + value + Path.DirectorySeparatorChar;
        m_fullNameForIO = head + value;
        m_name = value;

        try
        {
          this.SetDirectoryInfo( new DirectoryInfo( m_fullNameForIO ) );
        }
        catch( PathTooLongException exPathTooLong )
        {
          throw new FileSystemIOException( "Unable to set DirectoryInfo for folder : " + this.FullName, null, exPathTooLong );
        }
      }
    }

    protected override string DoFullName
    {
      get
      {
        return m_fullName;
      }
    }

    protected override FileAttributes DoAttributes
    {
      // The disk is queried only while the value is unknown. If the folder is missing, the cached
      // value (Directory | Normal by default) is returned and the flag stays false, so the next
      // read tries again.
      get
      {
        if( !m_knowsAttributes )
        {
          m_info.Refresh();
          if( m_info.Exists )
          {
            try
            {
              m_attributes = m_info.Attributes;
              m_knowsAttributes = true;
            }
            catch( FileNotFoundException )
            {
              // the item just disappeared...wtf?
            }
          }
        }

        return m_attributes;
      }

      // The value is cached even when the folder does not exist, so DoCreate can apply it after
      // creating the folder.
      set
      {
        m_info.Refresh();
        if( m_info.Exists )
        {
          try
          {
            m_info.Attributes = value;
          }
          catch( FileNotFoundException )
          {
            // the item just disappeared...wtf?
          }
        }

        m_attributes = value;
        m_knowsAttributes = true;
      }
    }

    protected override DateTime DoCreationDateTime
    {
      get
      {
        // This uses the same lazy caching as the attributes. DateTime.MinValue comes back when the
        // time was never read or the folder was deleted through this item.
        if( !m_knowsCreationTime )
        {
          m_info.Refresh();
          if( m_info.Exists )
          {
            try
            {
              m_creationTime = m_info.CreationTime;
              m_knowsCreationTime = true;
            }
            catch( FileNotFoundException )
            {
              // the item just disappeared...wtf?
            }
          }
        }

        return m_creationTime;
      }

      set
      {
        m_info.Refresh();
        if( m_info.Exists )
        {
          // PathTooLongException derives from IOException, so its handler must come first to keep
          // the path-length message. Other I/O failures are reported as the folder being in use.
          try
          {
            m_info.CreationTime = value;
          }
          catch( FileNotFoundException )
          {
            // the item just disappeared...wtf?
          }
          catch( PathTooLongException exPathTooLong )
          {
            throw new FileSystemIOException( "The folder's full name is too long for folder : " + this.FullName, null, exPathTooLong );
          }
          catch( IOException ex )
          {
            throw new FileSystemIOException( "The folder's CreationDateTime could not be changed because it is currently in use.", this, ex );
          }
        }

        m_creationTime = value;
        m_knowsCreationTime = true;
      }
    }

    protected override DateTime DoLastWriteDateTime
    {
      get
      {
        if( !m_knowsLastWriteTime )
        {
          m_info.Refresh();
          if( m_info.Exists )
          {
            try
            {
              m_lastWriteTime = m_info.LastWriteTime;
              m_knowsLastWriteTime = true;
            }
            catch( FileNotFoundException )
            {
              // the item just disappeared...wtf?
            }
          }
        }

        return m_lastWriteTime;
      }

      set
      {
        m_info.Refresh();
        if( m_info.Exists )
        {
          try
          {
            m_info.LastWriteTime = value;
          }
          catch( FileNotFoundException )
          {
            // the item just disappeared...wtf?
          }
          catch( PathTooLongException exPathTooLong )
          {
            throw new FileSystemIOException( "The folder's full name is too long for folder : " + this.FullName, null, exPathTooLong );
          }
          catch( IOException ex )
          {
            throw new FileSystemIOException( "The folder's LastWriteDateTime could not be changed because it is currently in use.", this, ex );
          }
        }

        m_lastWriteTime = value;
        m_knowsLastWriteTime = true;
      }
    }

    protected override DateTime DoLastAccessDateTime
    {
      get
      {
        if( !m_knowsLastAccessTime )
        {
          m_info.Refresh();
          if( m_info.Exists )
          {
            try
            {
              m_lastAccessTime = m_info.LastAccessTime;
              m_knowsLastAccessTime = true;
            }
            catch( FileNotFoundException )
            {
              // the item just disappeared...wtf?
            }
          }
        }

        return m_lastAccessTime;
      }

      set
      {
        m_info.Refresh();
        if( m_info.Exists )
        {
          try
          {
            m_info.LastAccessTime = value;
          }
          catch( FileNotFoundException )
          {
            // the item just disappeared...wtf?
          }
          catch( PathTooLongException )
          {
            // The exception is rethrown unchanged so that the IOException handler below does not
            // turn it into the in-use message. This setter leaves it unwrapped, whereas the two
            // other time setters wrap it in FileSystemIOException.
            throw;
          }
          catch( IOException ex )
          {
            throw new FileSystemIOException( "The folder's LastAccessDateTime could not be changed because it is currently in use.", this, ex );
          }
        }

        m_lastAccessTime = value;
        m_knowsLastAccessTime = true;
      }
    }

    protected override AbstractFolder DoParentFolder
    {
      get
      {
        // DirectoryInfo.Parent is null for a root, and the internal constructor throws
        // ArgumentNullException on null, so asking a root folder for its parent ends in that
        // exception.
        DirectoryInfo parentInfo = m_info.Parent;

        return new DiskFolder( parentInfo );
      }
    }

    protected override AbstractFolder DoRootFolder
    {
      get
      {
        // DirectoryInfo.Root is never null, so this also works on a root folder and returns a new
        // item for the same root.
        DirectoryInfo rootInfo = m_info.Root;

        return new DiskFolder( rootInfo );
      }
    }

    protected override bool DoExists
    {
      get
      {
        // Refresh is needed because DirectoryInfo keeps the Exists value from its first query.
        m_info.Refresh();
        return m_info.Exists;
      }
    }

    protected override IBatchUpdateable BatchUpdateable
    {
      get
      {
        return null;
      }
    }

    #endregion
    #region DoGetChildItems Method

    /// <summary>
    /// Lists subfolders first, then files, in one array sized for both. For example, 2 folders and
    /// 3 files fill indexes 0–1 with DiskFolder items and indexes 2–4 with DiskFile items. Each
    /// child is built from its info object, so its cached values start filled.
    /// </summary>
    protected override FileSystemItem[] DoGetChildItems( FileSystemEventsSession session )
    {
      m_info.Refresh();
      if( !m_info.Exists )
        throw new ItemDoesNotExistException( this );

      DirectoryInfo[] dirInfos = m_info.GetDirectories();
      FileInfo[] fileInfos = m_info.GetFiles();
      int dirCount = dirInfos.Length;

      FileSystemItem[] content = new FileSystemItem[dirCount +
                                                    fileInfos.Length];

      for( int index = 0; index < dirCount; index++ )
        content[ index ] = new DiskFolder( dirInfos[ index ] );

      for( int index = 0; index < fileInfos.Length; index++ )
        content[ dirCount + index ] = new DiskFile( fileInfos[ index ] );

      return content;
    }

    #endregion DoGetChildItems Method
    #region DoDelete Method

    /// <summary>
    /// Deletion goes ahead only if the folder exists and is not read-only. DirectoryInfo.Delete
    /// without arguments fails on a non-empty folder, and that failure surfaces as the wrapped
    /// FileSystemException.
    /// </summary>
    protected internal override void DoDelete( FileSystemEventsSession session )
    {
      m_info.Refresh();

      if( !m_info.Exists )
        throw new ItemDoesNotExistException( this );

      if( ( m_info.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
        throw new ItemIsReadOnlyException( this );

      try
      {
        m_info.Delete();
      }
      catch( Exception ex )
      {
        throw new FileSystemException( "The file could not be deleted because it is currently in use.", this, ex );
      }

      // After deletion, the cache holds MinValue times and Directory | Normal attributes, all
      // marked known. Reads then skip the disk, and a later DoCreate does not reapply the old
      // times.
      m_creationTime = DateTime.MinValue;
      m_knowsCreationTime = true;
      m_lastAccessTime = DateTime.MinValue;
      m_knowsLastAccessTime = true;
      m_lastWriteTime = DateTime.MinValue;
      m_knowsLastWriteTime = true;
      m_attributes = FileAttributes.Directory | FileAttributes.Normal;
      m_knowsAttributes = true;
    }

    #endregion DoDelete Method
    #region DoCreate Method

    /// <summary>
    /// Creates the folder, then writes any cached time that is not DateTime.MinValue (the unset
    /// marker), followed by the cached attributes. If a step after creation throws, the new folder
    /// is deleted, cleanup errors are ignored, and the original error is wrapped in a
    /// FileSystemException.
    /// </summary>
    protected internal override void DoCreate( FileSystemEventsSession session )
    {
      m_info.Refresh();

      if( m_info.Exists )
        throw new ItemAlreadyExistsException( this );

      bool bCreated = false;

      try
      {
        m_info.Create();
        m_info.Refresh();
        bCreated = true;

        if( m_creationTime != DateTime.MinValue )
        {
          m_info.CreationTime = m_creationTime;
          m_knowsCreationTime = true;
        }

        if( m_lastWriteTime != DateTime.MinValue )
        {
          m_info.LastWriteTime = m_lastWriteTime;
          m_knowsLastWriteTime = true;
        }

        if( m_lastAccessTime != DateTime.MinValue )
        {
          m_info.LastAccessTime = m_lastAccessTime;
          m_knowsLastAccessTime = true;
        }

        // A failed attribute write is not fatal. The flag is cleared so that the next read fetches
        // the real attributes from disk.
        try
        {
          m_info.Attributes = m_attributes;
          m_knowsAttributes = true;
        }
        catch
        {
          m_knowsAttributes = false;
        }
      }
      catch( Exception ex )
      {
        try
        {
          if( bCreated )
            m_info.Delete();
        }
        catch
        {
        }

        throw new FileSystemException( "The physical folder represented by the item could not be created.", this, ex );
      }
    }

    #endregion DoCreate Method
    #region DoRefresh Method

    /// <summary>
    /// Only the flags are cleared; the values are reloaded lazily on the next read.
    /// </summary>
    protected override void DoRefresh( FileSystemEventsSession session )
    {
      // update what the data we know about this file with the new file info object.
      m_knowsAttributes = false;
      m_knowsCreationTime = false;
      m_knowsLastWriteTime = false;
      m_knowsLastAccessTime = false;
    }

    #endregion DoRefresh Method
    #region DoGetFile Method

    protected override AbstractFile DoGetFile( FileSystemEventsSession session, string fileName )
    {
      // FullName always ends with a separator, so plain concatenation forms a child path, such as
      // "C:\temp\" + "a.txt". The DiskFile constructor then validates and normalizes the result.
      string fullName = this.FullName + fileName;

      return new DiskFile( fullName );
    }

    #endregion DoGetFile Method
    #region DoGetFolder Method

    protected override AbstractFolder DoGetFolder( FileSystemEventsSession session, string folderName )
    {
      string fullName = this.FullName + folderName;

      return new DiskFolder( fullName );
    }

    #endregion DoGetFolder Method
    #region IsSameAs Method [override]

    /// <summary>
    /// Two items match only when both are DiskFolder and their separator-terminated full names are
    /// equal under ordinal, case-sensitive comparison.
    /// </summary>
    protected override bool IsSameAs( FileSystemItem target )
    {
      if( target == null )
        return false;

      if( target is DiskFolder )
        return this.FullName == target.FullName;

      return false;
    }

    #endregion IsSameAs Method [override]
    #region IsPathRooted Method [override]

    /// <summary>
    /// A path with a single leading separator, such as "\foo", returns false. A double one, such as
    /// "\\server\share", falls through to GetPathRoot and counts as rooted. "C:\x" and "C:x" return
    /// true, and "foo\bar" has an empty root and returns false.
    /// </summary>
    protected override bool IsPathRooted( string path )
    {
      // Except when using the \\?\ prefix, the "/" character must be converted into "\: because it is not supported anywhere by Windows
      path = path.Replace( Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar );

      if( path.StartsWith( Path.DirectorySeparatorChar.ToString() )
        && !path.StartsWith( Path.DirectorySeparatorChar.ToString() + Path.DirectorySeparatorChar ) )
        return false;

      try
      {
        return !( StringCheck.ReplaceNull( Path.GetPathRoot( path ) ).Length == 0 );
      }
      catch( PathTooLongException exPathTooLong )
      {
        throw new FileSystemIOException( "The folder's full name is too long for folder : " + path, null, exPathTooLong );
      }
    }

    #endregion IsPathRooted Method [override]

    #region Private methods

    /// <summary>
    /// When the folder exists, all four cached values are snapshotted. Otherwise only the flags are
    /// cleared, and the earlier values stay in place for DoCreate to apply.
    /// </summary>
    private void SetDirectoryInfo( DirectoryInfo info )
    {
      m_info = info;

      if( m_info.Exists )
      {
        m_attributes = m_info.Attributes;
        m_knowsAttributes = true;
        m_creationTime = m_info.CreationTime;
        m_knowsCreationTime = true;
        m_lastAccessTime = m_info.LastAccessTime;
        m_knowsLastAccessTime = true;
        m_lastWriteTime = m_info.LastWriteTime;
        m_knowsLastWriteTime = true;
      }
      else
      {
        m_knowsAttributes = false;
        m_knowsCreationTime = false;
        m_knowsLastAccessTime = false;
        m_knowsLastWriteTime = false;
      }
    }

    #endregion

    #region Private Fields

    private string m_name;
    private string m_fullName;

    /// <summary>
    /// The path handed to DirectoryInfo. It is m_fullName without the trailing separator, except
    /// for root folders, where the two are equal.
    /// </summary>
    private string m_fullNameForIO;

    /// <summary>
    /// This value is reported before the real attributes are read, and it is restored after
    /// deletion.
    /// </summary>
    private FileAttributes m_attributes = FileAttributes.Directory | FileAttributes.Normal;
    private bool m_knowsAttributes = false;
    private DateTime m_creationTime = DateTime.MinValue;
    private bool m_knowsCreationTime = false;
    private DateTime m_lastWriteTime = DateTime.MinValue;
    private bool m_knowsLastWriteTime = false;
    private DateTime m_lastAccessTime = DateTime.MinValue;
    private bool m_knowsLastAccessTime = false;
    private DirectoryInfo m_info = null;

    #endregion
    #region INTERNAL Constructors

    /// <summary>
    /// Builds an item from an existing DirectoryInfo, as used for children, parents and roots. Root
    /// status comes from Parent being null rather than from comparing path lengths.
    /// </summary>
    internal DiskFolder( DirectoryInfo info )
    {
      if( info == null )
        throw new ArgumentNullException( "info" );

      m_fullNameForIO = info.FullName;

      // make sure we append a DirectorySeparatorChar at the end of the full name.
      if( m_fullNameForIO.EndsWith( Path.DirectorySeparatorChar.ToString() ) )
        m_fullName = m_fullNameForIO;
      else
        m_fullName = m_fullNameForIO + Path.DirectorySeparatorChar;

      m_isRoot = info.Parent == null;
      m_name = m_isRoot ? string.Empty : info.Name;

      this.SetDirectoryInfo( info );
    }

    #endregion
  }
}
