/*
 * Exposes an in-memory folder through the AbstractFolder API by holding only a root handler and a
 * path relative to it. Every member re-resolves that path with m_root.GetFolder, which returns the
 * existing handler or builds one without creating it. A MemoryFolder can therefore name a folder
 * before it exists, and it stays tied to the path rather than to one handler object. Roots are
 * shared by world name through MemoryRootHandler.GetRoot, so MemoryFolders built from the same
 * world name see the same tree. Failures from handler Create and Delete go through
 * PrepareException, which turns them into file-system exceptions.
 */
using System;
using System.IO;

namespace Xceed.FileSystem
{
  #region MemoryFolder Class

  [System.Runtime.InteropServices.ComVisible(false)]
  public class MemoryFolder : AbstractFolder
  {
    #region Private Members

    private MemoryRootHandler m_root;			// Root handler representing the root of a file system.
    /// <summary>
    /// Relative to the root's FullName and ending with a separator, e.g. "a\b\"; it is empty for
    /// the root itself, which is what sets m_isRoot.
    /// </summary>
    private string m_folderName;          // Path to this folder in the memory system.

    #endregion

    #region Constructors

    public MemoryFolder()
      : base()
    {
      m_root = new MemoryRootHandler();
      m_folderName = string.Empty;
      m_isRoot = true;
    }

    public MemoryFolder( string fullName )
    {
      if( fullName == null )
        throw new ArgumentNullException( "fullName" );

      if( fullName.Length == 0 )
        throw new ArgumentException( "The memory folder name cannot be empty.", "fullName" );

      // Normalizing separators first lets GetRoot and GetFolder split on DirectorySeparatorChar
      // alone.
      fullName = fullName.Replace( System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar );

      // GetRoot splits at the first colon and rewrites fullName to the part after it; e.g.
      // "X:\a\b" selects world "X" and leaves "\a\b". Input with no colon, or nothing before or
      // after it, throws.
      m_root = MemoryRootHandler.GetRoot( ref fullName );

      if( fullName.Length == 0 )
        m_folderName = string.Empty;
      else
      {
      	MemoryFolderHandler folderHandler = m_root.GetFolder( fullName );
        // Trimming the root prefix from the handler's FullName gives the canonical relative path;
        // for "\a\b" the handler's FullName is "X:\a\b\", so m_folderName becomes "a\b\".
        m_folderName = folderHandler.FullName.Substring( m_root.FullName.Length );
      }
      m_isRoot = m_folderName.Length == 0;
		}

		public MemoryFolder( string rootName, string fullPath )
		{
			if( rootName == null )
				throw new ArgumentNullException( "rootName" );

			if( fullPath == null )
				throw new ArgumentNullException( "fullPath" );

			if( rootName.Length == 0 )
				throw new ArgumentException( "The virtual memory drive name cannot be empty.", "rootName" );

			fullPath = fullPath.Replace( System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar );

			m_root = MemoryRootHandler.GetRoot( rootName );

			MemoryFolderHandler folderHandler = m_root.GetFolder(fullPath);
			// Same trim as the single-string constructor, but the world is named separately here,
			// so an empty fullPath selects the root.
			m_folderName = folderHandler.FullName.Substring( m_root.FullName.Length );
			m_isRoot = m_folderName.Length == 0;
		}

		internal MemoryFolder( MemoryFolderHandler handler )
		{
			m_root = handler.Root;
			m_folderName = handler.FullName.Substring( m_root.FullName.Length );
			m_isRoot = m_folderName.Length == 0;
		}

		#endregion

		#region Interface Implementation

		#region AbstractFolder Members

		protected override string DoName
		{
			get
			{
				MemoryFolderHandler folderHandler = m_root.GetFolder( m_folderName );
				return folderHandler.Name;
			}
			set
			{
				// The rename changes the handler's FullName, so the stored relative path is
				// recomputed; without it, later lookups would resolve the old name and get a fresh
				// handler.
				MemoryFolderHandler folderHandler = m_root.GetFolder( m_folderName );
				folderHandler.Name = value;
				m_folderName = folderHandler.FullName.Substring( m_root.FullName.Length );
			}
		}

		protected override string DoFullName
		{
			get
			{
				return m_root.FullName + m_folderName;
			}
		}

		protected override System.IO.FileAttributes DoAttributes
		{
			get
			{
				MemoryFolderHandler folderHandler = m_root.GetFolder( m_folderName );
				// The Directory flag is added on every read, whatever the handler stores.
				return folderHandler.Attributes | System.IO.FileAttributes.Directory;
			}
			set
			{
				MemoryFolderHandler folderHandler = m_root.GetFolder( m_folderName );
				folderHandler.Attributes = value;
			}
		}

		protected override DateTime DoCreationDateTime
		{
			get
			{
				MemoryFolderHandler folderHandler = m_root.GetFolder( m_folderName );
				return folderHandler.CreationDateTime;
			}
			set
			{
				MemoryFolderHandler folderHandler = m_root.GetFolder( m_folderName );
				folderHandler.CreationDateTime = value;
			}
		}

		protected override DateTime DoLastWriteDateTime
		{
			get
			{
				MemoryFolderHandler folderHandler = m_root.GetFolder( m_folderName );
				return folderHandler.LastWriteDateTime;
			}
			set
			{
				MemoryFolderHandler folderHandler = m_root.GetFolder( m_folderName );
				folderHandler.LastWriteDateTime = value;
			}
		}

		protected override DateTime DoLastAccessDateTime
		{
			get
			{
				MemoryFolderHandler folderHandler = m_root.GetFolder( m_folderName );
				return folderHandler.LastAccessDateTime;
			}
			set
			{
				MemoryFolderHandler folderHandler = m_root.GetFolder( m_folderName );
				folderHandler.LastAccessDateTime = value;
			}
		}

