/*
 * Wraps one AbstractFile in a pseudo root folder whose only child is that file. The name comes
 * from the hash code, the full name appends ":\" to it, and the three timestamps are fixed at
 * construction. Every setter, DoCreate and DoDelete throw FileSystemInternalException, and
 * DoGetFolder always refuses, so the folder itself cannot be changed. DoExists always reports
 * true, and the parent and root properties report the folder as its own root.
 */
using System;
using System.IO;

namespace Xceed.FileSystem
{
  /// <summary>
  /// A very special type of folder containing 1 and only 1 file. It's only there
  /// to make sure StreamLinkCopier and other special sessions of work find
  /// at least 1 or 2 folders in the FileSystemItem chain
  /// </summary>
  internal class SingleFileFolder : AbstractFolder
  {
    #region Private Members

    /// <summary>
    /// May be null; refresh, child listing and file lookup each check for that.
    /// </summary>
    private AbstractFile m_file = null;
    private DateTime m_creationDateTime;
    private DateTime m_lastWriteDateTime;
    private DateTime m_lastAccessDateTime;

    #endregion

    #region Constructors
    public SingleFileFolder(AbstractFile file)
      : base()
    {
      m_file = file;
      // Creation, last-write and last-access times all take the same local DateTime.Now value and
      // never change afterwards.
      m_lastAccessDateTime = m_creationDateTime = DateTime.Now;
      m_lastWriteDateTime = m_creationDateTime;
    }

    #endregion

    #region Interface Implementation

    #region AbstractFolder Members

    protected override string DoName
    {
      get
      {
        // The hash code makes the name, e.g. "SFF" plus 4711 gives "SFF4711", and so DoFullName
        // gives "SFF4711:\".
        return "SFF" + this.GetHashCode().ToString();
      }

      set
      {
        throw new FileSystemInternalException( "Should have been caught since we are a root folder.", this );
      }
    }

    protected override string DoFullName
    {
      get
      {
        return Name + ":\\";
      }
    }

    protected override System.IO.FileAttributes DoAttributes
    {
      get
      {
        return System.IO.FileAttributes.Directory | System.IO.FileAttributes.Normal;
      }
      set
      {
        throw new FileSystemInternalException( "Should have been caught since we are a root folder.", this );
      }
    }

    protected override DateTime DoCreationDateTime
    {
      get
      {
        return m_creationDateTime;
      }
      set
      {
        throw new FileSystemInternalException( "Should have been caught since we are a root folder.", this );
      }
    }

    protected override DateTime DoLastWriteDateTime
    {
      get
      {
        return m_lastWriteDateTime;
      }
      set
      {
        throw new FileSystemInternalException( "Should have been caught since we are a root folder.", this );
      }
    }

    protected override DateTime DoLastAccessDateTime
    {
      get
      {
        return m_lastAccessDateTime;
      }
      set
      {
        throw new FileSystemInternalException( "Should have been caught since we are a root folder.", this );
      }
    }

    protected override AbstractFolder DoParentFolder
    {
      get
      {
        return null;
      }
    }

    protected override AbstractFolder DoRootFolder
    {
      get
      {
        return this;
      }
    }

    protected override bool DoExists
    {
      get
      {
        // Cannot be destroyed if created at all.
        return true;
      }
    }

    protected override IBatchUpdateable BatchUpdateable
    {
      get
      {
        return null;
      }
    }

    protected internal override void DoDelete(FileSystemEventsSession session)
    {
      throw new FileSystemInternalException( "Should have been caught since we are a root folder.", this );
    }

    protected internal override void DoCreate(FileSystemEventsSession session)
    {
      throw new FileSystemInternalException( "Should have been caught since we are a root folder.", this );
    }

    protected override void DoRefresh(FileSystemEventsSession session)
    {
      // Refreshing the folder only refreshes its file; the folder keeps no state of its own that
      // could go stale.
      if( m_file != null )
        m_file.Refresh();
    }

    protected override bool IsSameAs( FileSystemItem target )
    {
      // Identity comparison: only this exact instance counts as the same folder.
      return ( target == this );
    }

    protected override bool IsPathRooted(string path)
    {
      return true;
      //Since this thingy is only used in sessions you really do not worry here
    }

    protected override FileSystemItem[] DoGetChildItems(FileSystemEventsSession session)
    {
      // The wrapped file is listed only while it reports Exists, so after it is deleted the folder
      // reads as empty.
      if( m_file == null || !m_file.Exists )
        return new FileSystemItem[0];
      else
        return new FileSystemItem[]{ m_file };
    }

    protected override AbstractFile DoGetFile(FileSystemEventsSession session, string fileName)
    {
      // The match is an exact, case-sensitive comparison against the file's FullName, so a bare
      // name or a differently cased path is refused.
      if( m_file == null || m_file.FullName != fileName )
        throw new FileSystemNotSupportedException( "You can only get the original file from this root folder.", this );
      else
        return m_file;
    }

    protected override AbstractFolder DoGetFolder(FileSystemEventsSession session, string folderName)
    {
      throw new FileSystemNotSupportedException( "You can only get the original file from this root folder.", this );
    }

    /// <summary>
    /// Always a root, consistent with DoParentFolder returning null and DoRootFolder returning
    /// this.
    /// </summary>
    protected override bool DoIsRoot
    {
      get
      {
        return true;
      }
    }

    #endregion

    #endregion
  }
}
