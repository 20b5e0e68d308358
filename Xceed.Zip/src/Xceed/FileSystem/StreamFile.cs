using System;
using System.IO;

namespace Xceed.FileSystem
{
  #region	member definitions

  [System.Runtime.InteropServices.ComVisible(false)]
  public class StreamFile : AbstractFile
  {
    #region Private Members

    private Stream			m_stream = null;					// Stream with the data.
    private int					m_readRef = 0;						// Number of references to the stream for reading; Can only be 1 or 0.
    private int					m_writeRef = 0;						// Number of references to the stream for writing; Can only be 1 or 0.
    private SingleFileFolder	m_parentFolder = null;			// Parent folder, always virtual.
    private string				m_name = String.Empty;			// File name to display.
    private System.IO.FileAttributes	m_attributes = FileAttributes.Normal;	// File attributes.
    private DateTime m_creationDateTime = DateTime.Now;
    private DateTime m_lastWriteDateTime = DateTime.Now;
    private DateTime m_lastAccessDateTime = DateTime.Now;
    #endregion	//end of member definitions


    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="StreamFile"/> class containing the file in <paramref name="stream"/>.
    /// </summary>
    /// <param name="stream">The stream containing the input file. Must be a valid and open stream.</param>
    /// <exception cref="ArgumentException">If <paramref name="stream"/> is null or empty.</exception>
    public StreamFile( Stream stream )
      : base()
    {
      if (stream == null)
        throw new ArgumentNullException("stream", "The stream parameter cannot be null. You must provide a valid stream.");

      if (stream.CanSeek)
        m_stream = new Xceed.Utils.Streams.WindowStream(stream);
      else
        m_stream = stream;

      m_name = "SF" + this.GetHashCode().ToString();
      m_parentFolder = new SingleFileFolder(this);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="StreamFile"/> class containing the file in <paramref name="stream"/> and named <paramref name="name"/>.
    /// </summary>
    /// <param name="stream">The stream containing the input file. Must be a valid and open stream.</param>
    /// <param name="name">The full path and name of the file in the input stream.</param>
    /// <exception cref="ArgumentException">If <paramref name="stream"/> is null or <paramref name="name"/> is empty.</exception>
    public StreamFile( Stream stream, string name )
      : base()
    {
      if (stream == null)
        throw new ArgumentNullException("stream", "The stream parameter cannot be null. You must provide a valid stream.");

      if (name == null || name.Length == 0)
        throw new ArgumentNullException("name", "The name parameter cannot be empty or null. You must provide a valid name.");

      if (stream.CanSeek)
        m_stream = new Xceed.Utils.Streams.WindowStream(stream);
      else
        m_stream = stream;

      m_name = name;
      m_parentFolder = new SingleFileFolder(this);
    }
    #endregion

    #region Interface Implementation

    #region Overrides from AbstractFile
    protected override string DoName
    {
      get
      {
        return m_name;
      }

      set
      {
        if (value == null || value.Length == 0)
          throw new ArgumentNullException("name", "The name parameter cannot be empty or null. You must provide a valid name.");

        m_name = value;
      }
    }

    protected override string DoFullName
    {
      get
      {
        return ParentFolder.FullName + Name;
      }
    }

    protected override System.IO.FileAttributes DoAttributes
    {
      get
      {
        return m_attributes;
      }
      set
      {
        if( ( value & System.IO.FileAttributes.ReadOnly ) == System.IO.FileAttributes.ReadOnly )
        {
          if( m_writeRef > 0 )
            throw new FileSystemException( "A StreamFile cannot be set read-only while it is opened for writing" );
        }
        m_attributes = value;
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
        m_creationDateTime = value;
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
        m_lastWriteDateTime = value;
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
        m_lastAccessDateTime = value;
      }
    }

    protected override AbstractFolder DoParentFolder
    {
      get
      {
        return m_parentFolder;
      }
    }

    protected override AbstractFolder DoRootFolder
    {
      get
      {
        return this.ParentFolder.RootFolder;
      }
    }

    protected override bool DoExists
    {
      get
      {
        return (m_stream != null);
      }
    }

    protected override IBatchUpdateable BatchUpdateable
    {
      get
      {
        return null;
      }
    }

    protected override long DoSize
    {
      get
      {
        if (!Exists)
          throw new ItemDoesNotExistException(this);

        if (m_stream.CanSeek)
          return m_stream.Length;
        else
          return -1;
      }
    }

    protected override void DoRefresh(FileSystemEventsSession session)
    {
      if( ! Exists )
        throw new ItemDoesNotExistException( this );
    }

    protected internal override void DoDelete(FileSystemEventsSession session)
    {
      if( ! Exists )
        throw new ItemDoesNotExistException( this );

      if( ( Attributes & System.IO.FileAttributes.ReadOnly ) == System.IO.FileAttributes.ReadOnly )
        throw new ItemIsReadOnlyException( this );

      m_stream = null;
    }

    protected internal override void DoCreate(FileSystemEventsSession session)
    {
      if( Exists )
        throw new ItemAlreadyExistsException( this );

      throw new FileSystemNotSupportedException( "You cannot recreate a StreamFile once it is destroyed.", this );
    }

    protected override bool IsSameAs( FileSystemItem target )
    {
      return ( target == this );
    }

    protected override bool IsPathRooted(string path)
    {
      return true;
      //Since this thingy is only used in sessions you really do not worry here
    }

    protected override System.IO.Stream DoOpenRead(FileSystemEventsSession session, System.IO.FileShare share)
    {
      if (!Exists)
				throw new ItemDoesNotExistException(this);

      if (! m_stream.CanRead)
				throw new FileSystemNotSupportedException("The attached stream does not support reading.", this);

      if( m_writeRef > 0 )
				throw new FileSystemNotSupportedException("Cannot read and write at the same time from a StreamFile.", this);

      if( m_readRef > 0 )
				throw new FileSystemNotSupportedException("Cannot open a StreamFile for reading more than once at a time.", this);

      if (m_stream.CanSeek)
        m_stream.Seek( 0, SeekOrigin.Begin );

      Xceed.Utils.Streams.MemoryHandlerStream memFileStream = 
        new Xceed.Utils.Streams.MemoryHandlerStream( m_stream, true, false );

      m_readRef++;
      

      memFileStream.ClosingStream += new Xceed.Utils.Streams.ClosingStreamEventHandler(OnClosingStream);
      
      return memFileStream;
    }

    protected override System.IO.Stream DoOpenWrite(FileSystemEventsSession session, bool overwrite, System.IO.FileShare share)
    {
      if (!Exists)
				throw new ItemDoesNotExistException(this);

      if ((Attributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
				throw new ItemIsReadOnlyException(this);

      if (! m_stream.CanWrite)
				throw new FileSystemNotSupportedException("The attached stream does not support writing.", this);

      if( m_readRef > 0 )
				throw new FileSystemNotSupportedException("Cannot read and write at the same time from a StreamFile.", this);

      if( m_writeRef > 0 )
				throw new FileSystemNotSupportedException("Cannot open a StreamFile for writing more than once at a time.", this);

      //Accessing the stream after the stream is closed often throws an error. 
      if (m_stream.CanSeek)
      {
        if( overwrite )
        {
          try
          {
            m_stream.Seek( 0, SeekOrigin.Begin );
            m_stream.SetLength( 0 );
            m_stream.Flush();
          }
          catch
          {
            //Failed to truncate the stream to 0. Overwriting would leave old trailing data behind.
            throw new FileSystemNotSupportedException("The attached stream does not support truncation for overwriting.", this);
          }
        }
        else
          m_stream.Seek( 0, SeekOrigin.End );
      }

      Xceed.Utils.Streams.MemoryHandlerStream memFileStream =
        new Xceed.Utils.Streams.MemoryHandlerStream( m_stream, false, true );
      m_writeRef++;
      
      memFileStream.ClosingStream += new Xceed.Utils.Streams.ClosingStreamEventHandler(OnClosingStream);

      return memFileStream;
    }

    private void OnClosingStream( object sender, EventArgs args )
    {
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

#endregion
  }
#endregion	//class StreamFile
}
