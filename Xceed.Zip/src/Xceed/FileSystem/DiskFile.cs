using System;
using System.IO;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Strings;

namespace Xceed.FileSystem
{
  [System.Runtime.InteropServices.ComVisible( false )]
  public class DiskFile : AbstractFile
  {
    #region Constructors

    public DiskFile( string fileName )
    {
      if( fileName == null )
        throw new ArgumentNullException( "fileName" );

      // We remove all spaces at the end of the filename because :
      // Windows removes spaces automatically, which leads to some issues
      // when comparing file implementations
      fileName = fileName.TrimEnd();

      // we can't assume that fileName contains something else than spaces.
      // And this is verified by the file parser, but not by the file system item
      if( fileName.Length == 0 )
        throw new ArgumentException( "The file name is empty or contains only whitespace.", "fileName" );

      if( fileName.IndexOfAny( InvalidChars ) != -1 )
        throw new ArgumentException( "The file name contains invalid characters.", "fileName" );

      // Except when using the \\?\ prefix, the "/" character must be converted into "\: because it is not supported anywhere by Windows
      fileName = fileName.Replace( Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar );

      try
      {
        fileName = Path.GetFullPath( fileName );
      }
      catch( Exception ex )
      {
        ExceptionHelper.ThrowArgumentException( "The filename is invalid.", "filename", ex );
      }

      m_fullName = fileName;
      m_name = StringCheck.ReplaceNull( Path.GetFileName( fileName ) );

      // this happens if Path.GetFileName returned String.Empty, which can only be because of the filename (after Path.GetFullPath()) ends with a "\".
      if( m_name.Length == 0 )
        throw new ArgumentException( "The file name represents a folder name.", "fileName" );

      try
      {
        this.SetFileInfo( new FileInfo( m_fullName ) );
      }
      catch( PathTooLongException exPathTooLong )
      {
        throw new FileSystemIOException( "Unable to set FileInfo for file : " + this.FullName, null, exPathTooLong );
      }
    }

    #endregion constructors

    #region Protected Properties

    protected override string DoName
    {
      get
      {
        return m_name;
      }

      set
      {
        if( value == this.Name )
          return;

        // adjust the directory parent based on the new value of the file's name
        // NOTE: Can't use this.ParentPath, because it could be different from what we use in m_fullName
        // (different case or the characters with a different sign such as "/" and "\"). I'm not sure that might happen,
        // but we'll keep the behavior we had in the NXP4 version just in case.
        string head = string.Empty;

        // In addition to catching a PathTooLongException in the constructor, we also throw it here because we adjust the parent directory with this call.
        try
        {
          head = StringCheck.ReplaceNull( Path.GetDirectoryName( m_fullName ) );
        }
        catch( PathTooLongException exPathTooLong )
        {
          throw new FileSystemIOException( "The parent's full name is too long for file : " + m_fullName, null, exPathTooLong );
        }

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
            if( Directory.Exists( head + value ) || File.Exists( head + value ) )
              throw new ItemAlreadyExistsException( this );

            throw new FileSystemIOException( "The file could not be renamed because it is currently in use.", this, ex );
          }
        }

        m_fullName = head + value;
        m_name = value;

        try
        {
          this.SetFileInfo( new FileInfo( m_fullName ) );
        }
        catch( PathTooLongException exPathTooLong )
        {
          throw new FileSystemIOException( "Unable to set FileInfo for file : " + this.FullName, null, exPathTooLong );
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
          try
          {
            m_info.CreationTime = value;
          }
          catch( FileNotFoundException )
          {
            // the item just disappeared...wtf?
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
        }

        m_lastAccessTime = value;
        m_knowsLastAccessTime = true;
      }
    }

    protected override AbstractFolder DoParentFolder
    {
      get
      {
        return new DiskFolder( m_info.Directory );
      }
    }

    protected override AbstractFolder DoRootFolder
    {
      get
      {
        return new DiskFolder( m_info.Directory.Root );
      }
    }

    protected override bool DoExists
    {
      get
      {
        m_info.Refresh();
        return m_info.Exists;
      }
    }

