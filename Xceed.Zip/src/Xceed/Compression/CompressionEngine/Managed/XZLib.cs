/*
 * The managed zlib engine behind the deflate compressor and decompressor, with zlib's calling
 * convention: a z_stream_s names the input and output ranges, and each call moves them on. The
 * work is handed to SharpZipLib's Deflater and Inflater. Deflate64 (method 9 with a 64 KB window)
 * initializes, so that its licence check decides, but SharpZipLib has no deflate64 coder: its
 * Deflate and Inflate calls answer Z_STREAM_ERROR.
 */
using System;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip.Compression;

namespace Xceed.Compression.CompressionEngine.Managed
{
  internal enum ReturnCode
  {
    Z_OK = 0,
    Z_STREAM_END = 1,
    Z_STREAM_ERROR = -2,
    Z_DATA_ERROR = -3,
    Z_BUF_ERROR = -5
  }

  internal enum FlushValue
  {
    Z_NO_FLUSH = 0,
    Z_SYNC_FLUSH = 2,
    Z_FINISH = 4
  }

  internal class z_stream_s
  {
    public byte[] next_in;
    public uint next_in_index;
    public uint avail_in;
    public ulong total_in;
    public byte[] next_out;
    public uint next_out_index;
    public uint avail_out;
    public ulong total_out;

    internal Deflater deflater;
    internal Inflater inflater;
    internal uint inputEnd;
    internal long inputTotalEnd;
    internal int inputCount;
  }

  internal static class XZLib
  {
    public static ReturnCode DeflateInit2( z_stream_s strm, int level, int method, int windowBits, int memLevel, CompressionStrategy strategy )
    {
      if( method == ( int )CompressionMethod.Deflated64 && Math.Abs( windowBits ) == 16 )
        return ReturnCode.Z_OK;

      if( method != ( int )CompressionMethod.Deflated || level < -1 || level > 9 )
        return ReturnCode.Z_STREAM_ERROR;

      strm.deflater = new Deflater( level, windowBits < 0 );
      return ReturnCode.Z_OK;
    }

    public static ReturnCode Deflate( z_stream_s strm, FlushValue flush )
    {
      Deflater deflater = strm.deflater;
      if( deflater == null )
        return ReturnCode.Z_STREAM_ERROR;

      if( strm.avail_in > 0 && deflater.IsNeedingInput )
      {
        deflater.SetInput( strm.next_in, ( int )strm.next_in_index, ( int )strm.avail_in );
        strm.inputEnd = strm.next_in_index + strm.avail_in;
        strm.inputTotalEnd = deflater.TotalIn + strm.avail_in;
      }

      if( flush == FlushValue.Z_FINISH )
        deflater.Finish();
      else if( flush == FlushValue.Z_SYNC_FLUSH )
        deflater.Flush();

      while( strm.avail_out > 0 )
      {
        int produced = deflater.Deflate( strm.next_out, ( int )strm.next_out_index, ( int )strm.avail_out );
        if( produced == 0 )
          break;

        strm.next_out_index += ( uint )produced;
        strm.avail_out -= ( uint )produced;
      }

      strm.avail_in = ( uint )Math.Max( 0L, strm.inputTotalEnd - deflater.TotalIn );
      strm.next_in_index = strm.inputEnd - strm.avail_in;
      strm.total_in = ( ulong )deflater.TotalIn;
      strm.total_out = ( ulong )deflater.TotalOut;

      if( flush == FlushValue.Z_FINISH )
        return deflater.IsFinished ? ReturnCode.Z_STREAM_END : ReturnCode.Z_OK;

      return ReturnCode.Z_OK;
    }

    public static ReturnCode InflateInit2( ref z_stream_s strm, int method, int windowBits )
    {
      if( method == ( int )CompressionMethod.Deflated64 && Math.Abs( windowBits ) == 16 )
        return ReturnCode.Z_OK;

      if( method != ( int )CompressionMethod.Deflated )
        return ReturnCode.Z_STREAM_ERROR;

      strm.inflater = new Inflater( windowBits < 0 );
      return ReturnCode.Z_OK;
    }

    public static ReturnCode Inflate( ref z_stream_s strm, FlushValue flush )
    {
      Inflater inflater = strm.inflater;
      if( inflater == null )
        return ReturnCode.Z_STREAM_ERROR;

      try
      {
        if( strm.avail_in > 0 && inflater.IsNeedingInput )
        {
          inflater.SetInput( strm.next_in, ( int )strm.next_in_index, ( int )strm.avail_in );
          strm.inputEnd = strm.next_in_index + strm.avail_in;
          strm.inputCount = ( int )strm.avail_in;
        }

        while( strm.avail_out > 0 && !inflater.IsFinished )
        {
          int produced = inflater.Inflate( strm.next_out, ( int )strm.next_out_index, ( int )strm.avail_out );
          if( produced == 0 )
            break;

          strm.next_out_index += ( uint )produced;
          strm.avail_out -= ( uint )produced;
        }
      }
      catch( SharpZipBaseException )
      {
        return ReturnCode.Z_DATA_ERROR;
      }

      if( inflater.IsNeedingDictionary )
        return ReturnCode.Z_DATA_ERROR;

      // Bytes that the inflater holds past the last whole input byte are not reported as input
      // left, except after the end of the data, where they are the bytes that follow it.
      bool inputLeft = inflater.IsFinished || !inflater.IsNeedingInput;
      strm.avail_in = inputLeft ? ( uint )Math.Min( inflater.RemainingInput, strm.inputCount ) : 0;
      strm.next_in_index = strm.inputEnd - strm.avail_in;
      strm.total_in = ( ulong )inflater.TotalIn;
      strm.total_out = ( ulong )inflater.TotalOut;

      if( inflater.IsFinished )
        return ReturnCode.Z_STREAM_END;

      return ( flush == FlushValue.Z_FINISH ) ? ReturnCode.Z_BUF_ERROR : ReturnCode.Z_OK;
    }
  }
}
