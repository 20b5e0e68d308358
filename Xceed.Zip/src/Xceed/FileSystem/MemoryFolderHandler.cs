/*
 * Holds one in-memory folder's children in two name-keyed tables, one for file handlers and one
 * for folder handlers, so a file and a folder may share a name. GetFile and GetFolder resolve
 * separator-delimited paths one segment at a time, building any missing handler on the way without
 * calling Create on it. GetChildItems then returns only children whose Exists is true. Each table
 * is locked only around its own lookup or insert, and recursion into a child happens outside the
 * lock.
 */
using System;
using System.Collections;
using System.IO;

namespace Xceed.FileSystem
{
  internal class MemoryFolderHandler : MemoryHandler
  {
    public MemoryFolderHandler(MemoryFolderHandler parent, string name)
      : base(parent, name)
    {
      m_files = new Hashtable();
      m_folders = new Hashtable();
    }

    private Hashtable m_files = null;
    private Hashtable m_folders = null;
      
    #region FullName Property

    public override string FullName
    {
      get
      {
        // For a child "b" of "X:\a\" this gives "X:\a\b\"; the trailing separator lets children
        // append their names directly.
        return Parent.FullName + Name + System.IO.Path.DirectorySeparatorChar;
      }
    }
    #endregion

    #region Methods overrides

    /// <summary>
    /// Handle creation of this handler.
    /// </summary>
    public override void Create()
    {
      m_exists = true;
    }

    /// <summary>
    /// Handle destruction of this handler.
    /// </summary>
    public override void Delete()
    {
      m_exists = false;
    }

    public MemoryHandler[] GetChildItems()
    {
      // Capacity is the total of both tables; the final array holds only existing children,
      // folders first.
      ArrayList existingChildren = new ArrayList( m_files.Count + m_folders.Count );
      lock(m_folders.SyncRoot)
      {
        foreach( DictionaryEntry child in m_folders )
        {
          MemoryHandler handler = (MemoryHandler)child.Value;
          if ( handler.Exists )
            existingChildren.Add( handler );
        }
      }

      lock(m_files.SyncRoot)
      {
        foreach( DictionaryEntry child in m_files )
        {
          MemoryHandler handler = (MemoryHandler)child.Value;
          if ( handler.Exists )
            existingChildren.Add( handler );
        }
      }

      return (MemoryHandler[])existingChildren.ToArray( typeof( MemoryHandler ) );
    }

    public MemoryFileHandler GetFile()
    {
      // The generated name comes from the hash code, so a clash with an existing file is reported
      // rather than replacing it.
      MemoryFileHandler fileHandler = new MemoryFileHandler(this);
      if (m_files.Contains(fileHandler.Name))
        throw new FileSystemInternalException("Failed to create a unique MemoryFile.");

      m_files.Add( fileHandler.Name, fileHandler );
      return fileHandler;
    }

    public MemoryFileHandler GetFile( string name )
    {
      if( name == null )
				throw new ArgumentNullException( "name" );

			// One leading separator is dropped, then the path splits at the first separator; e.g.
			// "a\b\f.txt" gives fileName "a" and subPath "b\f.txt", so "a" is looked up as a
			// folder and the rest is resolved inside it. A trailing separator, as in "a\", leaves
			// subPath empty and names the file "a".
			if( name.StartsWith(System.IO.Path.DirectorySeparatorChar.ToString()) )
				name = name.Substring( 1, name.Length - 1 );

			if( name.Length == 0 )
        throw new ArgumentException( "The filename is empty.", "name" );

      int slash = name.IndexOf( System.IO.Path.DirectorySeparatorChar );

      string fileName = slash == -1 ? name : name.Substring( 0, slash );
      string subPath = slash == -1 ? string.Empty : name.Substring( slash + 1, name.Length - slash - 1 );

      if( fileName.Length == 0 && subPath.Length == 0 )
        throw new ArgumentException( "The filename is empty." );

      if( subPath.Length == 0 )
      {
        lock(m_files.SyncRoot)
        {
          // Hashtable's indexer returns null for a missing key, which is the signal to create and
          // register a new handler.
          MemoryFileHandler file = (MemoryFileHandler)m_files[ fileName ];
          if ( file == null )
          {
            file = new MemoryFileHandler( this, fileName );
            m_files.Add( fileName, file );
          }

          return file;
        }
      }

      MemoryFolderHandler folder = null; 
      lock(m_folders.SyncRoot)
      {
        folder = (MemoryFolderHandler)m_folders[ fileName ];
        if( folder == null )
        {
          folder = new MemoryFolderHandler( this, fileName );
          m_folders.Add( fileName, folder );
        }
      }

      return folder.GetFile(subPath);
    }

    internal void RenameItem(MemoryHandler handler , string newName)
    {
      bool isFolder = handler is MemoryFolderHandler;
      Hashtable table = isFolder ? m_folders : m_files;

      lock(table.SyncRoot)
      {
        if( ! table.Contains(handler.Name) )
          throw new FileSystemInternalException( isFolder
            ? "Attempting to rename a folder not in its parent's list."
            : "Attempting to rename a file not in its parent's list." );
        // Removing before adding lets a rename to the same name succeed; if Add throws, for
        // example because newName is already taken, the handler is put back under its old name and
        // the exception rethrown.
        table.Remove( handler.Name );
        try
        {
          table.Add( newName, handler );
        }
        catch
        {
          table[ handler.Name ] = handler;
          throw;
        }
      }
    }

    public MemoryFolderHandler GetFolder( string name )
    {
      if( name == null )
        throw new ArgumentNullException( "name" );

      // One trailing and one leading separator are removed, so "\a\b\" and "a\b" resolve alike; an
      // empty remainder means this folder itself.
      if( name.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) )
        name = name.Substring( 0, name.Length - 1 );

      if( name.StartsWith(System.IO.Path.DirectorySeparatorChar.ToString()) )
        name = name.Substring( 1, name.Length - 1 );

      if( name.Length == 0 )
        return this;

      int slash = name.IndexOf( System.IO.Path.DirectorySeparatorChar );

      string folderName = slash == -1 ? name : name.Substring( 0, slash );
      string subPath = slash == -1 ? string.Empty : name.Substring( slash + 1, name.Length - slash - 1 );

      if( folderName.Length == 0 && subPath.Length == 0 )
        return this;

      MemoryFolderHandler folder = null;
      lock(m_folders.SyncRoot)
      {
        folder = (MemoryFolderHandler)m_folders[ folderName ];
        if( folder == null )
        {
          folder = new MemoryFolderHandler( this, folderName );
          m_folders.Add( folderName, folder );
        }
      }

			if( subPath.Length == 0 )
				return folder;

      // Recursion continues with the rest of the path; e.g. "a\b" finds or creates "a" here and
      // then "b" inside it.
      return folder.GetFolder(subPath);
    }
    #endregion
  }
}
