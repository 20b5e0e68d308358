/*
 * Compresses data with the managed zlib engine XZLib. It keeps one z_stream_s for the whole
 * stream, so each Compress call continues where the last one stopped. Each call points the engine
 * at the caller's bytes, lets it write into a reusable output buffer that grows in 64 KB steps
 * when full, and returns that buffer with the number of bytes produced. A call with no data
 * sync-flushes pending output, and a call with endOfData finishes the stream.
 */
using System;
using System.Runtime.InteropServices;
using Xceed.Compression.CompressionEngine.Managed;

namespace Xceed.Compression
{
	/// <summary>
	/// Implements a deflater compressor that can be used compress the data in a CompressionStream object.
	/// </summary>
  [ComVisible( false )]
  class ManagedDeflateCompressor : Compressor
	{
		/// <summary>
		/// Creates a new instance of the ManagedDeflateCompressor class with the specified compression level.
		/// </summary>
		/// <param name="compressionLevel">The compression level used to compress data.</param>
		/// <exception cref="CompressionException">An exception occurred while attempting to initialize the managed deflate compression engine.</exception>
		public ManagedDeflateCompressor(int compressionLevel)
      : this(compressionLevel, false)
    {
    }

    public ManagedDeflateCompressor(int compressionLevel, bool useZlibHeaders)
    {
      try
      {
        m_zstream = new z_stream_s();

        // Under the zlib convention, a negative window size requests raw deflate output with no
        // zlib header or trailer. Method and MaxWindowBits are virtual, so the deflate64
        // subclass's overrides already apply here during base construction.
        int windowBits = (useZlibHeaders) ? MaxWindowBits : -MaxWindowBits;
        // The last two arguments are the zlib memory level and the default strategy.
        if (XZLib.DeflateInit2(m_zstream, compressionLevel, Method, windowBits, 8, CompressionStrategy.Z_DEFAULT_STRATEGY) != ReturnCode.Z_OK) 
          throw new CompressionException("Unable to initialize the managed deflate compression engine.");
      }
      catch (CompressionException)
      {
        throw;
      }
      catch (System.Exception ex)
      {
        if (Xceed.Utils.Exceptions.ExceptionHelper.IsPublicException(ex))
          throw;

        throw new CompressionInternalException(ex);
      }
    }
		
		#region Public methods
    [ComVisible(false)]
    public virtual int Method
    {
      [ComVisible(false)]
      get
      {
        return (int) CompressionMethod.Deflated;
      }
    }

    [ComVisible(false)]
    public virtual int MaxWindowBits
    {
      [ComVisible(false)]
      get
      {
        return 15;
      }
    }