    protected override long DoSize
    {
      get
      {
        if( !m_knowsSize )
        {
          m_info.Refresh();
          if( !m_info.Exists )
            throw new ItemDoesNotExistException( this );

          try
          {
            m_size = m_info.Length;
            m_knowsSize = true;
          }
          catch( FileNotFoundException exFileNotFound )
          {
            // the item just disappeared...wtf?
            throw new ItemDoesNotExistException( this, exFileNotFound );
          }
        }

        return m_size;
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
    #region DoRefresh Method

    protected override void DoRefresh( FileSystemEventsSession session )
    {
      // update what the data we know about this file with the new file info object.
      m_knowsAttributes = false;
      m_knowsCreationTime = false;
      m_knowsLastWriteTime = false;
      m_knowsLastAccessTime = false;
      m_knowsSize = false;
    }

    #endregion DoRefresh Method
    #region DoDelete Method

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

      m_creationTime = DateTime.MinValue;
      m_knowsCreationTime = true;
      m_lastAccessTime = DateTime.MinValue;
      m_knowsLastAccessTime = true;
      m_lastWriteTime = DateTime.MinValue;
      m_knowsLastWriteTime = true;
      m_attributes = FileAttributes.Normal;
      m_knowsAttributes = true;
      m_size = 0;
      m_knowsSize = false;
    }

    #endregion DoDelete Method
    #region DoOpenRead Method

    protected override Stream DoOpenRead( FileSystemEventsSession session, FileShare share )
    {
      m_info.Refresh();

      if( !m_info.Exists )
        throw new ItemDoesNotExistException( this );

      try
      {
        return m_info.Open( FileMode.Open, FileAccess.Read, share );
      }
      catch( IOException ex )
      {
        throw new FileSystemIOException( "The file item could not be opened for reading.", this, ex );
      }
    }

    #endregion DoOpenRead Method
    #region DoOpenWrite Method

    protected override Stream DoOpenWrite( FileSystemEventsSession session, bool overwrite, FileShare share )
    {
      m_info.Refresh();

      if( !m_info.Exists )
        throw new ItemDoesNotExistException( this );

      if( ( m_info.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
        throw new ItemIsReadOnlyException( this );

      try
      {
        m_knowsSize = false;
        if( overwrite )
          return m_info.Open( FileMode.Create, FileAccess.Write, share );
        else
        {
          Stream stream = m_info.Open( FileMode.Open, FileAccess.Write, share );
          try
          {
            stream.Seek( 0, SeekOrigin.End );
            return stream;
          }
          catch
          {
            stream.Close();
            return m_info.Open( FileMode.Append, FileAccess.Write, share );
          }
        }
      }
      catch( IOException ex )
      {
        throw new FileSystemIOException( "The file item could not be opened for writing.", this, ex );
      }
    }

    #endregion DoOpenWrite Method
    #region DoCreate Method

    protected internal override void DoCreate( FileSystemEventsSession session )
    {
      m_info.Refresh();

      if( m_info.Exists )
        throw new ItemAlreadyExistsException( this );

      bool bCreated = false;

      try
      {
        m_info.Create().Close();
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

        try
        {
          m_info.Attributes = m_attributes;
          m_knowsAttributes = true;
        }
        catch( ArgumentException )
        {
          m_knowsAttributes = false;
        }

        m_size = 0;
        m_knowsSize = true;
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

        throw new FileSystemException( "The physical file represented by the item could not be created.", this, ex );
      }
    }

    #endregion DoCreate Method
    #region IsSameAs Method

    protected override bool IsSameAs( FileSystemItem target )
    {
      if( target == null )
        return false;

      if( target is DiskFile )
        return string.Equals( m_fullName, target.FullName, StringComparison.OrdinalIgnoreCase );

      return false;
    }

    #endregion IsSameAs Method

    protected override bool IsPathRooted( string path )
    {
      // Except when using the \\?\ prefix, the "/" character must be converted into "\: because it is not supported anywhere by Windows
      path = path.Replace( Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar );

      // if the new relative path starts with a "/" or "\", it means that the item will be moved in root
      if( path.StartsWith( Path.DirectorySeparatorChar.ToString() ) )
        return false;

      // if the new relative path doesn't start with a "/" or "\", but is still rooted, then it means its "relatively rooted" from the current folder
      // EXAMPLE : path = /foo/folder, newItemRelativePath = c:newItemName (this will move the item into /foo/folder on root c, in a file named c:newItemName)
      try
      {
        return StringCheck.ReplaceNull( Path.GetPathRoot( path ) ).Length != 0;
      }
      catch( PathTooLongException exPathTooLong )
      {
        throw new FileSystemIOException( "The root path is too long for path : " + path, null, exPathTooLong );
      }
    }

    #region Private methods

    private void SetFileInfo( FileInfo info )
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
        m_size = m_info.Length;
        m_knowsSize = true;
      }
      else
      {
        m_knowsAttributes = false;
        m_knowsCreationTime = false;
        m_knowsLastAccessTime = false;
        m_knowsLastWriteTime = false;
        m_knowsSize = false;
      }
    }

    #endregion
    #region Private Fields

    private string m_name;
    private string m_fullName;

    private FileAttributes m_attributes = FileAttributes.Normal;
    private bool m_knowsAttributes = false;
    private DateTime m_creationTime = DateTime.MinValue;
    private bool m_knowsCreationTime = false;
    private DateTime m_lastWriteTime = DateTime.MinValue;
    private bool m_knowsLastWriteTime = false;
    private DateTime m_lastAccessTime = DateTime.MinValue;
    private bool m_knowsLastAccessTime = false;
    private long m_size = 0;
    private bool m_knowsSize = false;
    private FileInfo m_info = null;

    #endregion
    #region INTERNAL Constructors

    internal DiskFile( FileInfo info )
    {
      if( info == null )
        throw new ArgumentNullException( "info" );

      m_fullName = info.FullName;
      m_name = info.Name;
      this.SetFileInfo( info );
    }

    #endregion INTERNAL Constructors
  }
}
