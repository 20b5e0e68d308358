/*
 * Decompresses raw deflate or zlib-wrapped data through the managed XZLib engine, one call at a
 * time, and adds one-shot compress and decompress helpers on top. A decompressor keeps one
 * z_stream_s for its whole life, so the engine's totals carry over between Decompress calls. Each
 * call measures its own output as the growth of total_out. Output goes into a reused buffer that
 * grows until the engine stops asking for space. The deflate64 subclass changes only the method
 * and window size that the shared constructor passes to InflateInit2, and adds a licence check.
 */
#pragma warning disable 1591

using System;
using System.Runtime.InteropServices;

namespace Xceed.Compression
{
  internal class ManagedDeflateDecompressor : Decompressor
  {
    /// <summary>
    /// Created once in the constructor and used by every Decompress call; its total_in and
    /// total_out keep counting across calls, which both the empty-input test and the per-call byte
    /// counts rely on.
    /// </summary>
    private Xceed.Compression.CompressionEngine.Managed.z_stream_s m_zstream;
    /// <summary>
    /// Handed out as the decompressed array and reused by later calls, so a later call may
    /// overwrite what an earlier call returned; it is replaced only by a larger one.
    /// </summary>
    private byte[] m_decompressionBuffer;

    /// <summary>
    /// Expects raw deflate data without a zlib header.
    /// </summary>
    public ManagedDeflateDecompressor()
      : this(false)
    {
    }

    public ManagedDeflateDecompressor(bool useZlibHeaders)
    {
      this.m_zstream = null;
      this.m_decompressionBuffer = null;
      try
      {
        this.m_zstream = new Xceed.Compression.CompressionEngine.Managed.z_stream_s();
        // Negative window bits ask InflateInit2 for raw deflate and positive ones for a zlib
        // header: -15 by default, or ±16 with the deflate64 overrides. Method and MaxWindowBits
        // are virtual, so the subclass values already apply while this base constructor runs.
        int windowBits = useZlibHeaders ? this.MaxWindowBits : -this.MaxWindowBits;
        if (Xceed.Compression.CompressionEngine.Managed.XZLib.InflateInit2(ref this.m_zstream, this.Method, windowBits) != Xceed.Compression.CompressionEngine.Managed.ReturnCode.Z_OK)
          throw new CompressionException("Unable to initialize the managed deflate decompression engine.");
      }
      catch (CompressionException)
      {
        // Rethrown as is, so that the general handler below does not wrap it.
        throw;
      }
      catch (Exception ex)
      {
        // Only exceptions that IsPublicException treats as internal faults (null reference, index,
        // cast, arithmetic) are wrapped in CompressionInternalException; all others pass through.
        if (Xceed.Utils.Exceptions.ExceptionHelper.IsPublicException(ex))
          throw;
        else
          throw new CompressionInternalException(ex);
      }
    }

    /// <summary>
    /// The zip method number given to InflateInit2; the deflate64 subclass answers 9.
    /// </summary>
    [ComVisible(false)]
    public virtual int Method
    {
      get
      {
        return (int) CompressionMethod.Deflated;
      }
    }

    /// <summary>
    /// Window size in bits, 15 here; the constructor adds the sign.
    /// </summary>
    [ComVisible(false)]
    public virtual int MaxWindowBits
    {
      get
      {
        return 15;
      }
    }

