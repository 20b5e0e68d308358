/*
 * A folder inside a zip file. It keeps only the ZipHandler of the zip file and its full name in
 * it ("\" for the root, "\a\b\" below it); the handler holds the entries. Changes run inside a
 * modify reference on the handler, so the zip file is rewritten when the last one is released:
 * at once, or at the end of the zip archive's batch update.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using Xceed.FileSystem;

namespace Xceed.Zip
{
  /// <summary>
  /// Full names are "\" for the root and end with the separator otherwise, such as "\a\b\"; child
  /// names are built by appending to them.
  /// </summary>
  [ComVisible( false )]
  public class ZippedFolder : AbstractFolder
  {
    internal ZippedFolder( ZipHandler zipHandler, string fullName )
    {
      m_zipHandler = zipHandler;
      m_fullName = fullName;
      // Only the exact separator marks the root; "\a\" does not.
      m_isRoot = ( fullName == Separator );
    }

    /// <summary>
    /// This is the backslash on Windows. It is the root's full name and also ends every folder
    /// name.
    /// </summary>
    internal static readonly string Separator = Path.DirectorySeparatorChar.ToString();

    internal ZipHandler ZipHandler { get { return m_zipHandler; } }

    internal static ZippedFolder GetFolder( ZipHandler zipHandler, string fullName )
    {
      // The root always comes back as a ZipArchive, so walking up through parent folders ends at
      // the archive object.
      return ( fullName == Separator ) ? new ZipArchive( zipHandler ) : new ZippedFolder( zipHandler, fullName );
    }

    /// <summary>
    /// Runs a change inside a modify reference on the handler; releasing it rewrites the zip
    /// file when no other reference is held.
    /// </summary>
    internal static void Modify( ZipHandler zipHandler, FileSystemEventsSession session, Action change )
    {
      // The reference is taken before the try block, so a failed AddRefModify is never released.
      // The finally block releases it even when the change throws.
      zipHandler.AddRefModify( session );
      try
      {
        change();
      }
      finally
      {
        zipHandler.ReleaseModify( session );
      }
    }

    private ZipItemHandler Item
    {
      get { return m_zipHandler.GetItemHandler( m_fullName ); }
    }

    protected override string DoName
    {
      // The root's name is empty. "\a\b\" is trimmed to "\a\b", which gives "b".
      get { return m_isRoot ? string.Empty : Path.GetFileName( m_fullName.TrimEnd( Path.DirectorySeparatorChar ) ); }
      set
      {
        // "\a\" + "c" + "\" gives "\a\c\", keeping the trailing separator. The item is renamed
        // before m_fullName changes, while Item still finds it by the old name.
        string newName = ZipHandler.GetParentFullName( m_fullName ) + value + Separator;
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
      // Directory is always added on both get and set, so a folder never loses the flag.
      get { return this.Item.FileAttributes | FileAttributes.Directory; }
      set { this.Item.FileAttributes = value | FileAttributes.Directory; }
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
      get { return GetFolder( m_zipHandler, ZipHandler.GetParentFullName( m_fullName ) ); }
    }

    protected override AbstractFolder DoRootFolder
    {
      // The root returns itself; other folders return a new ZipArchive.
      get { return m_isRoot ? this : new ZipArchive( m_zipHandler ); }
    }

    protected override bool DoExists
    {
      get
      {
        // The root always exists and needs no refresh. Other folders refresh the handler and then
        // look the name up.
        if( m_isRoot )
          return true;

        m_zipHandler.Refresh( FileSystemEvents.Empty.CreateSession( this, null ) );
        return m_zipHandler.ItemExists( m_fullName );
      }
    }

    protected override void DoRefresh( FileSystemEventsSession session )
    {
      m_zipHandler.Refresh( session );
    }

    /// <summary>
    /// The existence check and Create share one modify reference.
    /// </summary>
    protected internal override void DoCreate( FileSystemEventsSession session )
    {
      Modify( m_zipHandler, session, delegate
      {
        ZipItemHandler item = this.Item;
        if( item.Exists )
          throw new ItemAlreadyExistsException( this );

        item.Create();
      } );
    }

    /// <summary>
    /// A missing folder throws, and so does a read-only one, before Delete runs.
    /// </summary>
    protected internal override void DoDelete( FileSystemEventsSession session )
    {
      Modify( m_zipHandler, session, delegate
      {
        ZipItemHandler item = this.Item;
        if( !item.Exists )
          throw new ItemDoesNotExistException( this );

        if( ( item.FileAttributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
          throw new ItemIsReadOnlyException( this );

        item.Delete();
      } );
    }

    protected override bool IsSameAs( FileSystemItem target )
    {
      ZippedFolder folder = target as ZippedFolder;
      return ( folder != null ) && ( folder.m_zipHandler == m_zipHandler )
        && string.Equals( folder.m_fullName, m_fullName, StringComparison.OrdinalIgnoreCase );
    }

    protected override bool IsPathRooted( string path )
    {
      path = path.Replace( Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar );
      if( path.StartsWith( Separator ) )
        return false;

      return Xceed.Utils.Strings.StringCheck.ReplaceNull( Path.GetPathRoot( path ) ).Length > 0;
    }

    protected override FileSystemItem[] DoGetChildItems( FileSystemEventsSession session )
    {
      // Refreshes first so the children match the zip file on disk.
      m_zipHandler.Refresh( session );

      ArrayList items = new ArrayList();
      // Loops over a copy of ChildItems, so the list can change while the loop runs. Children that
      // do not exist are skipped.
      foreach( ZipItemHandler child in new ArrayList( this.Item.ChildItems ) )
      {
        if( !child.Exists )
          continue;

        if( child.IsFolder )
          items.Add( new ZippedFolder( m_zipHandler, child.FullName ) );
        else
          items.Add( new ZippedFile( m_zipHandler, child.FullName ) );
      }

      return ( FileSystemItem[] )items.ToArray( typeof( FileSystemItem ) );
    }

    /// <summary>
    /// The name is appended without checks: "\a\" + "f.txt" gives "\a\f.txt". Unlike the public
    /// ZippedFile constructor, separators in the name are not normalised.
    /// </summary>
    protected override AbstractFile DoGetFile( FileSystemEventsSession session, string fileName )
    {
      return new ZippedFile( m_zipHandler, m_fullName + fileName );
    }

    protected override AbstractFolder DoGetFolder( FileSystemEventsSession session, string folderName )
    {
      // Adds the trailing separator so the result has the folder name form, such as "\a\" + "b"
      // giving "\a\b\".
      return new ZippedFolder( m_zipHandler, m_fullName + folderName + Separator );
    }

    private ZipHandler m_zipHandler;
    private string m_fullName;
  }
}
