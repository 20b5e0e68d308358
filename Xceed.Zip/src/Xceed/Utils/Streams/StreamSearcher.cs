/*
 * Searches a stream for a byte pattern, forwards from the current position or backwards, and on
 * success leaves the stream positioned just past the match. Every typed overload turns its value
 * into bytes with BitConverter, so the pattern follows the machine's byte order; for example
 * Find(1) on a little-endian machine looks for 01 00 00 00. All overloads pass through
 * InternalFind or InternalReverseFind, which answer true at once for an empty pattern, and then
 * reach the virtual FindImpl or ReverseFindImpl that derived types may replace. BufferSize sets
 * only the forward scan's read size.
 */
using System;
using System.IO;

namespace Xceed.Utils.Streams
{
    internal class StreamSearcher
    {
        /// <summary>
        /// Used when a seekable stream is given a buffer size of zero or less, and as the block
        /// size the backward search switches to after its first window.
        /// </summary>
        protected const int DefaultBufferSize = 32 * 1024; // 32KBytes.

        /// <summary>
        /// Passing zero lets BufferSize choose: 32 KB for a seekable stream, one byte for a
        /// non-seekable one.
        /// </summary>
        public StreamSearcher( Stream stream )
            : this( stream, 0 )
        {
        }

        public StreamSearcher( Stream stream, int bufferSize )
        {
            if( stream == null )
                throw new ArgumentNullException( "stream" );

            m_stream = stream;
            this.BufferSize = bufferSize;
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public int BufferSize
        {
            [System.Runtime.InteropServices.ComVisibleAttribute( false )]
            get
            {
                return m_bufferSize;
            }

            [System.Runtime.InteropServices.ComVisibleAttribute( false )]
            set
            {
                // The forward scan seeks back over bytes it read past a match, which a
                // non-seekable stream cannot do; with a one-byte buffer a match always ends
                // exactly at the end of what was read, so no seek is needed, and any size other
                // than 0 or 1 is rejected for such streams.
                if( m_stream.CanSeek )
                    m_bufferSize = (value > 0 ? value : DefaultBufferSize );
                else
                {
                    if( ( value == 0 ) || ( value == 1 ) )
                        m_bufferSize = 1;
                    else
                        throw new ArgumentOutOfRangeException( "The buffer size cannot be greater than one for a non-seekable stream." );
                }
            }
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public bool Find( bool value )
        {
            return this.InternalFind( BitConverter.GetBytes( value ) );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public bool Find( char value )
        {
            return this.InternalFind( BitConverter.GetBytes( value ) );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public bool Find( double value )
        {
            return this.InternalFind( BitConverter.GetBytes( value ) );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public bool Find( short value )
        {
            return this.InternalFind( BitConverter.GetBytes( value ) );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public bool Find( int value )
        {
            return this.InternalFind( BitConverter.GetBytes( value ) );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public bool Find( long value )
        {
            return this.InternalFind( BitConverter.GetBytes( value ) );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public bool Find( float value )
        {
            return this.InternalFind( BitConverter.GetBytes( value ) );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public bool Find( ushort value )
        {
            return this.InternalFind( BitConverter.GetBytes( value ) );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public bool Find( uint value )
        {
            return this.InternalFind( BitConverter.GetBytes( value ) );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public bool Find( ulong value )
        {
            return this.InternalFind( BitConverter.GetBytes( value ) );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public bool Find( byte[] value )
        {
            if( value == null )
                throw new ArgumentNullException( "value" );

            return this.InternalFind( value );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public bool ReverseFind( bool value )
        {
            return this.InternalReverseFind( BitConverter.GetBytes( value ) );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public bool ReverseFind( char value )
        {
            return this.InternalReverseFind( BitConverter.GetBytes( value ) );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public bool ReverseFind( double value )
        {
            return this.InternalReverseFind( BitConverter.GetBytes( value ) );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public bool ReverseFind( short value )
        {
            return this.InternalReverseFind( BitConverter.GetBytes( value ) );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public bool ReverseFind( int value )
        {
            return this.InternalReverseFind( BitConverter.GetBytes( value ) );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public bool ReverseFind( long value )
        {
            return this.InternalReverseFind( BitConverter.GetBytes( value ) );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public bool ReverseFind( float value )
        {
            return this.InternalReverseFind( BitConverter.GetBytes( value ) );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public bool ReverseFind( ushort value )
        {
            return this.InternalReverseFind( BitConverter.GetBytes( value ) );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public bool ReverseFind( uint value )
        {
            return this.InternalReverseFind( BitConverter.GetBytes( value ) );
        }

        /// <summary>
        /// With withinRange true the backward search looks only in its first 1024-byte window and
        /// returns false if the pattern is not there.
        /// </summary>
        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public bool ReverseFind( uint value, bool withinRange )
        {
            return this.InternalReverseFind( BitConverter.GetBytes( value ), withinRange );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public bool ReverseFind( ulong value )
        {
            return this.InternalReverseFind( BitConverter.GetBytes( value ) );
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public bool ReverseFind( byte[] value )
        {
            if( value == null )
                throw new ArgumentNullException( "value" );

            return this.InternalReverseFind( value );
        }

        /// <summary>
        /// Derived types that use the protected constructor must assign this before setting
        /// BufferSize or searching, because both dereference it.
        /// </summary>
        protected Stream m_stream = null;
        private int m_bufferSize = DefaultBufferSize;

        protected StreamSearcher()
        {
        }

        protected virtual bool FindImpl( byte[] value )
        {
            // i counts how many leading pattern bytes have matched so far and is kept across
            // reads; j indexes the current buffer.
            int read = 0;
            byte[] buffer = new byte[ this.BufferSize ];
            int j = 0;
            int i = 0;

            // Reading starts at the stream's current position; when no match is found the loop
            // ends on a zero read, leaving the stream at its end.
            while( ( read = m_stream.Read( buffer, 0, buffer.Length ) ) > 0 )
            {
                j = 0;
                // Positions before the buffer hold the i pattern bytes matched in earlier reads.
                int carried = i;

                while( j < read )
                {
                    if( ( j >= 0 ? buffer[ j ] : value[ j + carried ] ) == value[ i ] )
                        i++;
                    else if( i > 0 )
                    {
                        // After a partial match fails, j steps back by the matched length and is
                        // then advanced once below, so scanning resumes one byte after where the
                        // partial match began; searching "AAB" in "AAAB" fails at index 2 with i
                        // 2, resumes at index 1 and finds the match ending at index 3.
                        j -= i;
                        i = 0;
                    }

                    j++;

                    if( i >= value.Length )
                    {
                        // The stream has been read read - j bytes beyond the match; seeking back
                        // that far leaves Position just after the last pattern byte, e.g. read 100
                        // and j 40 seeks back 60.
                        if( read - j != 0 )
                            m_stream.Seek( 0 - ( read - j ), SeekOrigin.Current );

                        return true;
                    }
                }
            }

            return false;
        }

        protected virtual bool ReverseFindImpl( byte[] value, bool withinRange )
        {
            int read = 0;
            // length counts the bytes still to be scanned, and the seek arithmetic treats the
            // current position as the end of the stream, so callers position it there before
            // searching backwards.
            long length = m_stream.Length;
            // The first pass uses a 1024-byte window; only when withinRange is false is it
            // replaced by a 32 KB buffer for later passes.
            byte[] buffer = new byte[ 1024 ];
            int j = 0;
            // i walks the pattern from its last byte towards its first while j walks the buffer
            // backwards, so a match is complete when i reaches 0 on the pattern's first byte.
            int i = value.Length;
            bool rangeIgnored = false;

            while( length > 0 )
            {
                // Less than a full window remains before the start of the stream, so the scan
                // begins at offset 0 and reads only the remaining length.
                if( length < buffer.Length )
                    m_stream.Seek( 0, SeekOrigin.Begin );
                else
                    m_stream.Seek( 0 - buffer.Length, SeekOrigin.Current );

                if( ( read = m_stream.Read( buffer, 0, length < buffer.Length ? ( int )length : buffer.Length ) ) > 0 )
                {
                    j = read;
                    // Positions from read on hold the pattern bytes from i on, matched in the
                    // window after this one.
                    int carried = i;
                    
                    while( j > 0 )
                    {
                        byte b = ( --j < read ) ? buffer[ j ] : value[ carried + j - read ];

                        if( b == value[ --i ] )
                        {
                            if( i == 0 )
                            {
                                // Leaves the stream just past the match, as FindImpl does: with
                                // Length 5000, length 5000, read 1024, j 100 and a 4-byte pattern
                                // the offset is -(0 + 1024 - 100 - 4) = -920 from the end,
                                // position 4080, which is match start 4076 plus 4.
                                m_stream.Seek( 0 - ( m_stream.Length - length + read - j - value.Length ), SeekOrigin.End );
                                return true;
                            }
                        }
                        else
                        {
                            // j is moved back up so the next byte examined is the one just before
                            // where the partial match began, and the pattern restarts from its
                            // last byte; with a 4-byte pattern matching at j 10 and 9 and failing
                            // at 8, j becomes 10 and buffer[9] is tried next.
                            j = j + ( value.Length - i - 1 );
                            i = value.Length;
                        }
                    }

                    length = length - read;
                }

                if( length >= buffer.Length )
                    m_stream.Seek( 0 - buffer.Length, SeekOrigin.Current );

                // After the first window a withinRange search gives up; otherwise the larger
                // buffer is used for the rest of the stream and this branch is not taken again.
                if( rangeIgnored == false )
                {
                    if( withinRange == true )
                        return false;
                    else
                    {
                        buffer = new byte[ StreamSearcher.DefaultBufferSize ];
                        rangeIgnored = true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// An empty pattern counts as found without reading or moving the stream.
        /// </summary>
        private bool InternalFind( byte[] value )
        {
            if( value.Length == 0 )
                return true;

            return this.FindImpl( value );
        }

        private bool InternalReverseFind( byte[] value )
        {
            if( value.Length == 0 )
                return true;

            return this.ReverseFindImpl( value, false );
        }

        private bool InternalReverseFind( byte[] value, bool withinRange )
        {
            if( value.Length == 0 )
                return true;

            return this.ReverseFindImpl( value, withinRange );
        }
    }
}