    /// <summary>
    /// Feeds buffer[offset, offset+count) to the engine and returns how many bytes were written at
    /// the start of decompressed. If endOfData is true on entry, the stream must end within this
    /// call or a CompressionException is thrown; otherwise endOfData becomes true only when the
    /// stream ends. remaining counts input bytes the engine did not take, which after the end are
    /// the bytes that follow it.
    /// </summary>
    [ComVisible(false)]
    public override int Decompress(byte[] buffer, int offset, int count, ref bool endOfData, out byte[] decompressed, out int remaining)
    {
      if (buffer == null)
        throw new ArgumentNullException("buffer", "The buffer parameter cannot be null.");
      if (offset < 0)
        Xceed.Utils.Exceptions.ExceptionHelper.ThrowArgumentOutOfRangeException("offset", offset, "The offset parameter must be zero.");
      if (count < 0)
        Xceed.Utils.Exceptions.ExceptionHelper.ThrowArgumentOutOfRangeException("count", count, "The count parameter cannot be less than zero.");
      if (count > buffer.Length - offset)
        Xceed.Utils.Exceptions.ExceptionHelper.ThrowArgumentOutOfRangeException("count", count, "The count parameter exceeds the buffer's remaining length after offset.");
      // An empty call before any input has reached the engine counts as the end of empty data;
      // after input has been seen, an empty call goes on and asks the engine for pending output.
      if (count == 0 && (long) this.m_zstream.total_in == 0L)
      {
        endOfData = true;
        decompressed = new byte[0];
        remaining = 0;
        return 0;
      }
      try
      {
        // The first guess for the output is twice the input, so 1000 input bytes start with 2000;
        // an empty call starts with 65536. A buffer kept from an earlier call is reused at its
        // full length when it is large enough.
        int decompressionBufferSize = count * 2;
        this.m_zstream.next_in = buffer;
        this.m_zstream.next_in_index = (uint) offset;
        this.m_zstream.avail_in = (uint) count;
        if (count == 0)
          decompressionBufferSize = 65536;
        if (this.m_decompressionBuffer == null || this.m_decompressionBuffer.Length < decompressionBufferSize)
          this.m_decompressionBuffer = new byte[decompressionBufferSize];
        else
          decompressionBufferSize = this.m_decompressionBuffer.Length;
        this.m_zstream.next_out = this.m_decompressionBuffer;
        this.m_zstream.next_out_index = 0U;
        this.m_zstream.avail_out = (uint) decompressionBufferSize;
        // total_out counts from the first call, so this call's output is total_out minus this
        // value.
        ulong totalOutAtStart = this.m_zstream.total_out;
        if (endOfData)
        {
          // The input is copied into an array one byte longer, whose extra byte is zero, and that
          // whole array is handed to the engine.
          byte[] destinationArray = new byte[count + 1];
          if (count > 0)
            Array.Copy(buffer, offset, destinationArray, 0, count);
          this.m_zstream.next_in = destinationArray;
          this.m_zstream.next_in_index = 0U;
          this.m_zstream.avail_in = (uint) (count + 1);
          // Under Z_FINISH an unfinished stream comes back as Z_BUF_ERROR, so the loop keeps
          // growing the output until Z_STREAM_END or an error code.
          Xceed.Compression.CompressionEngine.Managed.ReturnCode returnCode = Xceed.Compression.CompressionEngine.Managed.XZLib.Inflate(ref this.m_zstream, Xceed.Compression.CompressionEngine.Managed.FlushValue.Z_FINISH);
          while (returnCode == Xceed.Compression.CompressionEngine.Managed.ReturnCode.Z_OK || returnCode == Xceed.Compression.CompressionEngine.Managed.ReturnCode.Z_BUF_ERROR)
          {
            // Below 256 MiB the size doubles; from there it grows by 128 MiB a step. For example
            // 2000 becomes 4000, and 268435456 becomes 402653184.
            decompressionBufferSize += decompressionBufferSize >= 268435456 ? 134217728 : decompressionBufferSize;
            byte[] largerBuffer = new byte[decompressionBufferSize];
            // Earlier output is copied over, and writing resumes after the bytes already produced
            // in this call.
            this.m_decompressionBuffer.CopyTo(largerBuffer, 0);
            this.m_decompressionBuffer = largerBuffer;
            this.m_zstream.next_out = this.m_decompressionBuffer;
            this.m_zstream.next_out_index = (uint) ((long) this.m_zstream.total_out - (long) totalOutAtStart);
            this.m_zstream.avail_out = (uint) decompressionBufferSize - (uint) ((long) this.m_zstream.total_out - (long) totalOutAtStart);
            ulong totalOutBeforeInflate = this.m_zstream.total_out;
            returnCode = Xceed.Compression.CompressionEngine.Managed.XZLib.Inflate(ref this.m_zstream, Xceed.Compression.CompressionEngine.Managed.FlushValue.Z_FINISH);
            // A round that yields no output, as when the input ends before the stream does, is
            // turned into Z_DATA_ERROR so that the loop stops instead of growing the buffer again.
            if ((long) totalOutBeforeInflate == (long) this.m_zstream.total_out)
              returnCode = Xceed.Compression.CompressionEngine.Managed.ReturnCode.Z_DATA_ERROR;
          }
          // Takes the appended byte back out of the count, so remaining refers only to the
          // caller's bytes.
          --this.m_zstream.avail_in;
          // Anything other than the end of the stream, including Z_DATA_ERROR from a stalled
          // round, throws.
          if (returnCode == Xceed.Compression.CompressionEngine.Managed.ReturnCode.Z_STREAM_END)
            decompressionBufferSize = (int) ((long) this.m_zstream.total_out - (long) totalOutAtStart);
          else
            throw new CompressionException("Expected end of stream not found");
        }
        else
        {
          // XZLib.Inflate treats these two flush values alike; only Z_FINISH changes its return
          // code.
          Xceed.Compression.CompressionEngine.Managed.FlushValue flush = Xceed.Compression.CompressionEngine.Managed.FlushValue.Z_NO_FLUSH;
          if (count == 0)
            flush = Xceed.Compression.CompressionEngine.Managed.FlushValue.Z_SYNC_FLUSH;
          Xceed.Compression.CompressionEngine.Managed.ReturnCode returnCode = Xceed.Compression.CompressionEngine.Managed.XZLib.Inflate(ref this.m_zstream, flush);
          // Grows the buffer only when it was filled and the engine still reports unused input.
          // Inflate reports input left only when the inflater is not asking for more or the stream
          // has ended.
          while (this.m_zstream.avail_out == 0U && this.m_zstream.avail_in != 0U)
          {
            decompressionBufferSize += decompressionBufferSize >= 268435456 ? 134217728 : decompressionBufferSize;
            byte[] largerBuffer = new byte[decompressionBufferSize];
            this.m_decompressionBuffer.CopyTo(largerBuffer, 0);
            this.m_decompressionBuffer = largerBuffer;
            this.m_zstream.next_out = this.m_decompressionBuffer;
            this.m_zstream.next_out_index = (uint) ((long) this.m_zstream.total_out - (long) totalOutAtStart);
            this.m_zstream.avail_out = (uint) decompressionBufferSize - (uint) ((long) this.m_zstream.total_out - (long) totalOutAtStart);
            returnCode = Xceed.Compression.CompressionEngine.Managed.XZLib.Inflate(ref this.m_zstream, flush);
          }
          // Z_BUF_ERROR cannot come back here because the flush is never Z_FINISH, so error codes
          // reach the default case and throw.
          switch (returnCode)
          {
            case Xceed.Compression.CompressionEngine.Managed.ReturnCode.Z_OK:
              decompressionBufferSize = (int) ((long) this.m_zstream.total_out - (long) totalOutAtStart);
              break;
            case Xceed.Compression.CompressionEngine.Managed.ReturnCode.Z_STREAM_END:
              decompressionBufferSize = (int) ((long) this.m_zstream.total_out - (long) totalOutAtStart);
              // The stream ended during this call; any input after its end is reported through
              // remaining.
              endOfData = true;
              break;
            default:
              throw new CompressionException("Expected end of stream not found");
          }
        }
        // The internal buffer itself is returned and may be longer than the result; only the first
        // returned-count bytes are valid.
        decompressed = this.m_decompressionBuffer;
        remaining = (int) this.m_zstream.avail_in;
        return decompressionBufferSize;
      }
      catch (CompressionException)
      {
        throw;
      }
      catch (Exception ex)
      {
        // Same wrapping rule as in the constructor.
        if (Xceed.Utils.Exceptions.ExceptionHelper.IsPublicException(ex))
          throw;
        else
          throw new CompressionInternalException(ex);
      }
    }
  }
}

