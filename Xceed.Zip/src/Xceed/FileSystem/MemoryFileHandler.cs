/*
 * Keeps one in-memory file's bytes in a MemoryStream and hands out wrapper streams that allow one
 * reader or one writer at a time. Create allocates the buffer and Delete discards it, so OpenRead
 * and OpenWrite depend on Create having run first. Each wrapper raises ClosingStream when closed,
 * and OnClosingStream lowers the matching counter, which is what lets the next open succeed. The
 * Attributes setter reads the same writer counter to refuse a read-only flag during a write.
 */
using System;
using System.IO;

namespace Xceed.FileSystem
{
  internal class MemoryFileHandler : MemoryHandler
  {
    private MemoryStream m_stream = null;
    private int m_readRef = 0;
    private int m_writeRef = 0;

    public MemoryFileHandler(MemoryFolderHandler parent, string name )
      : base(parent, name)
    {
      m_stream = null;
      m_readRef = 0;
      m_writeRef = 0;
    }

    /// <summary>
    /// Used for unnamed files: the name is built from the hash code, e.g. "MF" plus 12345 plus
    /// ".dat" gives "MF12345.dat"; the parent folder's GetFile() rejects it if that name is already
    /// taken.
    /// </summary>
    public MemoryFileHandler(MemoryFolderHandler parent )
      : base(parent, string.Empty)
    {
      ForceName("MF" + this.GetHashCode() + ".dat");
    }

    ~MemoryFileHandler() 
    {
      if(m_stream != null)
      {
        m_stream.SetLength( 0 );
        m_stream.Close();
        m_stream = null;
      }
    }

    #region FullName Property

    public override string FullName
    {
      get
      {
        // The parent folder's FullName already ends with a separator, so a file "f.txt" under
        // "X:\a\" yields "X:\a\f.txt".
        return Parent.FullName + Name;
      }
    }
    #endregion

    #region Attributes Property

    public override System.IO.FileAttributes Attributes 
    {
      get 
      {
        return base.Attributes;
      }
      set 
      {
        if( ( value & System.IO.FileAttributes.ReadOnly ) == System.IO.FileAttributes.ReadOnly )
        {
          // Only setting ReadOnly is checked; clearing it or changing other flags is allowed while
          // a writer is open.
          if( m_writeRef > 0 )
            throw new FileSystemException( "A MemoryFile cannot be set read-only while it is opened for writing" );
        }
        base.Attributes = value;
      }
    }
    #endregion

    public long Size
    {
      get
      {
        if(m_stream != null)
          return m_stream.Length;
        return 0;
      }
    }
    #region Methods overrides

    /// <summary>
    /// Handle creation of this handler.
    /// </summary>
    public override void Create()
    {
      m_exists = true;
      m_stream = new MemoryStream();
    }

    /// <summary>
    /// Handle destruction of this handler.
    /// </summary>
    public override void Delete()
    {
      m_exists = false;
      if(m_stream != null)
      {
        m_stream.SetLength(0);
        m_stream.Close();
        m_stream = null;
      }
    }

    public System.IO.Stream OpenRead( System.IO.FileShare share )
    {
      if( m_writeRef > 0 )
        throw new System.NotSupportedException( "Cannot read and write from a MemoryFile." );

      if( m_readRef > 0 )
        throw new System.NotSupportedException( "Cannot open a MemoryFile for reading more than once at a time." );

      // Rewinds the shared buffer so each read starts at byte zero, whatever position an earlier
      // write left.
      m_stream.Seek( 0, SeekOrigin.Begin );
      
      Xceed.Utils.Streams.MemoryHandlerStream memFileStream = 
        new Xceed.Utils.Streams.MemoryHandlerStream( m_stream, true, false );

      m_readRef++;
      
      memFileStream.ClosingStream += new Xceed.Utils.Streams.ClosingStreamEventHandler(OnClosingStream);
      return memFileStream;
    }

    public System.IO.Stream OpenWrite( bool overwrite, System.IO.FileShare share)
    {
      if( m_readRef > 0 )
        throw new System.NotSupportedException( "Cannot read and write from a MemoryFile." );

      if( m_writeRef > 0 )
        throw new System.NotSupportedException( "Cannot open a MemoryFile for writing more than once at a time." );

      // Overwrite replaces the buffer with a fresh empty one; otherwise the position moves to the
      // end so new bytes are appended after the existing ones.
      if( overwrite )
      {
        m_stream.Close();
        m_stream = new MemoryStream();
      }
      else
        m_stream.Seek( 0, SeekOrigin.End );

      Xceed.Utils.Streams.MemoryHandlerStream memFileStream = 
        new Xceed.Utils.Streams.MemoryHandlerStream( m_stream, false, true);
      m_writeRef++;
      memFileStream.ClosingStream += new Xceed.Utils.Streams.ClosingStreamEventHandler(OnClosingStream);
      return memFileStream;
    }

    private void OnClosingStream( object sender, EventArgs args )
    {
      // Opening for reading is refused while a writer is open, and the reverse, so at most one
      // counter is positive when a wrapper closes, and that one is decremented.
      if (m_readRef > 0)
      {
        m_readRef--;
      }
      else
      {
        m_writeRef--;
      }
    }
    #endregion
  }
}
