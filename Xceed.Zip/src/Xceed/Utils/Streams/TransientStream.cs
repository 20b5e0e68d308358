/*
 * Wraps a stream and forwards every read, write, seek, flush and length call to it, but closing or
 * finalizing the wrapper only drops its reference and never closes the wrapped stream. It can
 * therefore be given to code that closes whatever stream it receives while the owner keeps using
 * the inner stream afterwards. After Close, each member throws ObjectDisposedException through
 * CheckIfDisposed instead of touching the inner stream.
 */
using System;
using System.IO;

namespace Xceed.Utils.Streams
{
    internal class TransientStream : Stream
    {
        public TransientStream( Stream innerStream )
        {
            if( innerStream == null )
                throw new ArgumentNullException( "innerStream" );

            // The wrapper does not own this stream; its lifetime stays with whoever created it.
            m_innerStream = innerStream;
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public override bool CanRead
        {
            [System.Runtime.InteropServices.ComVisibleAttribute( false )]
            get
            {
                this.CheckIfDisposed();
                return m_innerStream.CanRead;
            }
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public override bool CanSeek
        {
            [System.Runtime.InteropServices.ComVisibleAttribute( false )]
            get
            {
                this.CheckIfDisposed();
                return m_innerStream.CanSeek;
            }
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public override bool CanWrite
        {
            [System.Runtime.InteropServices.ComVisibleAttribute( false )]
            get
            {
                this.CheckIfDisposed();
                return m_innerStream.CanWrite;
            }
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public override long Length
        {
            [System.Runtime.InteropServices.ComVisibleAttribute( false )]
            get
            {
                this.CheckIfDisposed();
                return m_innerStream.Length;
            }
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public override long Position
        {
            [System.Runtime.InteropServices.ComVisibleAttribute( false )]
            get
            {
                this.CheckIfDisposed();
                return m_innerStream.Position;
            }

            [System.Runtime.InteropServices.ComVisibleAttribute( false )]
            set
            {
                this.CheckIfDisposed();
                m_innerStream.Position = value;
            }
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public override void Flush()
        {
            this.CheckIfDisposed();
            m_innerStream.Flush();
        }
    
        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public override long Seek( long offset, SeekOrigin origin )
        {
            this.CheckIfDisposed();
            return m_innerStream.Seek( offset, origin );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public override void SetLength( long value )
        {
            this.CheckIfDisposed();
            m_innerStream.SetLength( value );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public override int Read( byte[] buffer, int offset, int count )
        {
            this.CheckIfDisposed();
            return m_innerStream.Read( buffer, offset, count );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public override void Write( byte[] buffer, int offset, int count )
        {
            this.CheckIfDisposed();
            m_innerStream.Write( buffer, offset, count );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public override int ReadByte()
        {
            this.CheckIfDisposed();
            return m_innerStream.ReadByte();
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public override void WriteByte( byte value )
        {
            this.CheckIfDisposed();
            m_innerStream.WriteByte( value );
        }

        /// <summary>
        /// Stream.Dispose() calls Close, so a using block around the wrapper also ends here; a
        /// second Close does nothing because Dispose checks m_disposed.
        /// </summary>
        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public override void Close()
        {
            this.Dispose( true );
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// Both paths only clear the reference and set the flag; the inner stream is neither closed
        /// nor flushed, so data it buffers stays there until its owner flushes or closes it.
        /// </summary>
        protected virtual void Dispose( bool disposing )
        {
            if( m_disposed == false )
            {
                m_innerStream = null;
                m_disposed = true;
            }
        }

        /// <summary>
        /// Run first by every forwarding member so a closed wrapper fails with a clear exception
        /// rather than dereferencing the cleared reference.
        /// </summary>
        private void CheckIfDisposed()
        {
            if( m_disposed == true )
                throw new ObjectDisposedException( "TransientStream", "Cannot access a stream once it has been closed." );
        }

        private bool m_disposed = false;
        private Stream m_innerStream = null;

        /// <summary>
        /// Private so an instance can never exist without an inner stream.
        /// </summary>
        private TransientStream()
        {
        }

        /// <summary>
        /// Runs only if Close was never called, and only marks the wrapper disposed; the inner
        /// stream, possibly still in use elsewhere, is left alone.
        /// </summary>
        ~TransientStream()
        {
            Dispose( false );
        }
    }
}