namespace Xceed.Compression
{
  /// <summary>
  /// Deflate64 variant: the overrides give InflateInit2 method 9 and window bits ±16, and the
  /// constructors add the deflate64 licence check.
  /// </summary>
  internal class ManagedDeflate64Decompressor : ManagedDeflateDecompressor
  {
    public ManagedDeflate64Decompressor()
    {
      // Runs after the base constructor has set up the stream. It throws a LicenseException when
      // the licence list has entries and none of them allows deflate64.
      Licenser.VerifyLicense(FeatureID.Deflate64);
    }

    public ManagedDeflate64Decompressor(bool useZlibHeaders)
      : base(useZlibHeaders)
    {
      Licenser.VerifyLicense(FeatureID.Deflate64);
    }

    [ComVisible(false)]
    public override int Method
    {
      get
      {
        return (int) CompressionMethod.Deflated64;
      }
    }

    /// <summary>
    /// 16 window bits give the 64 KB window of deflate64.
    /// </summary>
    [ComVisible(false)]
    public override int MaxWindowBits
    {
      get
      {
        return 16;
      }
    }
  }
}

namespace Xceed.Compression
{
  /// <summary>
  /// One-shot helpers over whole buffers. Each call builds a new engine, runs it once with end of
  /// data set, and returns an array exactly as long as the result.
  /// </summary>
  [ComVisible(false)]
  public class QuickCompression
  {
    /// <summary>
    /// Uses deflate at level 6, Normal.
    /// </summary>
    [ComVisible(false)]
    public static byte[] Compress(byte[] buffer)
    {
      if (buffer == null)
        throw new ArgumentNullException(nameof (buffer));
      else
        return QuickCompression.Compress(buffer, 0, buffer.Length, CompressionMethod.Deflated, CompressionLevel.Normal);
    }

