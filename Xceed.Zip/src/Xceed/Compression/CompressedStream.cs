/*
 * Wraps another stream so that bytes written are compressed before they reach it and bytes read
 * from it are decompressed, through a pluggable Compressor and Decompressor. When built from a
 * method and level, the engine objects are created on the first Read or Write, and the method
 * picks the managed deflate or deflate64 class. Reads fill a 32 KB buffer from the inner stream,
 * feed it to the decompressor in 1 KB slices and hand out the decompressed bytes across calls.
 * Writes compress each buffer at once. Flush issues an empty write to force out pending output,
 * and Close marks the end of data so the final block is written before the inner stream is closed.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Streams;

namespace Xceed.Compression
{
	/// <summary>
	/// Decorates an existing stream whose data will be compressed or decompressed on-the-fly.
	/// </summary>
  [ComVisible( false )]
	public class CompressedStream : Stream
	{
		#region Constructors

		// Default constructor is not visible externally
		private CompressedStream()
		{ }

		/// <summary>
		/// Initializes an instance of the CompressedStream class using the specified inner stream and a default compression method, level.
		/// </summary>
		/// <param name="inner">An uncompressed, inner stream that will have its compressed data decompressed by the CompressedStream.</param>
		/// <remarks>
		/// When you use this constructor, the CompressedStream uses the Deflated compression method and the Highest compression level.
		/// </remarks>
		public CompressedStream( Stream inner )
      : this( inner, CompressionMethod.Deflated, CompressionLevel.Highest )
		{ }

		/// <summary>
		/// Initializes an instance of the CompressedStream class using the specified inner stream, compression method and compression level.
		/// </summary>
		/// <param name="inner">An uncompressed, inner stream that will have its uncompressed data compressed by the CompressedStream.</param>
		/// <param name="method">A CompressionMethod enumeration value specifying the compression method to use.</param>
		/// <param name="level">A CompressionLevel enumeration value specifying the compression level to use.</param>
		public CompressedStream( Stream inner, CompressionMethod method, CompressionLevel level )
		  : this( inner, null, null )
		{
			// Method values above 127 carry a flag that asks for zlib headers. Subtracting 128
			// leaves the plain method, so a value of 128 + m becomes m with m_useZlibHeaders set.
			if( ( int )method > 127 )
			{
				m_useZlibHeaders = true;
				method = ( CompressionMethod )( ( int )method - 128 );
			}

			// The level can carry the same 128 flag. It is tracked apart from the method flag and
			// only decides whether the pass-through shortcut below is taken, while
			// m_useZlibHeaders still follows the method flag alone.
			bool useZlibHeadersForLevel = m_useZlibHeaders;

			if( ( int )level > 127 )
			{
				useZlibHeadersForLevel = true;
				level = ( CompressionLevel )( ( int )level - 128 );
			}

			// The method is validated only after the flag is removed, so a flagged form of a valid
			// member passes. The level is not validated here.
			if( !Enum.IsDefined( typeof( CompressionMethod ), method ) )
				ExceptionHelper.ThrowArgumentOutOfRangeException( "method", method, 
					"The compression method is not a valid CompressionMethod member." );

			m_compressionMethod = method;
			m_compressionLevel = level;

			// Lets CanRead and CanWrite report support before any compressor or decompressor
			// exists, because Read and Write build them from m_compressionMethod on first use.
			m_delayedInitialization = true;

			// When the level has no header flag, method Stored or level None switches the stream to
			// pass-through, where Read, Write and the Can properties defer straight to the inner
			// stream.
			if( !useZlibHeadersForLevel )
				if( ( m_compressionMethod == CompressionMethod.Stored ) || ( level == CompressionLevel.None ) )
          m_noCompression = true;
		}

		/// <summary>
		/// Initializes an instance of the CompressedStream class using the specified Compressor object as the document's compressor.
		/// </summary>
		/// <param name="inner">An uncompressed, inner stream that will have its uncompressed data compressed by the CompressedStream.</param>
		/// <param name="compressor">The compressor used to compress the inner stream's data.</param>
		public CompressedStream( Stream inner, Compressor compressor )
			: this( inner, compressor, null )
		{ }

		/// <summary>
		/// Initializes an instance of the CompressedStream class using the specified Decompressor object as the document's decompressor.
		/// </summary>
		/// <param name="inner">An uncompressed, inner stream that will have its compressed data decompressed by the CompressedStream.</param>
		/// <param name="decompressor">The decompressor used to decompress the inner stream's data.</param>
		public CompressedStream( Stream inner, Decompressor decompressor )
			: this( inner, null, decompressor )
		{ }

		/// <summary>
		/// Initializes an instance of the CompressedStream class using the specified Compressor object as the document's compressor
		/// and the specified Decompressor object as the document's decompressor.
		/// </summary>
		/// <param name="inner">An uncompressed, inner stream that will have its compressed data decompressed by the CompressedStream.</param>
		/// <param name="compressor">The compressor used to compress the inner stream's data.</param>
		/// <param name="decompressor">The decompressor used to decompress the inner stream's data.</param>
		public CompressedStream( Stream inner, Compressor compressor, Decompressor decompressor )
		{
			// Every constructor chain ends here, so the license check runs for each instance
			// before any field is set.
			Licenser.VerifyLicense();

			if( inner == null )
				throw new System.ArgumentNullException( "inner", 
					"The inner stream parameter cannot be null." );

			try
			{
        m_stream = inner;

        m_compressor = compressor;
        m_decompressor = decompressor;
      }
      catch( System.Exception ex )
      {
        // Exceptions that the filter accepts as public propagate unchanged. Any other exception is
        // wrapped, so callers see only CompressionInternalException for unexpected failures; Read,
        // Write and Dispose follow the same rule.
        if( ExceptionHelper.IsPublicException( ex ) )
          throw;

        throw new CompressionInternalException(
          "An unexpected internal failure prevented the CompressedStream "
	        + "object from being initialized properly.", ex );
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets a value indicating whether the current stream supports reading.
		/// </summary>
		/// <value>
		/// <b>true</b> if the current compression method supports decompression and the inner stream supports reading; otherwise, <b>false</b>.
		/// </value>
    [ComVisible (false)]
		public override bool CanRead
		{
      [ComVisible( false )]
			get
			{
				this.CheckIfDisposed();

        // In pass-through mode the answer depends only on the inner stream.
        if( m_noCompression )
          return m_stream.CanRead;

        if( !m_stream.CanRead )
          return false;

        // Before lazy creation there is no decompressor yet, but Read will build one, so reading
        // is reported as supported.
        if( m_delayedInitialization )
          return true;

        return ( m_decompressor != null );
			}
		}

		/// <summary>
		/// Gets a value indicating whether the current stream supports seeking.
		/// </summary>
		/// <value>
		/// Always returns <b>false</b>.
		/// </value>
    [ComVisible( false )]
		public override bool CanSeek
		{
      [ComVisible( false )]
			get
			{
				this.CheckIfDisposed();
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the current stream supports writing.
		/// </summary>
		/// <value>
		/// <b>true</b> if the current compression method supports compression and the inner stream supports writing; otherwise, <b>false</b>.
		/// </value>
    [ComVisible( false )]
		public override bool CanWrite
		{
      [ComVisible( false )]
			get
			{
				this.CheckIfDisposed();

        if( m_noCompression )
          return m_stream.CanWrite;

        if( !m_stream.CanWrite )
          return false;

        // Same rule as CanRead: a compressor is still to be built from the method, so writing is
        // reported as supported.
        if( m_delayedInitialization )
          return true;

        return ( m_compressor != null );
			}
		}

		/// <summary>
		/// Gets the stream being decorated by the CompressedStream.
		/// </summary>
		/// <value>
		/// A reference to the stream being decorated by the CompressedStream object.
		/// </value>
    [ComVisible( false )]
		public Stream InnerStream
		{
      [ComVisible( false )]
			get
			{
			  return m_stream;
		  }
		}

		/// <summary>
		/// Gets the length in bytes of the current stream.
		/// </summary>
		/// <value>
		/// Not Implemented.
		/// </value>
		/// <exception cref="NotSupportedException">Always thrown because a CompressedStream object does not support the <b>Length</b> property.</exception>
    [ComVisible( false )]
		public override long Length
		{
      [ComVisible( false )]
			get
			{
				throw new NotSupportedException(
					"A CompressedStream object is not seekable.");
			}
		}

		/// <summary>
		/// Gets or sets the position within the current stream.
		/// </summary>
		/// <value>
		/// Not Implemented.
		/// </value>
		/// <exception cref="NotSupportedException">Always thrown on <b>get</b> and <b>set</b> because a CompressedStream object does not support the <b>Position</b> property.</exception>
    [ComVisible( false )]
		public override long Position
		{
      [ComVisible( false )]
			get
			{
				throw new NotSupportedException(
					"A CompressedStream object is not seekable.");
			}
      [ComVisible( false )]
			set
			{
				throw new NotSupportedException(
					"A CompressedStream object is not seekable.");
			}
		}

		/// <summary>
		/// Gets or sets a stream to be treated as a trasient stream.
		/// </summary>
		/// <value>
		/// Set this property to <b>true</b> if the stream is transient; otherwise, set it to <b>false</b>.
		/// </value>
		/// <remarks>
		/// A transient stream is a stream that does not contain a <b>true</b> end.  For example, a compressed stream embedded into
		/// an archive is a transient stream since any data possibly present past the end of the compressed stream is actually archive
		/// data and not compressed data.  By default, the <b>Transient</b> property is <b>false</b>.
		/// </remarks>
    [ComVisible( false )]
		public bool Transient
		{
      [ComVisible( false )]
			get
			{
				this.CheckIfDisposed();
				return m_transient;
			}
      [ComVisible( false )]
			set
			{
				this.CheckIfDisposed();
				m_transient = value;
			}
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Clears all buffers for this stream and causes any buffered data to be written to the underlying device.
		/// </summary>
    [ComVisible( false )]
		public override void Flush()
		{
			this.CheckIfDisposed();

      // An empty Write makes the compressor sync-flush its pending output into the inner stream.
      // It is skipped until real data has been written, so a stream that never received data emits
      // nothing. During Dispose m_endOfData is already true, so this same call finishes the
      // compressed stream instead.
      if( !m_noCompression
          && m_dataWritten 
					&& this.CanWrite )
				this.Write( new byte[ 0 ], 0, 0 );

			m_stream.Flush();
		}

		/// <summary>
		/// Not Implemented.
		/// </summary>
		/// <param name="offset">This parameter is ignored.</param>
		/// <param name="origin">This parameter is ignored.</param>
		/// <returns>A long value representing the new position within the stream.</returns>
		/// <exception cref="NotSupportedException">Always thrown because a CompressedStream object does not support the <b>Seek</b> method.</exception>
    [ComVisible( false )]
		public override long Seek( long offset, SeekOrigin origin )
		{
			throw new NotSupportedException(
				"A CompressedStream object is not seekable.");
		}

		/// <summary>
		/// Not Implemented.
		/// </summary>
		/// <param name="value">This parameter is ignored.</param>
		/// <exception cref="NotSupportedException">Always thrown because a CompressedStream object does not support the <b>SetLength</b> method.</exception>
    [ComVisible( false )]
		public override void SetLength( long value )
		{
			throw new NotSupportedException(
				"A CompressedStream object is not seekable.");
		}

		/// <summary>
		/// Reads a sequence of decompressed bytes from the current stream and advances the position within the stream by the number of bytes read.
		/// </summary>
		/// <param name="buffer">An array of bytes which will receive the read bytes.</param>
		/// <param name="offset">The zero-based position within the buffer at which to begin receiving data.</param>
		/// <param name="count">The maximum number of bytes to read.</param>
		/// <returns>The total number of bytes read from the current buffer, from offset up to offset + count.</returns>
		/// <exception cref="ArgumentNullException">Thrown if the buffer is a null reference.</exception>
		/// <exception cref="ArgumentOutOfRangeException">Thrown if either offset or count are less than zero, or if (count + offset) exceeds the allocated size of the buffer.</exception>
		/// <exception cref="System.IO.IOException">An exception occurred while attempting to decompress the inner stream's data.</exception>
		/// <exception cref="ObjectDisposedException">Thrown if the CompressionStream object has already been closed.</exception>
		/// <exception cref="NotSupportedException">Thrown if the current stream does not support reading or decompressing.</exception>
    [ComVisible( false )]
		public override int Read( byte[] buffer, int offset, int count )
		{
			this.CheckIfDisposed();

      // Pass-through reads skip this class's argument checks and go straight to the inner stream.
      if( m_noCompression )
        return m_stream.Read( buffer, offset, count );

      if( !this.CanRead )
				throw new NotSupportedException(
					"This CompressedStream object does not support reading or decompressing." );

			if( buffer == null )
				throw new System.ArgumentNullException( "buffer",
					"The buffer parameter cannot be null." );

			if( offset < 0 )
				ExceptionHelper.ThrowArgumentOutOfRangeException( "offset", offset, 
					"The offset parameter cannot be less than zero." );

			if( count < 0 )
				ExceptionHelper.ThrowArgumentOutOfRangeException( "count", count, 
					"The count parameter cannot be less than zero." );

			if( count > ( buffer.Length - offset ) )
				ExceptionHelper.ThrowArgumentOutOfRangeException( "count", count,
					"The count parameter exceeds the buffer's remaining length after offset." );

			try
			{
				// Built on the first read when the stream was created from a method. A
				// decompressor passed to the constructor is used as it is.
				if( m_decompressor == null )
					switch( m_compressionMethod )
					{
						case ( CompressionMethod.Deflated ):
							m_decompressor = new ManagedDeflateDecompressor( m_useZlibHeaders );
						break;
						case ( CompressionMethod.Deflated64 ):
							m_decompressor = new ManagedDeflate64Decompressor( m_useZlibHeaders );
						break;
						default:
							throw new CompressionInternalException( "Unknown CompressionMethod value" );
					}

				int totalBytesDecompressed = 0;

				do
				{
					// Output left over from an earlier pass is handed out first. With 40 bytes
					// pending and count 100, all 40 are copied, count drops to 60 and the loop
					// goes on to decompress more.
					if( m_decompressedCount > 0 )
					{
						int decompressedToRead = ( count > m_decompressedCount ) ? m_decompressedCount : count;
						
						if( decompressedToRead > 0 )
						{
							Buffer.BlockCopy( m_decompressed, m_decompressedOffset, buffer, offset, decompressedToRead );

							m_decompressedOffset += decompressedToRead;
							m_decompressedCount -= decompressedToRead;

							offset += decompressedToRead;
							count -= decompressedToRead;

							totalBytesDecompressed += decompressedToRead;

							// Dropping the consumed array makes the next pass see nothing pending.
							if( m_decompressedCount == 0 )
							{
								m_decompressed = null;
								m_decompressedOffset = 0;
							}
						}
					}

					// Stops once the request is filled or the end of compressed data has been
					// seen, so a read can return fewer bytes than asked. Pending output is still
					// served on later calls, because the copy above runs before this check.
					if( count == 0 || m_endOfData )
						break;

					// Refills the 32 KB buffer only after it is fully consumed. A read of 0 bytes
					// from the inner stream marks the end of data, and the empty slice is still
					// passed to the decompressor with that flag so it can finish.
					if( m_compressedCount == 0 )
					{
						m_compressedOffset = 0;
						m_compressedCount = m_stream.Read( m_compressed, 0, m_compressed.Length );
						m_endOfData = ( m_compressedCount == 0 );
					}

					// At most 1024 compressed bytes go to the decompressor per pass. For example,
					// 3000 buffered bytes are fed as 1024, 1024 and 952 over three passes.
					int compressedToDecompress = ( m_compressedCount > 1024 ) ? 1024 : m_compressedCount;
					int remaining = 0;
					// The decompressor may set m_endOfData when it finds the end of the compressed
					// data inside this slice. It reports in remaining how many bytes of the slice
					// lie past that end.
					m_decompressedCount = m_decompressor.Decompress( m_compressed, m_compressedOffset, compressedToDecompress, ref m_endOfData, out m_decompressed, out remaining );
					
					// Bytes past the end, in the current slice and in the rest of the buffer, are
					// kept for GetRemainingStream. For example, a 1024-byte slice at offset 2048
					// with 10 remaining and nothing buffered after it copies bytes 3062 to 3071.
					if( remaining > 0 || ( m_endOfData && m_compressedCount > compressedToDecompress ) )
					{
            int tailCount = remaining + m_compressedCount - compressedToDecompress;
            m_remainingBytes = new byte[ tailCount ];
            Buffer.BlockCopy( m_compressed, m_compressedOffset + compressedToDecompress - remaining, m_remainingBytes, 0, tailCount );
					}
				
					m_compressedOffset += compressedToDecompress;
					m_compressedCount -= compressedToDecompress;
				} while( true );

				return totalBytesDecompressed;
			}
      catch( System.IO.IOException )
      {
        throw;
      }
			catch( System.Exception ex )
			{
        if( ExceptionHelper.IsPublicException( ex ) )
          throw;

				throw new CompressionInternalException( ex );
			}
		}

		/// <summary>
		/// Writes a sequence of compressed bytes to the current stream and advances the current nosition within this stream by the number of bytes written.
		/// </summary>
		/// <param name="buffer">An array of bytes which represents the data to compress.</param>
		/// <param name="offset">The zero-based position within the buffer at which to begin reading data.</param>
		/// <param name="count">The maximum number of bytes to compress.</param>
		/// <exception cref="ArgumentNullException">Thrown if the buffer is a null reference.</exception>
		/// <exception cref="ArgumentOutOfRangeException">Thrown if either offset or count are less than zero, or if (count + offset) exceeds the allocated size of the buffer.</exception>
		/// <exception cref="System.IO.IOException">An exception occurred while attempting to compress the inner stream's data.</exception>
		/// <exception cref="ObjectDisposedException">Thrown if the CompressionStream object has already been closed.</exception>
		/// <exception cref="NotSupportedException">Thrown if the current stream does not support writing or compressing.</exception>
    [ComVisible( false )]
		public override void Write( byte[] buffer, int offset, int count )
		{
			this.CheckIfDisposed();

      // Pass-through writes skip this class's argument checks and go straight to the inner stream.
      if( m_noCompression )
      {
        m_stream.Write( buffer, offset, count );
        return;
      }

			if( !this.CanWrite )
				throw new NotSupportedException(
					"This CompressedStream object does not support writing or compressing." );

			if( buffer == null )
				throw new System.ArgumentNullException( "buffer",
					"The buffer parameter cannot be null." );

			if( offset < 0 )
				ExceptionHelper.ThrowArgumentOutOfRangeException( "offset", offset,
					"The offset parameter cannot be less than zero." );

			if( count < 0 )
				ExceptionHelper.ThrowArgumentOutOfRangeException( "count", count,
					"The count parameter cannot be less than zero." );

			if( count > ( buffer.Length - offset ) )
				ExceptionHelper.ThrowArgumentOutOfRangeException( "count", count,
					"The count parameter exceeds the buffer's remaining length after offset." );

			try
			{
				// Latches true on the first call that carries data. Empty writes before that, such
				// as a Flush on an untouched stream, compress nothing and leave the compressor
				// uncreated.
				if( !m_dataWritten )
					m_dataWritten = ( count > 0 );

				if( m_dataWritten )
				{
					// Built on the first write that carries data when the stream was created from
					// a method. A compressor passed to the constructor is used as it is.
					if( m_compressor == null )
						switch( m_compressionMethod )
						{
							case ( CompressionMethod.Deflated ):
								m_compressor = new ManagedDeflateCompressor( ( int )m_compressionLevel, m_useZlibHeaders );
								break;
							case ( CompressionMethod.Deflated64 ):
								m_compressor = new ManagedDeflate64Compressor( ( int )m_compressionLevel, m_useZlibHeaders );
								break;
							default:
								throw new CompressionInternalException( "Unknown CompressionMethod value" );
						}

					byte[] compressed = null;

					// m_endOfData is false for normal writes and true only on the flush made by
					// Dispose, which makes the compressor finish the stream. The managed
					// compressors return their reused internal buffer, so it is written to the
					// inner stream right away.
					int totalBytesCompressed = m_compressor.Compress( buffer, offset, count, m_endOfData, out compressed );
					if( totalBytesCompressed > 0 )
						m_stream.Write( compressed, 0, totalBytesCompressed );
				}
			}
      catch( System.IO.IOException )
      {
        throw;
      }
      catch( System.NotSupportedException ex )
      {
        // A NotSupportedException, for example from an inner stream that cannot write, is rethrown
        // with this stream's message and the original kept as the inner exception.
        throw new NotSupportedException( "This CompressedStream object does not support writing or compressing.", ex );
      }
      catch( System.Exception ex )
      {
        if( ExceptionHelper.IsPublicException( ex ) )
          throw;

        throw new CompressionInternalException( ex );
      }
		}

		/// <summary>
		/// Gets the remaining compressed stream wrapped in a Combined stream containing any extra byte read but not processed.
		/// The GetRemainingStream method can only be called once.
		/// </summary>
		/// <returns>A Stream containing the remaining compressed stream.</returns>
		/// <exception cref="NotSupportedException">The GetRemainingStream method has already been called once.</exception>
		/// <exception cref="InvalidOperationException">Transient is set to false.</exception>
    [ComVisible( false )]
    public Stream GetRemainingStream()
    {
      this.CheckIfDisposed();

      // Trailing data is only looked for on transient streams. Its length is known only after the
      // end of the compressed data has been reached while reading.
      if( !this.Transient )
        throw new System.InvalidOperationException( "An attempt was made to access the remaining data while the CompressedStream is not transient." );

      if( !m_endOfData )
        throw new System.InvalidOperationException( "An attempt was made to access the remaining stream before the end of the CompressedStream was reached." );
       
      // m_remainingBytes starts as an empty array rather than null, so the first call works even
      // when no bytes followed the end. Setting it to null afterwards makes a second call fail.
      if( m_remainingBytes == null )
        throw new NotSupportedException( "GetRemainingStream can only be called once." );

      // Joins the saved trailing bytes with the inner stream, which this object still references.
      Stream newStream = new CombinedStream( m_remainingBytes, m_stream );

      m_remainingBytes = null;
      
      return newStream;
    }

    /// <summary>
    /// Closes the current stream and releases the resources associated with it.
    /// </summary>
    [ComVisible( false )]
    public override void Close()
    {
      // Dispose(true) does the final flush. SuppressFinalize stops the finalizer from running it a
      // second time.
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }
		#endregion

    #region Disposal

    ~CompressedStream()
    {
      // Runs only if Close was never called. With disposing false the final flush is still
      // attempted, but failures are swallowed and the inner stream and engines are left alone.
      this.Dispose( false );
    }

    /// <summary>
    /// Ends any pending compression, closes the inner stream unless it is transient and releases the compressor and decompressor.
    /// </summary>
    /// <param name="disposing"><b>true</b> when called from Close; <b>false</b> when called from the finalizer.</param>
    protected virtual void Dispose( bool disposing )
    {
      if( !m_disposed )
      {
        try
        {
          // Setting m_endOfData before Flush turns the pending flush into the final one, so the
          // compressor writes the closing block. A stream that never received data writes no
          // compressed stream at all.
          if( m_dataWritten )
          {
            m_endOfData = true;
            this.Flush();
          }
        }
        catch( System.NotSupportedException )
        {
        }
        catch( System.Exception ex )
        {
          // Other failures are raised only on an explicit Close. NotSupportedException is ignored
          // in both cases, so the release steps below still run.
          if( disposing )
          {
            if( ExceptionHelper.IsPublicException( ex ) )
              throw;

            throw new CompressionInternalException( ex );
          }
        }
        finally
        {
        if( disposing )
        {
          // A transient inner stream is left open because further data may follow the compressed
          // part, which GetRemainingStream depends on.
          if( !m_transient )
            m_stream.Close();

          // Engines are released only when they implement IDisposable.
          IDisposable disposable = m_compressor as IDisposable;

          if( disposable != null )
            disposable.Dispose();

          disposable = m_decompressor as IDisposable;

          if( disposable != null )
            disposable.Dispose();

          m_compressor = null;
          m_decompressor = null;
        }

        // After this point CheckIfDisposed makes most members throw ObjectDisposedException, and
        // InnerStream returns null.
        m_stream = null;
        m_disposed = true;
        }
      }
    }

    private void CheckIfDisposed()
    {
      if( m_disposed )
        throw new ObjectDisposedException( "CompressedStream", "Cannot access a stream once it has been closed." );
    }

    #endregion

    #region Private Variables

    /// <summary>
    /// Size of m_compressed, the buffer that each inner-stream read fills.
    /// </summary>
    private const int m_readSize = 32768;

    private Stream m_stream;
    private CompressionMethod m_compressionMethod;
    private CompressionLevel m_compressionLevel;

    /// <summary>
    /// Decompressor output not yet handed to the caller: m_decompressedOffset is the next unread
    /// byte and m_decompressedCount is how many bytes remain.
    /// </summary>
    private byte[] m_decompressed;
    private int m_decompressedCount;
    private int m_decompressedOffset;
    /// <summary>
    /// Unconsumed part of m_compressed: it starts at m_compressedOffset and spans m_compressedCount
    /// bytes. A count of 0 triggers the next inner read.
    /// </summary>
    private int m_compressedCount;
    private int m_compressedOffset;

		private Compressor m_compressor = null;
		private Decompressor m_decompressor = null;

    private bool m_delayedInitialization = false;

		private byte[] m_compressed = new byte[m_readSize];

		/// <summary>
		/// When reading, set once the inner stream is exhausted or the decompressor finds the end
		/// of the compressed data. When writing, set by Dispose just before the final flush.
		/// </summary>
		private bool m_endOfData = false;
		private bool m_transient = false;
    private bool m_noCompression = false;

		private byte[] m_remainingBytes = new byte[ 0 ];

    private bool m_disposed = false;
		private bool m_dataWritten = false;
    private bool m_useZlibHeaders = false;
		#endregion
	}
}