    [ComVisible(false)]
		public override int Compress( byte[] buffer, int offset, int count, bool endOfData, out byte[] compressed )
		{
 			// Check for bad arguments.
			if( buffer == null )
				throw new System.ArgumentNullException( "buffer", 
					"The buffer parameter cannot be null." );

			if( offset < 0 )
				Xceed.Utils.Exceptions.ExceptionHelper.ThrowArgumentOutOfRangeException( "offset", offset, 
					"The offset parameter must be zero." );

			if( count < 0 )
				Xceed.Utils.Exceptions.ExceptionHelper.ThrowArgumentOutOfRangeException( "count", count, 
					"The count parameter cannot be less than zero." );

			if( count > ( buffer.Length - offset ) )
				Xceed.Utils.Exceptions.ExceptionHelper.ThrowArgumentOutOfRangeException( "count", count, 
					"The count parameter exceeds the buffer's remaining length after offset." );

			// Compress buffer range.
			try
			{
				int capacity = 0;

        // A second empty call after a sync flush, with no data in between, returns nothing instead
        // of flushing again. Any call with data clears m_flushCalled.
        if( ( count == 0 ) && m_flushCalled && ( !endOfData ) )
        {
          compressed = new byte[ 0 ];
          return 0;
        }

				if( count > 0 )
				{
					// Starting output size when there is data: 900 input bytes give 900 + 100 + 12
					// = 1012. The loops below grow the buffer if the output needs more room.
					capacity = count + ( count / 9 ) + 12;
					m_zstream.next_in = buffer;
					m_zstream.next_in_index = ( uint )( offset );
					m_zstream.avail_in = ( uint )( count );
				}
				else
				{
          // With no input, the call only drains pending output, and 64 KB is the starting room for
          // that.
          capacity = 65536;
          m_zstream.next_in = null;
          m_zstream.next_in_index = 0;
          m_zstream.avail_in = 0;
				}
        
        // The output buffer is reused across calls and replaced only when too small. When it is
        // reused, its full length is offered to the engine.
        if( ( m_compressionBuffer == null ) || ( m_compressionBuffer.Length < capacity ) )
        {
          m_compressionBuffer = new byte[ capacity ];
        }
        else
          capacity = m_compressionBuffer.Length;

        m_zstream.next_out = m_compressionBuffer;
        m_zstream.next_out_index = 0;
        m_zstream.avail_out = ( uint )( capacity );

        // total_out counts bytes over the whole stream, so its difference from this snapshot is
        // what this call has produced.
        ulong originalTotalOut = m_zstream.total_out;
				ReturnCode result;

				if( endOfData )
				{
					result = XZLib.Deflate( m_zstream, FlushValue.Z_FINISH );

					// Z_OK from a finish means the output room ran out before the end was written.
					// The buffer grows by 64 KB, the bytes already produced are kept, and deflate
					// continues after them. For example, when a full 1012-byte buffer grows, the
					// next pass has 66548 bytes with 1012 already used.
					while( result == ReturnCode.Z_OK )
					{
            capacity += 65536;
            byte[] tempCompressed = new byte[ capacity ];
            m_compressionBuffer.CopyTo( tempCompressed, 0 );
            m_compressionBuffer = tempCompressed;
						m_zstream.next_out = m_compressionBuffer;
						m_zstream.next_out_index = ( uint )( m_zstream.total_out - originalTotalOut );
						m_zstream.avail_out = ( uint )capacity - ( uint )( m_zstream.total_out - originalTotalOut );
						result = XZLib.Deflate( m_zstream, FlushValue.Z_FINISH );
					}

					// Z_STREAM_END means the stream is complete, and capacity becomes the byte
					// count this call produced.
					if( result == ReturnCode.Z_STREAM_END )
					{
						capacity = ( int )( m_zstream.total_out - originalTotalOut );
					}
					else
						throw new CompressionException( "Expected end of stream not found" );
				}
				else
				{
					FlushValue flushValue = FlushValue.Z_NO_FLUSH;

					m_flushCalled = false;
					// An empty call that is not final is a sync flush, which pushes out all input
					// given so far as complete bytes.
					if( count == 0 )
					{
						m_flushCalled = true;
						flushValue = FlushValue.Z_SYNC_FLUSH;
					}

					result = XZLib.Deflate( m_zstream, flushValue );

					// The buffer grows only while the output is full and input is still waiting.
					while( ( m_zstream.avail_out == 0 ) && ( m_zstream.avail_in != 0 ) )
					{
            capacity += 65536;
            byte[] tempCompressed = new byte[ capacity ];
            m_compressionBuffer.CopyTo( tempCompressed, 0 );
            m_compressionBuffer = tempCompressed;
						m_zstream.next_out = m_compressionBuffer;
						m_zstream.next_out_index = ( uint )( m_zstream.total_out - originalTotalOut );
						m_zstream.avail_out = ( uint )capacity - ( uint )( m_zstream.total_out - originalTotalOut );
						result = XZLib.Deflate( m_zstream, flushValue );
					}
          
          if( result == ReturnCode.Z_OK )
          {
            capacity = ( int )( m_zstream.total_out - originalTotalOut );
          }
					else
						throw new CompressionException( "Expected end of stream not found" );
				}

        // The returned array is the shared buffer, which the next call overwrites. Only its first
        // capacity bytes are valid.
        compressed = m_compressionBuffer;

        return capacity;
			}
      catch( CompressionException )
      {
        throw;
      }
			catch( System.Exception ex )
			{
        if( Xceed.Utils.Exceptions.ExceptionHelper.IsPublicException( ex ) )
          throw;

        throw new CompressionInternalException( ex );
			}
		}
		#endregion

    #region Private Variables

    private z_stream_s m_zstream;
    private byte[] m_compressionBuffer;
    /// <summary>
    /// True after an empty sync-flush call and until the next call that carries data.
    /// </summary>
    private bool m_flushCalled;

    #endregion
	}
}