    [ComVisible(false)]
    public static byte[] Compress(byte[] buffer, CompressionMethod method, CompressionLevel level)
    {
      if (buffer == null)
        throw new ArgumentNullException(nameof (buffer));
      else
        return QuickCompression.Compress(buffer, 0, buffer.Length, method, level);
    }

    [ComVisible(false)]
    public static byte[] Compress(byte[] buffer, int offset, int count, CompressionMethod method, CompressionLevel level)
    {
      if (buffer == null)
        throw new ArgumentNullException(nameof (buffer));
      if (offset < 0)
        Xceed.Utils.Exceptions.ExceptionHelper.ThrowArgumentOutOfRangeException(nameof (offset), offset, "The offset parameter cannot be less than zero.");
      if (count < 0)
        Xceed.Utils.Exceptions.ExceptionHelper.ThrowArgumentOutOfRangeException(nameof (count), count, "The count parameter cannot be less than zero.");
      if (count > buffer.Length - offset)
        Xceed.Utils.Exceptions.ExceptionHelper.ThrowArgumentOutOfRangeException(nameof (count), count, "The count parameter exceeds the buffer's remaining length after offset.");
      // After this check the method is Stored, Deflated or Deflated64, so the default case below
      // is not reached. The level is not checked here; it goes to the compressor as its int value.
      if (!Enum.IsDefined(typeof (CompressionMethod), method))
        Xceed.Utils.Exceptions.ExceptionHelper.ThrowArgumentOutOfRangeException(nameof (method), method, "The compression method is not a valid CompressionMethod member.");
      switch (method)
      {
        case CompressionMethod.Deflated:
          Compressor deflateCompressor = new ManagedDeflateCompressor((int) level);
          byte[] deflateCompressed;
          int deflateByteCount = deflateCompressor.Compress(buffer, offset, count, true, out deflateCompressed);
          // The compressor may hand back an array larger than it filled, so a shorter result is
          // copied into an array of the exact length.
          if (deflateByteCount < deflateCompressed.Length)
          {
            byte[] dst = new byte[deflateByteCount];
            Buffer.BlockCopy(deflateCompressed, 0, dst, 0, deflateByteCount);
            return dst;
          }
          else
            return deflateCompressed;
        case CompressionMethod.Deflated64:
          Compressor deflate64Compressor = new ManagedDeflate64Compressor((int) level);
          byte[] deflate64Compressed;
          int deflate64ByteCount = deflate64Compressor.Compress(buffer, offset, count, true, out deflate64Compressed);
          if (deflate64ByteCount < deflate64Compressed.Length)
          {
            byte[] dst = new byte[deflate64ByteCount];
            Buffer.BlockCopy(deflate64Compressed, 0, dst, 0, deflate64ByteCount);
            return dst;
          }
          else
            return deflate64Compressed;
        // Stored returns a new copy of the range.
        case CompressionMethod.Stored:
          byte[] destinationArray = new byte[count];
          Array.Copy(buffer, offset, destinationArray, 0, count);
          return destinationArray;
        default:
          throw new CompressionInternalException();
      }
    }

