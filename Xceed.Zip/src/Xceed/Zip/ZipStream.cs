/*
 * The stream on the zip file that ZipHandler reads headers and entries from, or writes the new zip
 * file into. A reading stream comes from the handler's stream cache and goes back to it on Close;
 * a writing stream opens the handler's current zip file, creating it when needed. Positions are
 * those of the current disk or split part, and ChangeDisk moves to another part through the
 * handler. Writes do not break into parts: split writing needs the Spanning licence.
 */
using System;
using System.IO;
using Xceed.FileSystem;

namespace Xceed.Zip
{
  internal class ZipStream : Stream
  {
    public ZipStream( FileSystemEventsSession session, ZipHandler handler, Stream stream )
    {
      if( handler == null )
        throw new ArgumentNullException( "handler" );

      if( stream == null )
        throw new ArgumentNullException( "stream" );

      m_session = session;
      m_handler = handler;
      m_stream = stream;
      m_reading = true;
    }

    public ZipStream( FileSystemEventsSession session, ZipHandler handler )
    {
      if( handler == null )
        throw new ArgumentNullException( "handler" );

      m_session = session;
      m_handler = handler;
      m_stream = OpenWriteStream();
    }

    public uint DiskNumber { get { return m_handler.CurrentDiskNumber; } }

    public bool AllowBreak { get; set; } = true;

    public void ChangeDisk( uint diskNumber, DiskRequiredReason reason )
    {
      if( m_reading )
      {
        m_handler.ReleaseStream( m_session, m_stream );
        m_handler.ChangeDisk( m_session as ZipEventsSession, diskNumber, reason );
        m_stream = m_handler.RawOpenRead( m_session );
      }
      else
      {
        m_stream.Close();
        m_handler.ChangeDisk( m_session as ZipEventsSession, diskNumber, reason );
        m_stream = OpenWriteStream();
      }
    }

    /// <summary>
    /// Marks the start of an entry's data of the given size. The data is read from the current
    /// part only.
    /// </summary>
    public void Lock( long size )
    {
    }

    public void WriteNoBreak( byte[] buffer, int offset, int count )
    {
      m_stream.Write( buffer, offset, count );
    }

    public override bool CanRead { get { return m_stream.CanRead; } }
    public override bool CanSeek { get { return m_stream.CanSeek; } }
    public override bool CanWrite { get { return m_stream.CanWrite; } }
    public override long Length { get { return m_stream.Length; } }
    public override long Position { get { return m_stream.Position; } set { m_stream.Position = value; } }
    public override void Flush() { m_stream.Flush(); }
    public override long Seek( long offset, SeekOrigin origin ) { return m_stream.Seek( offset, origin ); }
    public override void SetLength( long value ) { m_stream.SetLength( value ); }
    public override int Read( byte[] buffer, int offset, int count ) { return m_stream.Read( buffer, offset, count ); }
    public override void Write( byte[] buffer, int offset, int count ) { m_stream.Write( buffer, offset, count ); }

    public override void Close()
    {
      if( m_stream != null )
      {
        if( m_reading )
          m_handler.ReleaseStream( m_session, m_stream );
        else
          m_stream.Close();

        m_stream = null;
      }

      base.Close();
    }

    private Stream OpenWriteStream()
    {
      AbstractFile file = m_handler.CurrentZipFile;
      return file.Exists ? file.OpenWrite( true ) : file.CreateWrite();
    }

    private FileSystemEventsSession m_session;
    private ZipHandler m_handler;
    private Stream m_stream;
    private bool m_reading;
  }
}
