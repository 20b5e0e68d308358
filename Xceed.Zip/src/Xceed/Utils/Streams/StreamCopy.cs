/*
 * Copies bytes from one stream to another in blocks of up to 8 KB, either exactly size bytes or,
 * with size -1, until the source reports end of stream, and returns how many bytes were copied. A
 * size of 0 or below -1 is rejected before anything is read.
 */
using System;
using System.IO;
using Xceed.Utils.Exceptions;

namespace Xceed.Utils.Streams
{
    internal class StreamCopy
    {
        internal static long Copy( Stream source, Stream dest, long size )
        {
            if( source == null )
                throw new ArgumentNullException( "source" );

            if( dest == null )
                throw new ArgumentNullException( "dest" );

            if( size < -1 || size == 0 )
                ExceptionHelper.ThrowArgumentOutOfRangeException( "size", size, "The size can be -1 for up to end-of-stream copy, or a value greater than 0." );

            byte[] buffer = new byte[ 8192 ];
            long totalBytesRead = 0;

            while( ( size == -1 ) || ( totalBytesRead < size ) )
            {
                int blockSize = buffer.Length;

                // Shrinks the last block so no more than size bytes are read: size 20000 reads
                // 8192, 8192, then 3616.
                if( ( size != -1 ) && ( blockSize > size - totalBytesRead ) )
                    blockSize = ( int )( size - totalBytesRead );

                int bytesRead = source.Read( buffer, 0, blockSize );

                // If we are requesting size -1 then we are copying up until the end of the stream regardless of known size, so
                // end of stream means done.  Otherwise demanding a certain size was resulting in unwanted exception.
                if( bytesRead == 0 )
                {
                    if( size == -1 )
                    {
                        // Recording the total as size ends the loop, since totalBytesRead < size
                        // is now false, and makes the method return the actual count.
                        size = totalBytesRead;
                        continue;
                    }
                    else
                        throw new EndOfStreamException( "Premature end of stream reached." );
                }

                // Only the bytes actually returned are written, since Read may return fewer than
                // blockSize.
                dest.Write( buffer, 0, bytesRead );
                totalBytesRead += bytesRead;
            }

            return size;
        }
    }
}