    /// <summary>
    /// Expects raw deflate data, since the parameterless decompressor reads no zlib header.
    /// </summary>
    [ComVisible(false)]
    public static byte[] Decompress(byte[] buffer)
    {
      if (buffer == null)
        throw new ArgumentNullException(nameof (buffer));
      else
        return QuickCompression.Decompress(buffer, 0, buffer.Length, CompressionMethod.Deflated);
    }

    [ComVisible(false)]
    public static byte[] Decompress(byte[] buffer, CompressionMethod method)
    {
      if (buffer == null)
        throw new ArgumentNullException(nameof (buffer));
      else
        return QuickCompression.Decompress(buffer, 0, buffer.Length, method);
    }

    [ComVisible(false)]
    public static byte[] Decompress(byte[] buffer, int offset, int count, CompressionMethod method)
    {
      if (buffer == null)
        throw new ArgumentNullException(nameof (buffer));
      if (offset < 0)
        Xceed.Utils.Exceptions.ExceptionHelper.ThrowArgumentOutOfRangeException(nameof (offset), offset, "The offset parameter cannot be less than zero.");
      if (count < 0)
        Xceed.Utils.Exceptions.ExceptionHelper.ThrowArgumentOutOfRangeException(nameof (count), count, "The count parameter cannot be less than zero.");
      if (count > buffer.Length - offset)
        Xceed.Utils.Exceptions.ExceptionHelper.ThrowArgumentOutOfRangeException(nameof (count), count, "The count parameter exceeds the buffer's remaining length after offset.");
      if (!Enum.IsDefined(typeof (CompressionMethod), method))
        Xceed.Utils.Exceptions.ExceptionHelper.ThrowArgumentOutOfRangeException(nameof (method), method, "The compression method is not a valid DecompressionMethod member.");
      switch (method)
      {
        case CompressionMethod.Deflated:
          Decompressor deflateDecompressor = new ManagedDeflateDecompressor();
          // With endOfData set to true, the decompressor needs the whole stream in this single
          // call and throws if it does not end. An empty range returns an empty array without
          // reaching the engine.
          bool deflateEndOfData = true;
          int deflateRemaining = 0;
          byte[] deflateDecompressed;
          int deflateByteCount = deflateDecompressor.Decompress(buffer, offset, count, ref deflateEndOfData, out deflateDecompressed, out deflateRemaining);
          if (deflateByteCount < deflateDecompressed.Length)
          {
            byte[] dst = new byte[deflateByteCount];
            Buffer.BlockCopy(deflateDecompressed, 0, dst, 0, deflateByteCount);
            return dst;
          }
          else
            return deflateDecompressed;
        case CompressionMethod.Deflated64:
          Decompressor deflate64Decompressor = new ManagedDeflate64Decompressor();
          bool deflate64EndOfData = true;
          int deflate64Remaining = 0;
          byte[] deflate64Decompressed;
          int deflate64ByteCount = deflate64Decompressor.Decompress(buffer, offset, count, ref deflate64EndOfData, out deflate64Decompressed, out deflate64Remaining);
          if (deflate64ByteCount < deflate64Decompressed.Length)
          {
            byte[] dst = new byte[deflate64ByteCount];
            Buffer.BlockCopy(deflate64Decompressed, 0, dst, 0, deflate64ByteCount);
            return dst;
          }
          else
            return deflate64Decompressed;
        case CompressionMethod.Stored:
          byte[] destinationArray = new byte[count];
          Array.Copy(buffer, offset, destinationArray, 0, count);
          return destinationArray;
        default:
          throw new CompressionInternalException();
      }
    }

    /// <summary>
    /// Private, so the class is used only through its static methods.
    /// </summary>
    private QuickCompression()
    {
    }
  }
}