		protected override AbstractFolder DoParentFolder
		{
			get
			{
				MemoryFolderHandler folderHandler = m_root.GetFolder( m_folderName );
				if( folderHandler.Parent == null )
					return null;
				return new MemoryFolder( folderHandler.Parent );
			}
		}

		protected override AbstractFolder DoRootFolder
		{
			get
			{
				if( IsRoot )
					return this;
				// Wrapping the root handler with the internal constructor yields an empty relative
				// path, so the returned folder reports IsRoot.
				return new MemoryFolder( m_root );
			}
		}

		protected override bool DoExists
		{
			get
			{
				MemoryFolderHandler folderHandler = m_root.GetFolder( m_folderName );
				return folderHandler.Exists;
			}
		}

		protected override IBatchUpdateable BatchUpdateable
		{
			get
			{
				return null;
			}
		}

		protected internal override void DoCreate(FileSystemEventsSession session)
		{
			MemoryFolderHandler folderHandler = m_root.GetFolder( m_folderName );
			if( folderHandler.Exists )
				throw new ItemAlreadyExistsException( this );

			// A folder can only be created inside an existing one; the root has no parent and
			// skips this check.
			if( folderHandler.Parent != null && ! folderHandler.Parent.Exists )
				throw new FileSystemInternalException( "An unexpected attempt was made to create an item in a folder that does not exist.", this );

			try
			{
				folderHandler.Create();
			}
			catch(Exception ex)
			{
				throw PrepareException(ex);
			}
		}

		protected internal override void DoDelete(FileSystemEventsSession session)
		{
			MemoryFolderHandler folderHandler = m_root.GetFolder( m_folderName );
			if( !folderHandler.Exists )
				throw new ItemDoesNotExistException( this );

			if( ( folderHandler.Attributes & System.IO.FileAttributes.ReadOnly ) == System.IO.FileAttributes.ReadOnly )
				throw new ItemIsReadOnlyException( this );

			try
			{
				folderHandler.Delete();
			}
			catch(Exception ex)
			{
				throw PrepareException(ex);
			}
		}

		protected override void DoRefresh(FileSystemEventsSession session)
		{
			//Nothing is done.
		}

		protected override bool IsSameAs( FileSystemItem target )
		{
			if( target == null )
				return false;

			if( ! ( target is MemoryFolder ) )
				return false;

			// Equality is by FullName, so two MemoryFolder objects for the same world and path
			// count as the same item.
			return FullName == target.FullName;
		}

		protected override bool IsPathRooted(string path)
		{
			path = path.Replace( System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar );
			// A leading separator means a path from this world's root, which this method reports
			// as not rooted; otherwise a non-empty Path.GetPathRoot result counts as rooted.
			if( path.StartsWith(System.IO.Path.DirectorySeparatorChar.ToString()) )
				return false;

			string pathRoot = string.Empty;
			try
			{
				pathRoot = System.IO.Path.GetPathRoot( path );
			}
			catch(PathTooLongException ex)
			{
				throw new FileSystemIOException( "The root's full name is too long for item : " + path, null, ex );
			}
			if( pathRoot != null )
				return ( pathRoot.Length > 0 );

			return false;
		}

		protected override FileSystemItem[] DoGetChildItems(FileSystemEventsSession session)
		{
			MemoryFolderHandler folderHandler = m_root.GetFolder( m_folderName );

			MemoryHandler[] mHandlers = folderHandler.GetChildItems();
			FileSystemItem[] fsItems = new FileSystemItem[ mHandlers.Length ];
      // Any child that is not a MemoryFileHandler is taken as a MemoryFolderHandler; GetChildItems
      // lists only existing children, folders before files.
      for (int i = 0; i < mHandlers.Length; i++)
      {
        MemoryFileHandler fileHandler = mHandlers[i] as MemoryFileHandler;
        if (fileHandler == null)
          fsItems[i] = new MemoryFolder(mHandlers[i] as MemoryFolderHandler);
        else
          fsItems[i] = new MemoryFile(fileHandler);
      }
			return fsItems;
    }

    protected override AbstractFile DoGetFile(FileSystemEventsSession session, string name)
    {
      MemoryFolderHandler folderHandler = m_root.GetFolder(m_folderName);
      // The name may contain separators, in which case GetFile finds or builds the intermediate
      // folder handlers; the returned file need not exist yet.
      MemoryFileHandler fileHandler = folderHandler.GetFile(name);
      return new MemoryFile(fileHandler);
    }

    protected override AbstractFolder DoGetFolder(FileSystemEventsSession session, string name)
    {
      MemoryFolderHandler folderHandler = m_root.GetFolder(m_folderName);
      MemoryFolderHandler newFolderHandler = folderHandler.GetFolder(name);
      return new MemoryFolder(newFolderHandler);
    }

    /// <summary>
    /// File-system exceptions get this folder as their item if none was set, NotSupportedException
    /// becomes FileSystemNotSupportedException, public exceptions pass through unchanged and
    /// anything else is wrapped as an internal error.
    /// </summary>
    private Exception PrepareException(Exception except)
    {
      FileSystemException fsex = except as FileSystemException;
      if (fsex != null)
      {
        if (fsex.Item == null)
          fsex.Item = this;
        return fsex;
      }
      else if( except is System.NotSupportedException )
				return new FileSystemNotSupportedException( this, except );
      else if( Xceed.Utils.Exceptions.ExceptionHelper.IsPublicException( except ) )
				return except;
			else
				return new FileSystemInternalException( this, except );

    }

    #endregion

    #endregion
  }

	#endregion
}
